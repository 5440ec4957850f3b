/*
 * Reverses DisableUnitAction by disabling unit-action passive effects, then refreshes the ability
 * bar of the selected entity. The actionScope of the config decides how many effects are affected.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(useGeneratedGroupEditor = false, useGeneratedEditor = false)]
public class EnableUnitAction : GameAction {

    [Inspect]
    [DisplayAsParent]
    [SerializeField]
    DUAPEConfig config;

    [Inspect]
    protected override void OnAction() {
        base.OnAction();
        var passiveEffects = PassiveEffectManager.Instance.passiveEffects;
        if (passiveEffects != null) {
            // Any scope value other than the two handled cases disables nothing.
            switch (config.actionScope) {
                // Stops at the first effect whose config matches, in the same way
                // DisableUnitAction reuses a single effect per matching config.
                case PassiveEffect.ActionScopeEnum.SpecificActions:
                    for (int i = 0; i < passiveEffects.Count; i++) {
                        var p2 = passiveEffects[i] as DisableUnitActionPassiveEffect;
                        if (p2 != null && p2.config.Matches(config)) {
                            p2.Disable();
                            break;
                        }
                    }
                    break;
                // AllActions disables every unit-action passive effect in the manager.
                case PassiveEffect.ActionScopeEnum.AllActions:
                    for (int i = 0; i < passiveEffects.Count; i++) {
                        if (passiveEffects[i] is DisableUnitActionPassiveEffect) {
                            passiveEffects[i].Disable();
                        }
                    }
                    break;
            }
        }

        //update current entity bar
        if (Solnelix.FindInteractableObjects.Instance.Selectable) {
            Entity ent = Solnelix.FindInteractableObjects.Instance.Selectable.GetComponent<Entity>();
            if (ent) {
                HUD.Instance.abilityBar.UpdateEntityBar(ent);
            }
        }
    }
}
