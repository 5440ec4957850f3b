/*
 * Holds an ability's effect sequence until a named ability event is raised through
 * GlobalEventsManager or the timeout passes. OnActivate subscribes and resets its state before the
 * base activation, so an event raised during that activation still counts; SetOffTrigger ends the
 * wait only when the raised name equals abilityTrigger exactly.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace Game.Abilities.Effects
{
    public class WaitForAbilityTriggerEffect : AbilityEffect
    {
        public string abilityTrigger = string.Empty;

        /// <summary>
        /// Defaults to 5 seconds.
        /// </summary>
        public float timeOut = 5f;

        private float timeElapsed;

        private bool triggered = false;

        public override IEnumerator OnActivate(Target _target)
        {
            GlobalEventsManager.Instance.onAbilityEffect.AddListener(SetOffTrigger);
            triggered = false;
            timeElapsed = 0f;

            yield return StartCoroutine(base.OnActivate(_target));

            if (_target.targetGO == null)
            {
                yield break;
            }

            // Counts frame time, so a timeOut of 5 at 60 frames a second waits about 300 frames,
            // and a timeOut of 0 or less does not wait at all.
            while(triggered == false && timeElapsed < timeOut)
            {
                timeElapsed += Time.deltaTime;

                yield return null;
            }

            GlobalEventsManager.Instance.onAbilityEffect.RemoveListener(SetOffTrigger);
        }

        private void SetOffTrigger(string _abilityTrigger)
        {
            if (_abilityTrigger == abilityTrigger)
            {
                triggered = true;
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string finalString = string.Empty;

                finalString += DefaultDelayText + ", the ability  will wait for the ability event " + abilityTrigger + " has been triggered or the timeout of " + timeOut + " seconds has passed before moving on to the next effect";

                finalString += DefaultDurationText;

                return finalString;
            }
        }
    }
}
