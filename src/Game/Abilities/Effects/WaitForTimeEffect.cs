using UnityEngine;
using System.Collections;

namespace Game.Abilities.Effects
{
    /// <summary>
    /// Ability effect that can be used to 
    /// wait a certain amount of time before continuing to generate ability effects
    /// When activating abilities that have complex/ambitious ability effects it may be necessary to delay the effect trigger or 
    /// the subsequent ability effets by a specific amount of time. Using this effect you can specify how many second you 
    /// would like the ability to halt before moving onto the next effect
    /// </summary>
    [AddComponentMenu("Ability Effect/Wait For Time Effect")]
    public class WaitForTimeEffect : AbilityEffect
    
    {
        [SerializeField]
        private float seconds = 0;

        /// <summary>
        /// This is forced on after every load so the ability always waits for this effect before
        /// the next one, whatever the inspector says.
        /// </summary>
        public override void OnPostLoad()
        {
            base.OnPostLoad();

            waitForFinish = true;
        }

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            float t = 0f;

            // Counts scaled frame time, so a timescale of 0 stalls the wait. When seconds is 0 or
            // less the wait ends at once.
            while (t<seconds)
            {
                t += Time.deltaTime;

                yield return null;
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string finalString = string.Empty;
                finalString += "This ability will wait for " + seconds + " seconds before moving on to the next effect.";
                
                return finalString;
            }
        }
    }
}
