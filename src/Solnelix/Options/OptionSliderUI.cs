/*
 * Binds a Unity Slider to a numeric option of an OptionsCategory. InitField sets whole-number
 * stepping for int options and the range from OptionSliderAttribute, loads the current value and
 * links both directions. Slider moves go to the category through SetOption, and GetOption is
 * registered with Options.AddListeners for changes made elsewhere. Values pass between slider and
 * option as float, and the category converts back to the option's own type when writing.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Solnelix.Options
{
    /// <summary>
    /// The type of component that handles sliders in Options
    /// </summary>
    public class OptionSliderUI : MonoBehaviour, IOptionUIType
    {
        [SerializeField]
        Slider slider = null;

        // --------------------------------------------------------------------------
        string optionName;
        OptionsCategory category;

        // --------------------------------------------------------------------------
        void OnEnable()
        {
            // Early out
            if (NullReturn) { return; }
            // The generic getter converts the stored value to float, for example an int 4 into 4f.
            slider.value = category.GetOptionValue<float>(optionName);
        }

        // --------------------------------------------------------------------------
        public void InitField(string _optionName, OptionAttribute _oa, OptionsCategory _category)
        {
            optionName = _optionName;
            category = _category;

            // Early out
            if (NullReturn) { return; }

            // Set slider options.
            Type type = _category.GetOptionType(_optionName);
            // Only int options get whole-number steps; other numeric types keep fractional steps.
            if (type == typeof(int)) { slider.wholeNumbers = true; }

            // Attempt to find min max options
            OptionSliderAttribute sliderAtt = category.GetOptionAttribute<OptionSliderAttribute>(_optionName);
            // Without the attribute, the slider keeps the range set on the component.
            if (sliderAtt != null)
            {
                slider.minValue = sliderAtt.min;
                slider.maxValue = sliderAtt.max;
            }

            // Set value.
            slider.value = category.GetOptionValue<float>(optionName);
            
            // Get current option.
            GetOption(category.GetOptionValue(optionName));

            // Sub value changed to listener.
            slider.onValueChanged.AddListener(SetOption);
            Options.AddListeners(this, category.CategoryName, optionName, GetOption);
        }

        // --------------------------------------------------------------------------
        void SetOption(float _value)
        {
            // Early out
            if (NullReturn) { return; }

            // Set option.
            category.SetOptionValue(optionName, slider.value);
        }

        // --------------------------------------------------------------------------
        void GetOption(object _object)
        {
            // Early out
            if (NullReturn) { return; }

            // Set option
            slider.onValueChanged.RemoveListener(SetOption);
            // Convert.ChangeType turns a boxed int or double into float, so a boxed 3 becomes 3f.
            // The listener is removed around the assignment so this update is not written back
            // into the category.
            slider.value = (float)Convert.ChangeType(_object, typeof(float));
            slider.onValueChanged.AddListener(SetOption);
        }

        // --------------------------------------------------------------------------
        bool NullReturn { get { return !slider || optionName == string.Empty || category == null; } }
    }
}
