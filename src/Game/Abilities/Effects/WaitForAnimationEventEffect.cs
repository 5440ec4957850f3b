/*
 * Holds an ability's effect sequence until the user's animation controller reports a named
 * animation event or the timeout passes, by running that controller's wait coroutine after the
 * base activation.
 */
using UnityEngine;
using System.Collections;

namespace Game.Abilities.Effects
{
    public class WaitForAnimationEventEffect : AbilityEffect
    {
        public string animationEvent = string.Empty;

        /// <summary>
        /// Defaults to 5 seconds.
        /// </summary>
        public float timeOut = 5f;





        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            // With no target object this returns at once, without waiting.
            if (_target.targetGO == null)
            {
                yield break;
            }

            // Waits on the user's animation, not the target's.
            yield return StartCoroutine(User.AniController.WaitForAniEvent(animationEvent, timeOut));
            
        }

        public override string PlainEnglish
        {
            get
            {
                string finalString = string.Empty;

                finalString += DefaultDelayText + ", the ability  will wait for the animation event " + animationEvent + " has been triggered or the timeout of " + timeOut + " seconds has passed before moving on to the next effect";

                finalString += DefaultDurationText;

                return finalString;
            }
        }
    }
}
