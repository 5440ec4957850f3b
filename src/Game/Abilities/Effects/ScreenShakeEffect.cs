/*
 * Shakes the camera when the effect fires. It looks up a ShakeCamera under the CameraManager
 * object and, only when one exists, waits for the base activation and for a live target before
 * shaking. Perlin sets duration, magnitude and speed, waits for the shake to finish and then
 * restores the camera's original settings; Crazy starts a shake and returns at once.
 */
using UnityEngine;
using System.Collections;

namespace Game.Abilities.Effects
{
    /// <summary>
    /// Shake the screen
    /// </summary>
    [AddComponentMenu("Ability Effect/Screen Shake Effect")]
    public class ScreenShakeEffect : AbilityEffect
    {
        public enum ShakeType
        {
            Perlin,
            Crazy
        }

        public ShakeType shakeType;

        [SerializeField]
        public float shakeDuration = 1.0f;

        [SerializeField]
        public float shakeSpeed = 25;

        [SerializeField]
        public float shakeMagnitude = 0.2f;

        public override IEnumerator OnActivate(Target _target)
        {
            GameObject camManagerGO = CameraManager.Instance.gameObject;

            if(camManagerGO != null)
            {
                ShakeCamera shakeCam = camManagerGO.GetComponentInChildren<ShakeCamera>();

                if (shakeCam != null)
                {
                    // The base wait runs only after a ShakeCamera is found; without one the
                    // activation ends at once.
                    yield return StartCoroutine(base.OnActivate(_target));

                    if (_target.targetGO == null)
                        yield break;


                    switch (shakeType)
                    {
                        case ShakeType.Perlin:

                            shakeCam.SetDuration(shakeDuration);
                            shakeCam.SetMagnitude(shakeMagnitude);
                            shakeCam.SetSpeed(shakeSpeed);

                            yield return StartCoroutine(shakeCam.PerlinShake(shakeDuration));
                            // Runs only after PerlinShake completes, so later shakes start from
                            // the original settings.
                            shakeCam.ResetToOriginals();
                            break;

                        case ShakeType.Crazy:
                            shakeCam.StartCrazyShake();
                            break;
                    }

                }
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string final = string.Empty;

                final += DefaultDelayText + ", this effect will shake the camera for " + shakeDuration + " second, with a magnitude of " + shakeMagnitude + " and speed " + shakeSpeed;
                final += DefaultDurationText;

                return final;
            }
        }
    }
}
