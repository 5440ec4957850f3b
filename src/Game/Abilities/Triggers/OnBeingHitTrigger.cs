/*
 * Fires the owning ability when its user is struck. Init subscribes to either the user's
 * take-damage event or its been-hit event, chosen by onlyIfDamaged, and OnDestroy removes that
 * listener. Each hit then passes through a turn filter, an alive and attacker filter and a
 * retaliation filter, all reading the attack from User.LastDamage. Only then is the user reported
 * as Defender and the attacker as Attacker.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Triggers
{
    public class OnBeingHitTrigger : AbilityTrigger
    {
        [ShowAsParent(false)]
        [SerializeField]
        TargetConfig targetTypes;

        [SerializeField]
        bool onlyIfDamaged = false;

        ///<summary>Retaliation counts as being attacked. Since there are no color changes for retaliations, this is not a bad thing to include.</summary>
        [SerializeField]
        bool ignoreRetaliations = false;

        [SerializeField]
        bool onlyOnEnemyTurn = false;

        [SerializeField]
        bool onlyIfAlive = true;

        protected override void Init()
        {
            base.Init();
            // onlyIfDamaged picks which event is listened to, and OnDestroy reads it again to
            // remove the matching listener, so its value must not change in between.
            if (onlyIfDamaged)
                User.Events.onTakeDamage.AddListener(OnHit);
            else
                User.Events.onBeenHit.AddListener(OnHit);
        }

        void OnDestroy()
        {
            if (onlyIfDamaged)
                User.Events.onTakeDamage.RemoveListener(OnHit);
            else
                User.Events.onBeenHit.RemoveListener(OnHit);
        }

        void OnHit()
        {
            if (!TurnCheck)
                return;

            if (!ValidUserCheck)
                return;

            // Triggered by unit retaliation.
            if (ignoreRetaliations && User.LastDamage.IsRetaliation)
                return;

            List<Target> targets = new List<Target>();
            targets.Add(new Target(User.gameObject, TargetType.Defender));
            targets.Add(new Target(User.LastDamage.Attacker, TargetType.Attacker));

            // Even after every filter passes, nothing fires unless the triggered ability is
            // currently usable.
            if (AbilityToTrigger.IsUsable)
                OnTrigger(targets);
        }

        bool TurnCheck
        {
            get
            {
                // Passes when onlyOnEnemyTurn is off, or when the turn in progress is not the
                // user's own turn.
                return !onlyOnEnemyTurn || (onlyOnEnemyTurn && TurnManager.Instance.CurrentTurn != User.Turn);
            }
        }

        bool ValidUserCheck
        {
            get
            {
                bool validAttacker = IsValidEntityTarget(User, User.LastDamage.Attacker);
                // The alive part passes when onlyIfAlive is off or the user is alive. The rest
                // needs a recorded last damage and an attacker accepted by IsValidEntityTarget. If
                // targetTypes has any flags set, targetTypes must also accept that attacker.
                return (User.IsAlive && onlyIfAlive || !onlyIfAlive) &&
                    (User.LastDamage != null && (validAttacker && (!targetTypes.targettypes.HasAnyFlag() || targetTypes.ValidEntityTarget(User, User.LastDamage.Attacker.GetComponent<Entity>()))));
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string output = string.Empty;
                string targetTypeString = TargetConfig.FormatTargetTypes(targetTypes.targettypes, "or", false);
                string damageString = onlyIfDamaged ? "is damaged by " : "is hit by ";
                output += "This ability will trigger when the User " + damageString + targetTypeString + ".";
                return output;
            }
        }

        public override TargetType[] ReturnedTargets
        {
            get
            {
                return new TargetType[] { TargetType.Attacker, TargetType.Defender };
            }
        }
    }
}
