// Stand-in for UnityEngine.UI.Selectable, SpriteState, Button, Toggle, Slider and Scrollbar (plain
// engine stand-in): interactable state, selection through the EventSystem, values kept and
// clamped, events raised on change and on click; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The sprites a selectable shows in its states.</summary>
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        bool m_Interactable = true;
        Graphic m_TargetGraphic;
        SpriteState m_SpriteState;

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }

        /// <summary>Turning it off drops the selection from this object.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>Interactable, and no CanvasGroup above it says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable) return false;
                    if (group.enabled && group.ignoreParentGroups) return true;
                }
            return true;
        }

        /// <summary>Makes this the EventSystem's selected object.</summary>
        public virtual void Select()
        {
            if (EventSystem.current == null) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>A left press selects the object, as in Unity.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable()) Select();
        }

        /// <summary>Called when this object becomes the selection (the selection itself is kept by the EventSystem).</summary>
        public virtual void OnSelect(BaseEventData eventData) { }

        /// <summary>Called when the selection leaves this object.</summary>
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        int m_OnClickOwner;

        public ButtonClickedEvent onClick
        {
            get { return OwnEvent(ref m_OnClick, ref m_OnClickOwner); }
            set { m_OnClick = value; m_OnClickOwner = GetInstanceID(); }
        }

        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleEvent m_OnValueChanged = new ToggleEvent();
        int m_OnValueChangedOwner;

        public ToggleEvent onValueChanged
        {
            get { return OwnEvent(ref m_OnValueChanged, ref m_OnValueChangedOwner); }
            set { m_OnValueChanged = value; m_OnValueChangedOwner = GetInstanceID(); }
        }

        /// <summary>Setting a different value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>A left click on an active, interactable toggle flips it.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_MinValue;
        float m_MaxValue = 1f;
        bool m_WholeNumbers;
        float m_Value;
        SliderEvent m_OnValueChanged = new SliderEvent();
        int m_OnValueChangedOwner;

        public SliderEvent onValueChanged
        {
            get { return OwnEvent(ref m_OnValueChanged, ref m_OnValueChangedOwner); }
            set { m_OnValueChanged = value; m_OnValueChangedOwner = GetInstanceID(); }
        }

        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); } }

        /// <summary>Clamped to minValue..maxValue (rounded with wholeNumbers); a change raises onValueChanged.</summary>
        public float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        void Set(float _input)
        {
            float newValue = Mathf.Clamp(_input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) newValue = Mathf.Round(newValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;

        /// <summary>The scroll position, clamped to 0..1.</summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }
}
