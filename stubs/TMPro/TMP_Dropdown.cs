// Stand-in for TextMesh Pro's TMP_Dropdown (plain stand-in): the option list, the chosen index
// (clamped, raising onValueChanged on change) and the caption text showing the chosen option.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        /// <summary>The text that shows the chosen option.</summary>
        public TMP_Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>The chosen index, clamped to the options; a change raises onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>Writes the chosen option's text into the caption.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
        }
    }
}
