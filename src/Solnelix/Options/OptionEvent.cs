using System;
using UnityEngine;

namespace Solnelix.Options
{
    /// <summary>
    /// Class containing all determining factors of an option-changed event.
    /// </summary>
    public class OptionChangedEvent
    {
        public object listener;
        public OptionsCategory category;
        public string option;
        public Action<object> onChanged;
    }

    /// <summary>
    /// An attribute to listen for events from an option, given as "Category/Option".
    /// </summary>
    public class OptionEventAttribute : Attribute
    {
        /// <summary>
        /// Resolved when the attribute is constructed, so the category has to exist by then; an
        /// unknown category leaves optionName empty.
        /// </summary>
        public OptionsCategory category;
        public string optionName = string.Empty;
        public OptionEventAttribute(string _optionPath)
        {
            // Split option path
            var split = _optionPath.Split(new char[] { '/' });

            // Verify there are two positions
            if (split.Length > 1)
            {
                // Get Category
                category = Options.GetCategory(split[0]);
                if (category == null) { return; }

                // Get Variable name
                optionName = split[1];
            }
        }
    }
}
