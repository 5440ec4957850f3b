/*
 * Fires its ability on the user's turn start or turn end after an optional countdown of turn
 * changes, only for allowed alert states and, if chosen, a living user. Init and OnDestroy
 * subscribe and unsubscribe the event picked by triggeredOn.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using Game.Abilities;
using Solnelix;

public class OnTurnChangedTrigger : AbilityTrigger
{
    public enum TriggerTime
    {
        TurnStart,
        TurnEnd
    }

    [SerializeField]
    private TriggerTime triggeredOn;

    [SerializeField]
    private bool onlyIfAlive;

    /// <summary>
    /// Turn changes left before firing; marked for game saves.
    /// </summary>
    [GameSave]
    [SerializeField]
    private int turnDelay;

    [SerializeField, EnumFlags]
    private Unit.AlertState fromAlertState = Unit.AlertState.Calm | Unit.AlertState.Suspicious | Unit.AlertState.Alert;

    // Use this for initialization
    protected override void Init()
    {
        base.Init();

        switch (triggeredOn)
        {
            case TriggerTime.TurnStart:
                User.Events.onTurnStart.AddListener(TurnChanged);
                break;

            case TriggerTime.TurnEnd:
                User.Events.onTurnEnd.AddListener(TurnChanged);
                break;
        }
	}

    void OnDestroy()
    {
        // Mirrors Init, so triggeredOn must not change in between or the wrong event is
        // unsubscribed.
        switch (triggeredOn)
        {
            case TriggerTime.TurnStart:
                User.Events.onTurnStart.RemoveListener(TurnChanged);
                break;

            case TriggerTime.TurnEnd:
                User.Events.onTurnEnd.RemoveListener(TurnChanged);
                break;
        }
    }

    void TurnChanged()
    {
        // Counts down, never below zero: a delay of 2 skips the first change (2 to 1), fires on
        // the second (1 to 0), then fires on every later change.
        turnDelay = Mathf.Clamp(turnDelay - 1, 0, int.MaxValue);
        if (turnDelay <= 0)
        {
            if (onlyIfAlive && !User.IsAlive)
            {
                return;
            }

            // HasFlag needs every bit of the unit's state in the mask; users without a Unit skip
            // this check.
            if (User.Unit != null && !fromAlertState.HasFlag(User.Unit.alertState))
            {
                return;
            }

            var trigger_targets = new List<Target>();
            trigger_targets.Add(new Target(User.gameObject, TargetType.User));

            OnTrigger(trigger_targets);
        }
    }

    public override string PlainEnglish
    {
        get
        {
            string output = "This ability will trigger when the unit " + (triggeredOn == TriggerTime.TurnStart ? "starts" : "ends") + " their turn.";
            return output;
        }
    }

    public void DebugInfo()
    {
    }
}
