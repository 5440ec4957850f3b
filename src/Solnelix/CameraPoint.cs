/*
 * Moves a camera transform onto this object's pose as a coroutine step. With a Lerp transition it
 * blends position and rotation over lerpDuration seconds, starting from lerpPosition when one is
 * set or else from the camera's current pose. In every case it finishes by snapping the camera
 * exactly onto this point.
 */
namespace Solnelix
{
    using AdvancedInspector;
    using System.Collections;
    using UnityEngine;

    [AdvancedInspector(false)]
    public class CameraPoint : MonoBehaviour
    {
        [Inspect]
        public TransitionType transitionType;

        [Inspect]
        public float time;

        /// <summary>
        /// Shown in the inspector only while IsLerp returns true.
        /// </summary>
        [Inspect("IsLerp")]
        public Transform lerpPosition;

        [Inspect("IsLerp")]
        public float lerpDuration;

        public IEnumerator DoCameraPoint(Transform _cameraTransform)
        {
            if (transitionType == TransitionType.Lerp)
            {
                Timer timer = new Timer();
                timer.Start(false);

                Vector3 startPosition = _cameraTransform.position;
                Quaternion startRotation = _cameraTransform.rotation;

                if (lerpPosition != null)
                {
                    startPosition = lerpPosition.position;
                    startRotation = lerpPosition.rotation;
                }

                // Example: with lerpDuration 2 and 0.5 seconds elapsed, the blend fraction is
                // 0.25. The loop exits before the fraction reaches 1, so the final snap below
                // supplies the exact end pose.
                while (timer.TimeElapsed < lerpDuration)
                {
                    // Lerp camera to this position.
                    _cameraTransform.transform.position = Vector3.Lerp(startPosition, transform.position, timer.TimeElapsed / lerpDuration);
                    _cameraTransform.transform.rotation = Quaternion.Slerp(startRotation, transform.rotation, timer.TimeElapsed / lerpDuration);

                    yield return null;
                }
            }

            SetToPosition(_cameraTransform);
        }

        private void SetToPosition(Transform _cameraTransform)
        {
            _cameraTransform.position = transform.position;
            _cameraTransform.rotation = transform.rotation;
        }

        private bool IsLerp()
        {
            return transitionType == TransitionType.Lerp;
        }
    }
}
