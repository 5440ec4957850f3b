/*
 * Ability trigger that holds inspector settings for target types, a stat and a comparison
 * operator, and turns them into designer-facing description text. Init adds nothing to the base
 * setup.
 */
using UnityEngine;
using UnityEngine.Events;
using Solnelix;
using Game.Abilities;

namespace Game.Abilities.Triggers
{
    public class OnThresholdTrigger : AbilityTrigger
    {
        public enum VariableType {
            Health,
            AttackActions,
            Armour,
            AP
        };

        public enum Operator {
            LessThan,
            GreaterThan,
            EqualTo,
            NotEqualTo
        };

        /// <summary>
        /// Flag set of trigger target types; it may hold several at once, or none.
        /// </summary>
        [SerializeField, EnumFlags]
        TriggerTargetTypes thresholdTypes;

        [SerializeField]
        VariableType variable;

        [SerializeField]
        Operator testOperator;

        // Use this for initialization
        protected override void Init () {
            base.Init();
	    }

        public override string PlainEnglish
        {
            get
            {
                string output = string.Empty;
                // The selected flags become a list of display names, used both in the sentence and
                // for the empty check below.
                var _relevantTargetTypes = TriggeredAbilityConfig.TriggerTargetTypes2DisplayText(thresholdTypes);
                output += "<warning>THIS TRIGGER DOES NOT YET DO ANYTHING. ASK A PROGRAMMER TO IMPLEMENT IT.</warning>";
                string variableStr = "- some variable -";
                string operatorStr = "- some condition -";
                output += "This ability will trigger when the " + variableStr + " stat on " + TriggeredAbilityConfig.FormatTriggerTargetTypesList(_relevantTargetTypes) + " is " + operatorStr + ".";
                // An empty list means no threshold types were chosen in the inspector, so a second
                // warning is appended after the sentence.
                if(_relevantTargetTypes.Count == 0) {
                    output += "<warning> Warning: You have no threshold types selected!  This ability won't trigger!</warning>";
                }

                return output;
            }
        }

        public override TargetType[] ReturnedTargets
        {
            get
            {
                return new TargetType[] { TargetType.TriggerTarget };
            }
        }
    }
}
