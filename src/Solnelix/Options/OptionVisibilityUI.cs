/*
 * Fades and disables an option's UI while the category reports it as hidden. InitField binds the
 * option and adds a CanvasGroup, and each LateUpdate asks GetOptionVisibility and applies the
 * answer. LateUpdate depends on InitField having run first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solnelix.Options
{
    /// <summary>
    /// Component that handles visibility of a component.
    /// </summary>
    public class OptionVisibilityUI : MonoBehaviour, IOptionUIType
    {
        string optionName;
        OptionsCategory category;

        // --------------------------------------------------------------------------
        CanvasGroup canvasGroup;

        [SerializeField]
        float fadeAlpha = 0.1f;

        // --------------------------------------------------------------------------
        public void InitField(string _optionName, OptionAttribute _oa, OptionsCategory _category)
        {
            optionName = _optionName;
            category = _category;

            // Early out
            if (NullReturn) { return; }

            // A CanvasGroup controls interactivity, raycasts and alpha for the whole subtree, so
            // all of the prefab's controls change together.
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        // --------------------------------------------------------------------------
        void LateUpdate()
        {
            // Get visibility state.
            bool interactable = category.GetOptionVisibility(optionName);

            // Set alpha blend
            canvasGroup.interactable = interactable;
            canvasGroup.blocksRaycasts = interactable;
            // Visible options draw at full alpha and hidden ones at fadeAlpha, 0.1 by default;
            // with raycasts off, they also stop receiving clicks.
            float alpha = interactable ? 1 : fadeAlpha;
            canvasGroup.alpha = alpha;
        }

        // --------------------------------------------------------------------------
        bool NullReturn { get { return optionName == string.Empty || category == null; } }
    }
}
