/*
 * Binds a Unity Toggle to a bool option of an OptionsCategory. InitField reads the current value,
 * sends user clicks through SetOption into the category, and registers GetOption with
 * Options.AddListeners so the toggle can follow changes made elsewhere. OnEnable reads the stored
 * value again each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Solnelix.Options
{
    /// <summary>
    /// The type of component that handles toggles in Options
    /// </summary>
    public class OptionToggleUI : MonoBehaviour, IOptionUIType
    {
        [SerializeField]
        private Toggle toggle = null;

        // --------------------------------------------------------------------------
        private OptionsCategory category = null;
        /// <summary>
        /// Stays empty until InitField runs; NullReturn treats empty as not bound, so an OnEnable
        /// before InitField does nothing.
        /// </summary>
        private string optionName = string.Empty;

        // --------------------------------------------------------------------------
        void OnEnable()
        {
            // Early out
            if (NullReturn) { return; }

            // Get toggle value
            toggle.isOn = (bool)category.GetOptionValue(optionName);
        }

        // --------------------------------------------------------------------------
        public void InitField(string _optionName, OptionAttribute _oa, OptionsCategory _category)
        {
            optionName = _optionName;
            category = _category;

            // Early out.
            if (NullReturn) { return; }

            // Get current option.
            toggle.isOn = (bool)category.GetOptionValue(_optionName);
            // GetOption re-attaches SetOption once the value is in place.
            GetOption(_category.GetOptionValue(_optionName));

            // Add listeners
            toggle.onValueChanged.AddListener(SetOption);
            // GetOption is registered under this category and option name, so outside changes to
            // the option reach the toggle.
            Options.AddListeners(this, category.CategoryName, optionName, GetOption);
        }

        // --------------------------------------------------------------------------
        void SetOption(bool _value)
        {
            // Early out
            if (NullReturn) { return; }

            // Change option.
            category.SetOptionValue(optionName, toggle.isOn);
        }

        // --------------------------------------------------------------------------
        void GetOption(object _obj)
        {
            // Early out
            if (NullReturn) { return; }

            // Change toggle.
            toggle.onValueChanged.RemoveListener(SetOption);
            // The cast needs a boxed bool. The listener is detached during the assignment so that
            // showing a change does not call SetOption and store it again.
            toggle.isOn = (bool)_obj;
            toggle.onValueChanged.AddListener(SetOption);
        }

        // --------------------------------------------------------------------------
        bool NullReturn { get { return !toggle || optionName == string.Empty || category == null; } }
    }
}
