/*
 * Fires the owning ability, with no targets, when the user's unit moves from an alert state
 * allowed by fromAlertState to one allowed by toAlertState. Init subscribes to the user's
 * alert-state-change event and also runs one check at once, passing the current state as both old
 * and new. So a unit already in a state that both masks allow fires at start. OnDestroy removes
 * the listener.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Triggers
{
    public class OnChangeAlertStateTrigger : AbilityTrigger
    {
        [EnumFlagsAttribute]
        [SerializeField]
        Unit.AlertState fromAlertState;

        [EnumFlagsAttribute]
        [SerializeField]
        Unit.AlertState toAlertState;

        protected override void Init()
        {
            base.Init();
            User.Events.onAlertStateChange.AddListener(OnAlertStateChanged);
            OnAlertStateChange(User.Unit.alertState, User.Unit.alertState); // Check trigger at start in case it should activate right away.
        }

        void OnDestroy()
        {
            User.Events.onAlertStateChange.RemoveListener(OnAlertStateChanged);
        }

        void OnAlertStateChange(Unit.AlertState _old, Unit.AlertState _new)
        {
            // Enum.HasFlag is true when every bit of the argument is set in the mask, so with
            // fromAlertState set to two states, starting from either one passes.
            if (!fromAlertState.HasFlag(_old))
                return;
            if (!toAlertState.HasFlag(_new))
                return;

            OnTrigger(new List<Target>());
        }

        // slightly different order of operations. to solve problem of subordinate's trigger for desing abs not getting invokved right away
        void OnAlertStateChanged(Unit.AlertState _old, Unit.AlertState _new)
        {
            // Unlike the start-up check, a report whose old and new states are equal is ignored
            // here.
            if (_old == _new)
                return;
            if (!fromAlertState.HasFlag(_old))
                return;
            if (!toAlertState.HasFlag(_new))
                return;

            OnTrigger(new List<Target>());
        }

        public override string PlainEnglish
        {
            get
            {
                return "This ability will trigger when the user hears a sound.";
            }
        }

        public override TargetType[] ReturnedTargets
        {
            get
            {
                return new TargetType[] { };
            }
        }
    }
}
