// Stand-in for InControl's PlayerActionSet: a named set of player actions whose bindings can be
// saved to a string and loaded back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();

        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();

        internal bool IsDestroyed { get; private set; }

        public PlayerAction CreatePlayerAction(string _name)
        {
            if (actions.Any(a => a.Name == _name)) throw new ArgumentException("An action named '" + _name + "' already exists in this action set.");
            var action = new PlayerAction(_name, this);
            actions.Add(action);
            return action;
        }

        public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction _negativeX, PlayerAction _positiveX, PlayerAction _negativeY, PlayerAction _positiveY)
        {
            return new PlayerTwoAxisAction(_negativeX, _positiveX, _negativeY, _positiveY);
        }

        /// <summary>The action with this name; for a name the set does not have, an action whose IsNull is true.</summary>
        public PlayerAction GetPlayerActionByName(string _name)
        {
            return actions.FirstOrDefault(a => a.Name == _name) ?? PlayerAction.Null;
        }

        /// <summary>Stops updating the set's actions; they keep their last values.</summary>
        public void Destroy()
        {
            IsDestroyed = true;
        }

        /// <summary>The bindings as text: one line per action, its name then its bindings, separated by tabs.</summary>
        public string Save()
        {
            var data = new StringBuilder();
            foreach (PlayerAction action in actions)
            {
                data.Append(action.Name);
                foreach (BindingSource binding in action.bindings) data.Append('\t').Append(binding.Saved);
                data.Append('\n');
            }
            return data.ToString();
        }

        /// <summary>Replaces the bindings of each action that the data names with the saved ones; lines or bindings it cannot read are skipped.</summary>
        public void Load(string _data)
        {
            if (string.IsNullOrEmpty(_data)) return;
            foreach (string line in _data.Split('\n'))
            {
                string[] cells = line.TrimEnd('\r').Split('\t');
                PlayerAction action = actions.FirstOrDefault(a => a.Name == cells[0]);
                if (action == null)
                {
                    if (cells[0].Length > 0) Debug.LogWarning("Bindings: no action named '" + cells[0] + "'");
                    continue;
                }
                action.bindings.Clear();
                for (int i = 1; i < cells.Length; i++)
                {
                    BindingSource binding = BindingSource.Parse(cells[i]);
                    if (binding != null && !action.bindings.Contains(binding)) action.bindings.Add(binding);
                }
            }
        }
    }
}
