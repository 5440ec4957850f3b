/*
 * Shows a speech bubble on the user's UI when the effect fires, passing the title, restriction,
 * trigger chance and interruptibility straight to SayMessage.
 */
using UnityEngine;
using System;
using Solnelix;
using System.Collections;
using System.Collections.Generic;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Speech Effect")]
    public class SpeechEffect : AbilityEffect
    {
        [SerializeField,Tooltip("What should be said by the unit. Links to the XML Docs")]
        public string speechTitle = String.Empty;

        [SerializeField,Tooltip("What type of unit can say this. XML docs have restrictions put on certain dialogues.")]
        public string speechRestriction = String.Empty;

        [SerializeField,Tooltip("The percentage chance that this will trigger")]
        public int chanceToTrigger = 100;

        [SerializeField,Tooltip("Can this speech bubble be interrupted by another event")]
        public bool canBeInterrupted = true;

        public override IEnumerator OnActivate(Target _target)
        {
            // Runs at once without waiting on the base activation, and does not use the target.
            User.UI.SayMessage(speechTitle,speechRestriction,chanceToTrigger,canBeInterrupted);
            // Yields one frame, so the coroutine ends right after the message is requested.
            yield return null;
        }

        public override string PlainEnglish
        {
            get
            {
                string final = string.Empty;
                final += DefaultDelayText + ", this ability will show a speech bubble";

                return final;
            }
        }
    }
}
