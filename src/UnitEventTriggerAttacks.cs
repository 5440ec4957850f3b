/*
 * Handles the Attacks event. It listens to the global attack event, or to each Specific entity's
 * onAttack, and filters on the defender using this class's own unitType. It then passes the
 * attacker to DefaultSetOffTrigger, which applies the owning trigger's target filter. So the
 * defender and the attacker are checked separately, by two different settings.
 */
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;
using UnityEngine.Events;

[System.Serializable]
public class UnitEventTriggerAttacks : UnitEventTriggerBase
{
    /// <summary>
    /// Defender filter only; it is separate from the owning trigger's unitType, which filters the
    /// attacker.
    /// </summary>
    [Inspect(7)] [DescriptorAttribute("Defender Type", "")] [SerializeField] private UnitTypeEnum unitType;
    [Inspect("SpecificSelected", 10)] [DescriptorAttribute("Defender Unit(s)", "")] [SerializeField] List<Entity> defenderEnts;
    [Inspect("LabelSelected", 10)] [DescriptorAttribute("Defender Label(s)", "")] [SerializeField] List<string> defenderLabels;


    public override void SetUpTrigger()
    {
        base.SetUpTrigger();
        GlobalEventsManager.Instance.onEntityAttacked.AddListener(AttackCheck);
    }
    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);

        // Null entries are skipped and logged. The log needs uet, which Init sets first.
        foreach (Entity entity in _entities)
        {
            if (entity != null)
            {
                entity.Events.onAttack.AddListener(AttackCheck);
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    private void AttackCheck(Entity _attacker, Entity _defender)
    {
        // AllowTrigger is checked before any filtering, so an inactive, disabled, destroyed or
        // spent trigger ignores attacks.
        if (uet.AllowTrigger)
        {
            switch (unitType)
            {
                case UnitTypeEnum.Specific:
                    // An empty defender list accepts any defender, even a null one; otherwise the
                    // defender must be in the list.
                    if (defenderEnts.Count == 0 || (_defender != null && defenderEnts.Contains(_defender)))
                    {
                        DefaultSetOffTrigger(_attacker);
                    }
                    break;
                case UnitTypeEnum.Label:
                    // As with Specific, an empty label list accepts any defender.
                    if (defenderLabels.Count == 0 || (_defender != null && _defender.HasAnyLabel(defenderLabels)))
                    {
                        DefaultSetOffTrigger(_attacker);
                    }
                    break;
                // Any other defender type, such as AnyEnemy or AnyFriendly, matches no case here
                // and never fires.
                case UnitTypeEnum.Any:
                    DefaultSetOffTrigger(_attacker);
                    break;
            }
        }
    }

    // Custom inspector
    private bool SpecificSelected() { return unitType == UnitTypeEnum.Specific; }
    private bool LabelSelected() { return unitType == UnitTypeEnum.Label; }
}
