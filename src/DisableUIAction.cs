/*
 * When run, creates and enables a DisableUIPassiveEffect and hides the screen overlay buttons.
 * EnableUIAction reverses this by disabling such effects and showing the buttons again.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(useGeneratedGroupEditor = false, useGeneratedEditor = false)]
public class DisableUIAction : GameAction {

    [Inspect]
    [Descriptor("UI Element")]
    [SerializeField]
    DisableUIPassiveEffect.UIElementEnum uiElement;

    [Inspect]
    protected override void OnAction() {
        base.OnAction();
        var gameObj = new GameObject("DisableUIPassiveEffect");
        gameObj.transform.SetParent(PassiveEffectManager.Instance.transform);
        var disableUI = new DisableUIPassiveEffect();
        disableUI.Init();
        disableUI.Enable();

        HandleScreenOverlays.Instance.DisplayButtons(false);
    }
}
