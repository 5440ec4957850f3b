/*
 * Turns on a DisableUnitActionPassiveEffect for the configured DUAPEConfig, then refreshes the
 * ability bar of the selected entity. A registered effect whose config matches is enabled again
 * rather than a second one being created. EnableUnitAction reverses this with the same kind of
 * config.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(useGeneratedGroupEditor = false, useGeneratedEditor = false)]
public class DisableUnitAction : GameAction {

    [Inspect]
    [DisplayAsParent]
    [SerializeField]
    DUAPEConfig config;

    [Inspect]
    protected override void OnAction() {
        base.OnAction();
        // Stays true only when no registered effect's config matches, and in that case a new
        // effect is created and enabled.
        bool match = true;
        var passiveEffects = PassiveEffectManager.Instance.passiveEffects;
        // When the manager's list is null, no effect is enabled, but the ability bar is still
        // refreshed below.
        if (passiveEffects != null) {
            for (int i = 0; i < passiveEffects.Count; i++) {
                var p2 = passiveEffects[i] as DisableUnitActionPassiveEffect;
                if (p2 != null && p2.config.Matches(config)) {
                    match = false;
                    p2.Enable();
                    break;
                }
            }

            if (match) {
                var disableUnitActionPassiveEffect = new DisableUnitActionPassiveEffect();
                disableUnitActionPassiveEffect.Init();
                disableUnitActionPassiveEffect.config = config;
                disableUnitActionPassiveEffect.Enable();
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
