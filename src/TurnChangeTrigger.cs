/*
 * Fires at the start or end of a turn, as set by triggeredOn, when the turn's type matches
 * turnType. The event is subscribed in OnPostLoad, and only while the trigger is unfired or
 * repeating.
 */
using UnityEngine;
using AdvancedInspector;
using Solnelix;
[AddComponentMenu("Triggers/Turn Change Trigger")]
[AdvancedInspector.AdvancedInspector]
public class TurnChangeTrigger : Trigger
{
    [Inspect] [SerializeField] private OnTurnChangedTrigger.TriggerTime triggeredOn;
    [Inspect] [SerializeField] [EnumFlagsAttribute] private TurnManager.TurnType turnType;

    public override void OnPostLoad()
    {
        base.OnPostLoad();
        if (!Triggered || repeatingTrigger)
        {
            // TurnEnd listens to onEndTurn; every other value listens to onStartTurn.
            if(triggeredOn == OnTurnChangedTrigger.TriggerTime.TurnEnd)
            {
                GlobalEventsManager.Instance.onEndTurn += OnTurnChange;
            }
            else
            {
                GlobalEventsManager.Instance.onStartTurn += OnTurnChange;
            }

        }
    }


    void OnTurnChange(TurnManager.TurnType _type)
    {
        // This is an exact equality test, so a combination of flags matches only an identical turn
        // type. Any matches every turn type.
        if(_type == turnType || turnType == TurnManager.TurnType.Any)
        {
            SetOffTrigger();
        }
    }
}
