/*
 * Disables every DisableUIPassiveEffect registered with PassiveEffectManager and shows the overlay
 * buttons again, which reverses DisableUIAction.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(useGeneratedGroupEditor = false, useGeneratedEditor = false)]
public class EnableUIAction : GameAction {

    [Inspect]
    [Descriptor("UI Element")]
    [SerializeField]
    DisableUIPassiveEffect.UIElementEnum uiElement;

    [Inspect]
    protected override void OnAction() {
        base.OnAction();
        // Every DisableUIPassiveEffect in the list is disabled, not only the first one found.
        for (int i = 0; i < PassiveEffectManager.Instance.passiveEffects.Count; i++) {
            var p2 = PassiveEffectManager.Instance.passiveEffects[i] as DisableUIPassiveEffect;
            if (p2 != null) {
                p2.Disable();
            }
        }

        HandleScreenOverlays.Instance.DisplayButtons(true);
    }
}
