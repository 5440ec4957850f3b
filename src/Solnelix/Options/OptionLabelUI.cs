/*
 * Shows an option's display name as localised text. InitField keeps the OptionAttribute, and
 * UpdateLabel resolves its displayName through LocaliseUtil. The label refreshes on enable and on
 * each localisation event while enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Solnelix.Options
{
    /// <summary>
    /// The type of component that handles labels in Options
    /// </summary>
    public class OptionLabelUI : MonoBehaviour, IOptionUIType
    {
        [SerializeField]
        TextMeshProUGUI text = null;

        // --------------------------------------------------------------------------
        string optionName;
        OptionsCategory category;
        /// <summary>
        /// Only displayName is read; until InitField sets this, UpdateLabel leaves the text
        /// untouched.
        /// </summary>
        OptionAttribute oa;

        // --------------------------------------------------------------------------
        void OnEnable()
        {
            UpdateLabel();

            LocaliseUtil.AddOnLocaliseEvent(UpdateLabel);
        }

        // --------------------------------------------------------------------------
        void OnDisable()
        {
            LocaliseUtil.RemoveOnLocaliseEvent(UpdateLabel);
        }

        // --------------------------------------------------------------------------
        public void InitField(string _optionName, OptionAttribute _oa, OptionsCategory _category)
        {
            optionName = _optionName;
            category = _category;
            oa = _oa;

            // Early out
            if (NullReturn) { return; }

            // Set text.
            UpdateLabel();
        }

        // --------------------------------------------------------------------------
        void UpdateLabel()
        {
            if (oa != null)
            {
                // The term is resolved at call time, so each language change shows the new
                // translation.
                text.text = LocaliseUtil.GetTerm(oa.displayName, false);
            }
        }

        // --------------------------------------------------------------------------
        bool NullReturn { get { return !text || optionName == string.Empty || category == null; } }
    }
}
