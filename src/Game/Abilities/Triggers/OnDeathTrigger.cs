/*
 * Fires the owning ability whenever any entity dies, if that entity matches diedTypes as judged
 * from the user. It listens to the global entity-death event from Init until OnDestroy. It reports
 * the killer as Attacker and the dead entity as Defender.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Triggers
{
    public class OnDeathTrigger : AbilityTrigger
    {
        [EnumFlagsAttribute]
        [SerializeField]
        TriggerTargetTypes diedTypes;

        protected override void Init()
        {
            base.Init();
            GlobalEventsManager.Instance.onEntityDeath += OnDeath;
        }

        void OnDestroy()
        {
            GlobalEventsManager.Instance.onEntityDeath -= OnDeath;
        }

        void OnDeath(Entity _entity)
        {
            if (_entity == null)
                return;

            if (IsValidTriggerTarget(diedTypes, User, _entity.gameObject))
            {
                List<Target> targets = new List<Target>();
                // When the dead entity has no recorded damage, or that damage names no attacker,
                // the dead entity itself is used as Attacker, so both targets are always present.
                GameObject attacker = null;
                if (_entity.LastDamage != null)
                {
                    attacker = _entity.LastDamage.Attacker;
                }
                if (attacker == null)
                    attacker = _entity.gameObject;

                targets.Add(new Target(attacker, TargetType.Attacker));
                targets.Add(new Target(_entity.gameObject, TargetType.Defender));

                OnTrigger(targets);
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string output = string.Empty;
                List<string> targets = TriggeredAbilityConfig.TriggerTargetTypes2DisplayText(diedTypes);

                output += "This ability will trigger when " + TriggeredAbilityConfig.FormatTriggerTargetTypesList(targets) + " dies.";
                // An empty diedTypes selection yields an empty display list, and the description
                // then carries a warning.
                if (targets.Count <= 0)
                    output += "<warning> Warning: You have no died types selected!  This ability won't trigger!</warning>";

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
