/*
 * Fires its ability on the owning unit when a chosen AI event is raised on that unit. Init
 * subscribes TriggerTheAbility to the single event picked in triggeredOn and OnDestroy removes
 * that same subscription, so triggeredOn has to stay the same between the two. On each event the
 * restriction sets are checked, a saved turn countdown is spent, then life and alert state are
 * checked before OnTrigger is called with the user as its only target.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;
using Game;

public class OnAIEventTrigger : AbilityTrigger
{
    public enum TriggerEvent { OnAIStart, OnAIEnd, OnReachedPatrolPoint, OnFinishedMove, OnBeforeMove, OnPreAttack }

    [SerializeField]
    private TriggerEvent triggeredOn = TriggerEvent.OnAIStart;

    [SerializeField]
    private bool onlyIfAlive;

    /// <summary>
    /// Number of passing events still to skip, saved with the game; with 2, the first passing event
    /// lowers it to 1 without firing, the second lowers it to 0 and fires, and every later one
    /// fires.
    /// </summary>
    [GameSave][SerializeField]
    private int turnDelay = 0;

    /// <summary>
    /// Sets are combined with OR: the trigger passes if any one set has all its flags satisfied,
    /// and an empty list always passes.
    /// </summary>
    [SerializeField]
    private List<AbilityTriggerRestrictions> triggerRestrictions;

    /// <summary>
    /// Alert states in which the trigger may fire; by default all three are allowed.
    /// </summary>
    [SerializeField]
    [EnumFlags]
    private Unit.AlertState fromAlertState = Unit.AlertState.Suspicious | Unit.AlertState.Calm | Unit.AlertState.Alert;

    protected override void Init()
    {
        base.Init();

        switch (triggeredOn)
        {
            case TriggerEvent.OnAIStart:
                User.Events.onAIStart.AddListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnAIEnd:
                User.Events.onAIEnd.AddListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnReachedPatrolPoint:
                User.Events.onReachedPatrolPoint.AddListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnBeforeMove:
                User.Events.onPreMove.AddListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnFinishedMove:
                User.Events.onMoveEnd.AddListener(TriggerTheAbility);
                break;

            case TriggerEvent.OnPreAttack:
                User.Events.onPreAttack.AddListener(TriggerTheAbility);
                break;
        }
    }

    /// <summary>
    /// Removes the listener subscribed in Init for the configured event.
    /// </summary>
    void OnDestroy()
    {
        switch (triggeredOn)
        {
            case TriggerEvent.OnAIStart:
                User.Events.onAIStart.RemoveListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnAIEnd:
                User.Events.onAIEnd.RemoveListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnReachedPatrolPoint:
                User.Events.onReachedPatrolPoint.RemoveListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnBeforeMove:
                User.Events.onPreMove.RemoveListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnFinishedMove:
                User.Events.onMoveEnd.RemoveListener(TriggerTheAbility);
                break;
            case TriggerEvent.OnPreAttack:
                User.Events.onPreAttack.RemoveListener(TriggerTheAbility);
                break;
        }
    }

    private void TriggerTheAbility()
    {
        if (RestrictionsPassed() == true)
        {
            // The countdown is spent before the life and alert checks, so an event rejected by
            // them still uses up a delay step.
            turnDelay = Mathf.Clamp(turnDelay - 1, 0, int.MaxValue);

            if (turnDelay <= 0)
            {
                if (onlyIfAlive && User.IsAlive == false)
                {
                    return;
                }
                // Units without a Unit component skip the alert state check.
                if (User.Unit != null)
                {
                    if (fromAlertState.HasFlag(User.Unit.alertState) == false)
                    {
                        return;
                    }
                }

                List<Target> user = new List<Target>();
                user.Add(new Target(User.gameObject, TargetType.User));
                OnTrigger(user);
            }
        }
    }

    /// <summary>
    /// Example: sets [NoEnemiesInVision] and [NoAttackActions] on a unit that sees an enemy but has
    /// 0 attack actions; the first fails, the second passes, so the result is true. A set with no
    /// flags always passes.
    /// </summary>
    private bool RestrictionsPassed()
    {

        if (triggerRestrictions.Count > 0)
        {
            foreach (AbilityTriggerRestrictions restriction in triggerRestrictions)
            {
                bool restrictionPassed = true;
                if ((restriction.abilityRestriction.HasFlag(AbilityTriggerRestrictions.TriggerRestrictions.NoEnemiesInVision)) && User.Vision.EnemiesInVision.Count > 0)
                {
                    restrictionPassed = false;
                }
                if ((restriction.abilityRestriction.HasFlag(AbilityTriggerRestrictions.TriggerRestrictions.EnemiesInVision)) && User.Vision.EnemiesInVision.Count == 0)
                {
                    restrictionPassed = false;
                }
                if ((restriction.abilityRestriction.HasFlag(AbilityTriggerRestrictions.TriggerRestrictions.NoAttackActions)) && User.AttackActions.Current.Value > 0)
                {
                    restrictionPassed = false;
                }
                if (restrictionPassed == true)
                {
                    return true;
                }
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Lets two-entity events call the trigger; both arguments are ignored.
    /// </summary>
    private void TriggerTheAbility(Entity _ent1, Entity _ent2)
    {
        TriggerTheAbility();
    }

    public override string PlainEnglish
    {
        get
        {
            string plainText = "This ability will trigger when the unit " + ((triggeredOn == TriggerEvent.OnAIStart) ? ("starts") : ("ends")) + " their turn.";

            return plainText;
        }
    }

    public void DebugInfo()
    {
    }
}
