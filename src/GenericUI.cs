/*
 * Builds one copy of a UI template under this object and writes localised text into its named
 * elements. Start creates the copy and stretches it over this object. UpdateUIConfigs then finds
 * the descendant named by each config and sets the first TextMeshProUGUI under it to the term for
 * that config's text key. The same refresh runs on enable and on each localise event while
 * enabled.
 */
using Solnelix;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GenericUI : MonoBehaviour {
    [SerializeField]
    List<GenericUIConfig> uiConfig = null;
    [SerializeField]
    GameObject uiTemplate = null;

    GameObject uiGo;
    RectTransform uiRect;

    void OnEnable(){
        UpdateUIConfigs();
        LocaliseUtil.AddOnLocaliseEvent(UpdateUIConfigs);
    }
    void OnDisable() {
        LocaliseUtil.RemoveOnLocaliseEvent(UpdateUIConfigs);
    }

    void Start() {
        if(uiTemplate == null) {
            return;
        }

        uiGo = Instantiate(uiTemplate, Vector3.zero, Quaternion.identity, transform);
        uiRect = uiGo.GetComponent<RectTransform>();
        uiRect.transform.localPosition = Vector3.zero;
        // Anchors spanning 0 to 1 with zero offsets make the copy fill this object's rect exactly,
        // whatever size the template had.
        uiRect.anchorMin = Vector2.zero;
        uiRect.anchorMax = Vector2.one;
        uiRect.pivot = Vector2.one * 0.5f;
        uiRect.offsetMin = Vector2.zero;
        uiRect.offsetMax = Vector2.zero;
        uiRect.transform.localScale = Vector3.one;
        uiRect.transform.localRotation = Quaternion.identity;

        UpdateUIConfigs();
    }

    void UpdateUIConfigs() {
        // OnEnable runs before Start, so the first refresh arrives with no copy built yet and does
        // nothing here.
        if(uiRect == null) {
            return;
        }
        foreach(GenericUIConfig config in uiConfig) {
            Transform child = uiRect.FindDescendant(config.ElementName);
            if(child == null) {
                // A config whose element or text component is missing is skipped without a
                // message.
                continue;
            }

            TextMeshProUGUI text = child.GetComponentInChildren<TextMeshProUGUI>();
            if(text == null) {
                continue;
            }

            text.text = LocaliseUtil.GetTerm(config.ElementText);
        }
    }

    [Serializable]
    public class GenericUIConfig {
        [SerializeField]
        string elementName = string.Empty;
        [SerializeField]
        string elementText = string.Empty;

        public string ElementName{
            get{
                return elementName;
            }
        }
        public string ElementText{
            get{
                return elementText;
            }
        }
    }
}
