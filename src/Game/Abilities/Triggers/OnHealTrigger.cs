/*
 * Describes a heal trigger configured by healedTypes. Init only runs the base setup and subscribes
 * to no event, so healedTypes is read only when PlainEnglish builds its text. That text opens with
 * a warning line and adds a second warning when no types are selected.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Triggers
{
    public class OnHealTrigger : AbilityTrigger
    {
        [EnumFlagsAttribute]
        [SerializeField]
        TriggerTargetTypes healedTypes;

        protected override void Init()
        {
            base.Init();
        }



        public override string PlainEnglish
        {
            get
            {
                string output = string.Empty;
                List<string> targets = TriggeredAbilityConfig.TriggerTargetTypes2DisplayText(healedTypes);
                output += "<warning>CURRENTLY THIS TRIGGER DOES NOT DO ANYTHING. ASK A PROGRAMMER TO MAKE IT WORK.</warning>\n\n";
                output += "This ability will trigger when " + TriggeredAbilityConfig.FormatTriggerTargetTypesList(targets) + " heals.";
                if (targets.Count <= 0)
                    output += "<warning> Warning: You have no healer types selected!  This ability won't trigger!</warning>";

                return output;
            }
        }

        public override TargetType[] ReturnedTargets
        {
            get
            {
                // Declares Attacker and Defender as the targets this trigger reports.
                return new TargetType[] { TargetType.Attacker, TargetType.Defender };
            }
        }
    }
}
