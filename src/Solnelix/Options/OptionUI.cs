/*
 * Builds the editor for one option named in the inspector as "Category/Option". Awake checks the
 * host and prefab, resolves the category and option, and instantiates the prefab as a child
 * stretched to fill this RectTransform. It then hands the option to each IOptionUIType component
 * on that child, so the prefab's own mix of label, slider, toggle or dropdown components decides
 * what appears. An OptionVisibilityUI is added only when the option carries an
 * OptionVisibilityAttribute.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Solnelix.Options
{
    /// <summary>
    /// A UI component that will create variable inspectable UI based off a component passed in.
    /// </summary>
    public class OptionUI : MonoBehaviour
    {
        [SerializeField]
        GameObject uiPrefab;

        // --------------------------------------------------------------------------
        [Header("Settings")]
        [SerializeField]
        string optionPath = string.Empty;

        // --------------------------------------------------------------------------
        void Awake()
        {
            // Early out with warnings.
            RectTransform parent = transform as RectTransform;
            if (parent == null) { Debug.LogWarning("OptionUI not on RectTransform", gameObject); return; }
            if (uiPrefab == null) { Debug.LogWarning("OptionUI does not have a UIPrefab", gameObject); return; }
            if (uiPrefab.GetComponent<RectTransform>() == null) { Debug.LogWarning("OptionUI's UIPrefab does not have a RectTransform", gameObject); return; }
            
            // Get variable path and value
            var split = optionPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Empty segments are dropped first, so "Audio//Volume" still gives Audio and Volume;
            // segments after the second are ignored.
            if (split.Length < 2) { Debug.LogWarning("OptionUI variable path is not of the form X/Y", gameObject); return; }
            OptionsCategory category = Options.GetCategory(split[0]);
            if (category == null) { Debug.LogWarning("OptionUI's variable path does not contain a valid option category", gameObject); return; }
            string option = split[1];
            if (!category.OptionExists(option)) { Debug.LogWarning("OptionUI's variable path does not contain a valid option field", gameObject); return; }

            // Get option attribute
            OptionAttribute oa = category.GetOptionAttribute<OptionAttribute>(option);

            // Instantiate and attach to parent
            GameObject go = Instantiate(uiPrefab, Vector3.zero, Quaternion.identity, transform);
            RectTransform goRT = go.GetComponent<RectTransform>();
            goRT.transform.localPosition = Vector3.zero;
            // Anchors at 0 and 1 with zero offsets make the child fill the parent exactly,
            // whatever size the prefab was authored at.
            goRT.anchorMin = Vector2.zero;
            goRT.anchorMax = Vector2.one;
            goRT.pivot = Vector2.one * 0.5f;
            goRT.offsetMin = Vector2.zero;
            goRT.offsetMax = Vector2.zero;
            goRT.localScale = Vector3.one;
            goRT.localRotation = Quaternion.identity;

            // Attach visibility if there is one.
            if (category.GetOptionAttribute<OptionVisibilityAttribute>(option) != null)
            {
                // Added before the GetComponents call below, so it also receives InitField and
                // creates its CanvasGroup.
                goRT.gameObject.AddComponent<OptionVisibilityUI>();
            }

            // Send reference to all option components and init option field
            IOptionUIType[] components = goRT.gameObject.GetComponents<IOptionUIType>();
            // The child's components have already had their OnEnable during Instantiate, with no
            // option bound, so this call is what first loads their values.
            foreach (var c in components) { c.InitField(option, oa, category); }
        }
    }
}
