/*
 * Binds a TMP_Dropdown to one option of an OptionsCategory. InitField stores the option name and
 * category, builds the choices, selects the current value and wires two directions: user picks go
 * through SetOption into the category, and GetOption is handed to Options.AddListeners to follow
 * the option from elsewhere. Choices come either from the values of an enum-typed option or from
 * the category's dropdown list and element-to-string methods. Options and optionNames are kept
 * index-aligned, so a dropdown index maps straight to a stored value. Enabling the component
 * reselects the current value and subscribes the rebuild to localisation events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solnelix.Options
{
    /// <summary>
    /// The type of component that handles dropdowns in Options
    /// </summary>
    public class OptionDropdownUI : MonoBehaviour, IOptionUIType
    {
        [SerializeField]
        TMP_Dropdown dropdown = null;

        // --------------------------------------------------------------------------
        OptionsCategory category = null;
        string optionName = string.Empty;
        /// <summary>
        /// Holds the actual option values; entry i matches optionNames[i] and dropdown entry i, so
        /// a selected index picks the value to store.
        /// </summary>
        IList options = new List<object>();
        List<string> optionNames = new List<string>();

        // --------------------------------------------------------------------------
        void OnEnable()
        {
            LocaliseUtil.AddOnLocaliseEvent(GenerateDropDown);

            // Early out
            if (NullReturn) { return; }

            // Get option.
            object obj = category.GetOptionValue(optionName);
            // The stored value is read on every enable, so the selection matches it even if it
            // changed since the last sync.
            GetOption(obj);

            // Refresh dropdown.
            GenerateDropDown();
        }

        // --------------------------------------------------------------------------
        public void InitField(string _optionName, OptionAttribute _oa, OptionsCategory _category)
        {
            optionName = _optionName;
            category = _category;

            // Early out
            if (NullReturn) { return; }

            // Generate dropdown
            GenerateDropDown();

            // Get current option.
            GetOption(_category.GetOptionValue(_optionName));

            // Sub value changed to listener.
            dropdown.onValueChanged.AddListener(SetOption);
            // GetOption is registered under this category and option name, so changes made
            // elsewhere can move the selection.
            Options.AddListeners(this, _category.CategoryName, _optionName, GetOption);
        }

        // --------------------------------------------------------------------------
        void OnDisable()
        {
            LocaliseUtil.RemoveOnLocaliseEvent(GenerateDropDown);
        }

        // --------------------------------------------------------------------------
        void GenerateDropDown()
        {
            // Reset first because GetOptionValues appends to this list; otherwise each
            // localisation rebuild would duplicate every entry.
            optionNames = new List<string>();

            GetOptionValues();

            // Early out.
            if (options == null) { return; }

            // Clear options.
            dropdown.options = new List<TMP_Dropdown.OptionData>();

            
            // Add options.
            foreach (var optionName in optionNames)
            {
                dropdown.options.Add(new TMP_Dropdown.OptionData(optionName));
            }

            // Update state
            dropdown.RefreshShownValue();
        }

        // --------------------------------------------------------------------------
        void GetOptionValues()
        {
            Type type = category.GetOptionType(optionName);
            // Enums need no extra attributes. For an enum with members A, B, C, the values and the
            // names "A", "B", "C" are listed in the same order, so index 1 maps to B.
            if (type.IsEnum)
            {
                options = new List<object>();
                foreach (var item in Enum.GetValues(type)) { options.Add((Enum)item); }
                optionNames.AddRange(Enum.GetNames(type));
            }
            else
            {
                // Non-enum options rely on the methods named by the option's
                // OptionDropdownAttribute, and each label comes from the element-to-string method
                // in the list's own order.
                options = category.GetOptionList(optionName, category.GetOptionType(optionName));
                foreach (var option in options) { optionNames.Add(category.ConvertElement2String(optionName, option)); }
            }
        }

        // --------------------------------------------------------------------------
        void SetOption(int _value)
        {
            // Early out.
            if (NullReturn) { return; }

            // LetOption
            if (_value >= 0 && _value < options.Count)
            {
                // The category converts the chosen element to the option's declared type before
                // storing it.
                category.SetOptionValue(optionName, options[dropdown.value]);
            }
        }

        // --------------------------------------------------------------------------
        void GetOption(object _obj)
        {
            // SetOption is detached while the value is set in code, so showing an outside change
            // does not write the same value back into the category.
            dropdown.onValueChanged.RemoveListener(SetOption);
            // The index is found with the list's equality check, so a boxed enum or a list element
            // matches by value; a value not in the list gives -1.
            dropdown.value = options.IndexOf(_obj);
            dropdown.onValueChanged.AddListener(SetOption);

            dropdown.RefreshShownValue();
        }

        // --------------------------------------------------------------------------
        bool NullReturn { get { return !dropdown || optionName == string.Empty || category == null; } }
    }
}
