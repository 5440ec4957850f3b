/*
 * Static helpers that turn a trigger target-type flag enum into readable text. The set flags
 * become their names, and the raw names User, Ally and Enemy are paired with display phrases. The
 * list is then joined with "or" and lower-cased, and the result falls back to "someone" when the
 * joined text is empty.
 */
using System;
using System.Collections.Generic;
using Game;
using Solnelix;
using UnityEngine;

namespace Game.Abilities
{
    [Serializable]
    public class TriggeredAbilityConfig
    {
        public static List<string> TriggerTargetTypes2DisplayText(System.Enum _enum)
        {
            List<string> convertedEnum = _enum.GetFlags().ConvertAll(x => x.ToString());
            convertedEnum.Replace("User", "the user");
            convertedEnum.Replace("Ally", "an ally");
            convertedEnum.Replace("Enemy", "an enemy");
            return convertedEnum;
        }

        public static string FormatTriggerTargetTypesList(List<string> _triggerTypes)
        {
            string triggerTypeText = string.Empty;

            triggerTypeText = _triggerTypes.FormatList(_conjuction:"or").ToLower();

            if (triggerTypeText == string.Empty)
            {
                triggerTypeText = "someone";
            }

            return triggerTypeText;
        }
    }
}
