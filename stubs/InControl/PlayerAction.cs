// Stand-in for InControl's PlayerAction and PlayerTwoAxisAction: named actions whose value is the
// strongest of their bindings, read from the stand-in engine's Input once a frame.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class PlayerAction
    {
        /// <summary>What an action set gives for a name it does not have: no bindings, never pressed.</summary>
        internal static readonly PlayerAction Null = new PlayerAction("None", null);

        readonly List<BindingSource> defaultBindings = new List<BindingSource>();
        internal readonly List<BindingSource> bindings = new List<BindingSource>();

        int updatedFrame = -1;
        float value;
        float lastValue;

        public string Name { get; private set; }
        public PlayerActionSet Owner { get; private set; }

        internal PlayerAction(string _name, PlayerActionSet _owner)
        {
            Name = _name;
            Owner = _owner;
        }

        public bool IsNull { get { return ReferenceEquals(this, Null); } }

        /// <summary>Held on this frame.</summary>
        public bool IsPressed { get { Refresh(); return value > 0f; } }

        /// <summary>Held on this frame and not on the one before.</summary>
        public bool WasPressed { get { Refresh(); return value > 0f && lastValue <= 0f; } }

        /// <summary>Held on the frame before and not on this one.</summary>
        public bool WasReleased { get { Refresh(); return value <= 0f && lastValue > 0f; } }

        /// <summary>The value on the frame before.</summary>
        public float LastValue { get { Refresh(); return lastValue; } }

        internal float CurrentValue { get { Refresh(); return value; } }

        /// <summary>Binds the key (or combination of keys held together) by default; Load may replace it.</summary>
        public void AddDefaultBinding(params Key[] _keys)
        {
            AddDefaultBinding(new KeyBindingSource(_keys));
        }

        public void AddDefaultBinding(Mouse _control)
        {
            AddDefaultBinding(new MouseBindingSource(_control));
        }

        void AddDefaultBinding(BindingSource _binding)
        {
            if (!defaultBindings.Contains(_binding)) defaultBindings.Add(_binding);
            if (!bindings.Contains(_binding)) bindings.Add(_binding);
        }

        /// <summary>
        /// Takes this frame's value once per frame. The value on the frame before is the one taken
        /// then; if the action was not read on that frame, it is worked out from Input's keys
        /// pressed and released this frame. A destroyed set's actions keep their last values.
        /// </summary>
        void Refresh()
        {
            if (Owner == null || Owner.IsDestroyed) return;
            int frame = Time.frameCount;
            if (frame == updatedFrame) return;
            lastValue = updatedFrame == frame - 1 ? value : Read(true);
            value = Read(false);
            updatedFrame = frame;
        }

        float Read(bool _previousFrame)
        {
            float result = 0f;
            foreach (BindingSource binding in bindings)
            {
                float v = binding.Read(_previousFrame);
                if (v > result) result = v;
            }
            return result;
        }
    }

    /// <summary>Two axes made of four actions: X is right minus left, Y is up minus down.</summary>
    public class PlayerTwoAxisAction
    {
        readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

        internal PlayerTwoAxisAction(PlayerAction _negativeX, PlayerAction _positiveX, PlayerAction _negativeY, PlayerAction _positiveY)
        {
            negativeX = _negativeX;
            positiveX = _positiveX;
            negativeY = _negativeY;
            positiveY = _positiveY;
        }

        public float X { get { return positiveX.CurrentValue - negativeX.CurrentValue; } }
        public float Y { get { return positiveY.CurrentValue - negativeY.CurrentValue; } }
    }
}
