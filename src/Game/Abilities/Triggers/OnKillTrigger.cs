/*
 * Fires the owning ability when the user's own kill event reports a kill, reporting the victim as
 * Defender and the killer as Attacker. It listens from Init until OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Triggers
{
    public class OnKillTrigger : AbilityTrigger
    {
        [EnumFlagsAttribute]
        [SerializeField]
        TriggerTargetTypes killerTypes;

        protected override void Init()
        {
            base.Init();
            User.Events.onKill.AddListener(OnKill);
        }

        void OnDestroy()
        {
            User.Events.onKill.RemoveListener(OnKill);
        }

        void OnKill(Entity _atk, Entity _def)
        {
            // killerTypes is checked against the victim's game object, with the reporting killer
            // rather than the user passed as the reference entity.
            if (IsValidTriggerTarget(killerTypes, _atk, _def.gameObject))
            {
                List<Target> targets = new List<Target>();
                targets.Add(new Target(_def.gameObject, TargetType.Defender));
                targets.Add(new Target(_atk.gameObject, TargetType.Attacker));

                OnTrigger(targets);
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string output = string.Empty;
                List<string> attackers = TriggeredAbilityConfig.TriggerTargetTypes2DisplayText(killerTypes);


                // The selected types describe who is killed, so the description reads them as the
                // user's victims.
                output += "This ability will trigger when the User kills " + TriggeredAbilityConfig.FormatTriggerTargetTypesList(attackers) + ".";
                // With no types selected, the description gains a warning.
                if (attackers.Count <= 0)
                    output += "<warning> Warning: You have no killer types selected!  This ability won't trigger!</warning>";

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
