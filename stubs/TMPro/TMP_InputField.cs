// Stand-in for TextMesh Pro's TMP_InputField (plain stand-in): the text (shown in its text
// component) and whether it is being edited; the host types by setting text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] TMP_Text m_TextComponent;
        [SerializeField] string m_Text = "";
        bool m_Focused;

        /// <summary>The text object that shows what was typed.</summary>
        public TMP_Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
            }
        }

        /// <summary>True once ActivateInputField was called, until the field loses the selection.</summary>
        public bool isFocused { get { return m_Focused; } }

        /// <summary>Starts editing: the field takes the typing.</summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) m_Focused = true; }

        public override void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData) { m_Focused = false; base.OnDeselect(eventData); }
    }
}
