/*
 * Fires the owning ability after any entity attacks another, listening to the global attacked
 * event from Init until OnDestroy. The attacker must match attackerTypes as judged from the user.
 * The attacker and defender are then reported as Attacker and Defender.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Triggers
{
    public class OnHitTrigger : AbilityTrigger
    {
        [EnumFlagsAttribute]
        [SerializeField]
        TriggerTargetTypes attackerTypes;

        [SerializeField]
        bool onlyIfDamaged = false;

        protected override void Init()
        {
            base.Init();
            GlobalEventsManager.Instance.onEntityAttacked.AddListener(OnHit);
        }

        void OnHit(Entity _attacker, Entity _defender)
        {
            // Both entities are needed, since each becomes a target and the attacker is checked
            // against attackerTypes.
            if (_attacker == null || _defender == null)
                return;

            if (IsValidTriggerTarget(attackerTypes, User, _attacker.gameObject))
            {
                // okay starts true when damage is not required. Otherwise only positive damage on
                // the defender's last recorded hit sets it, so with onlyIfDamaged on, a hit
                // recorded at 0 damage does not fire.
                bool okay = !onlyIfDamaged;

                if (_defender.LastDamage.Damage > 0)
                    okay = true;

                if (okay)
                {
                    List<Target> targets = new List<Target>();
                    targets.Add(new Target(_attacker.gameObject, TargetType.Attacker));
                    targets.Add(new Target(_defender.gameObject, TargetType.Defender));


                    OnTrigger(targets);
                }
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string output = string.Empty;
                List<string> attackers = TriggeredAbilityConfig.TriggerTargetTypes2DisplayText(attackerTypes);

                string damageString = onlyIfDamaged ? "damages" : "hits";
                output += "This ability will trigger when " + TriggeredAbilityConfig.FormatTriggerTargetTypesList(attackers) + " " + damageString + " another unit.";
                // Selecting no attacker types gives an empty list, and a warning is appended to
                // the description.
                if (attackers.Count <= 0)
                    output += "<warning> Warning: You have no hitter types selected!  This ability won't trigger!</warning>";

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

        void OnDestroy()
        {
            GlobalEventsManager.Instance.onEntityAttacked.RemoveListener(OnHit);
        }
    }
}
