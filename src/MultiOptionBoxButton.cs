/*
 * Drives one option button. PrepareButton stores the button's data, shows its localised text and
 * default look, hooks its click action and click sound onto the Button, and copies extra scripts
 * onto this object. Pointer events set hovered and pressed flags, and SetData applies the matching
 * look, with pressed taking priority over hover. PrepareButton, the text refresh and every pointer
 * handler first check NullError.
 */
using System;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MultiOptionBoxButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler{
    [Header("Necessary Components")]
    [SerializeField]
    Button button;
    [SerializeField]
    TextMeshProUGUI buttonText;
    [SerializeField]
    Image fillImage;
    [SerializeField]
    Image borderImage;

    [Header("Customisable Data")]
    [SerializeField]
    AudioLibrary hoverLibrary;
    [SerializeField]
    AudioLibrary clickLibrary;

    [SerializeField]
    MultiOptionBoxButtonData.PerStateData defaultButtonData;
    [SerializeField]
    MultiOptionBoxButtonData.PerStateData hoverButtonData;
    [SerializeField]
    MultiOptionBoxButtonData.PerStateData clickButtonData;

    MultiOptionBoxButtonData buttonData;
    public MultiOptionBoxButtonData ButtonData{
        get{
            return buttonData;
        }
        private set{
            buttonData = value;
        }
    }

    /// <summary>
    /// Together these pick the look: pressed wins, then hovered, then the default.
    /// </summary>
    bool isHovered = false;
    bool isSelected = false;

    public void PrepareButton(MultiOptionBoxButtonData _buttonData){
        if(NullError){
            return;
        }

        ButtonData = _buttonData;
        UpdateButtonText();
        SetData(defaultButtonData);

        // Adding onclick events.
        if(ButtonData.OnClick.GetPersistentEventCount() > 0){
            // GetPersistentEventCount counts only listeners saved in the serialized event, so
            // listeners added at runtime do not decide this branch.
            button.onClick.AddListener(() => { ButtonData.OnClick.Invoke(); });
        }
        else{
            // Disabling this button is there is nothing on click.
            List<Image> images = new List<Image>(GetComponentsInChildren<Image>());
            // Only the Image components are turned off; the Button component itself is left as it
            // is.
            images.ForEach(x => { x.enabled = false; });
        }

        // Adding custom scripts.
        foreach(MonoBehaviour behaviour in ButtonData.scripts) {
            behaviour.enabled = false; // Without this, horrible mess happens.

            // The component that CopyTo returns for this object is enabled when it is a
            // MonoBehaviour. The listed source script stays disabled.
            Component c = behaviour.CopyTo(gameObject);
            if (c is MonoBehaviour) {
                (c as MonoBehaviour).enabled = true;
            }
        }

        // Custom box sounds.
        if (ButtonData.HoverAudio) {
            // Sounds set in the data replace the inspector defaults; unset ones keep them.
            hoverLibrary = ButtonData.HoverAudio;
        }
        if (ButtonData.ClickAudio) {
            clickLibrary = ButtonData.ClickAudio;
        }
        if (clickLibrary) {
            // Only the click sound goes through the Button's event; the hover sound is played from
            // OnPointerEnter.
            button.onClick.AddListener(() => { clickLibrary.PlayClipDirect(); });
        }
    }

    void OnDisable(){
        // The handlers never read the event data, so null is passed. Calling exit and then up
        // clears both flags, leaving the default look on re-enable.
        OnPointerExit(null);
        OnPointerUp(null);
        LocaliseUtil.RemoveOnLocaliseEvent(UpdateButtonText);
    }

    void OnEnable() {
        UpdateButtonText();
        LocaliseUtil.AddOnLocaliseEvent(UpdateButtonText);
    }

    void UpdateButtonText() {
        if (NullError) {
            return;
        }

        // OnEnable can run straight after Instantiate, before PrepareButton, while ButtonData is
        // still null.
        if (ButtonData != null) {
            buttonText.text = LocaliseUtil.GetTerm(ButtonData.ButtonText);
        }
    }

    public void OnPointerEnter(PointerEventData _data){
        if(NullError){
            return;
        }
        isHovered = true;

        if(hoverLibrary){
            hoverLibrary.PlayClipDirect();
        }

        // Entering while pressed keeps the pressed look, but the hover sound still plays.
        if(isSelected == false){
            SetData(hoverButtonData);
        }
    }
    public void OnPointerExit(PointerEventData _data){
        if (NullError) {
            return;
        }
        isHovered = false;
        // Leaving while pressed keeps the pressed look. Releasing later then falls back to the
        // default look because isHovered is now false.
        SetData(isSelected ? clickButtonData : defaultButtonData);
    }
    public void OnPointerUp(PointerEventData _data){
        if(NullError){
            return;
        }
        isSelected = false;
        SetData(isHovered ? hoverButtonData : defaultButtonData);
    }
    public void OnPointerDown(PointerEventData _data){
        if(NullError){
            return;
        }
        isSelected = true;
        SetData(clickButtonData);
    }

    /// <summary>
    /// Border, fill and text are skipped when unset, but scale is applied to this transform in
    /// every case.
    /// </summary>
    void SetData(MultiOptionBoxButtonData.PerStateData _psd){
        if(borderImage){
            borderImage.color = _psd.BorderColour;
        }
        if(fillImage){
            fillImage.color = _psd.FillColour;
        }
        if(buttonText){
            buttonText.alpha = _psd.TextAlpha;
        }
        transform.localScale = _psd.Scale;
    }

    /// <summary>
    /// Only the Button and text fields are required; the two images may be left empty.
    /// </summary>
    bool NullError{
        get{
            if(button == null){
                Debug.LogError("The 'button' field is null.");
                return true;
            }

            if (buttonText == null)
            {
                Debug.LogError("The 'buttonText' field is null.");
                return true;
            }

            return false;
        }
    }
}
