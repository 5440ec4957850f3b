/*
 * Each LateUpdate places this object on the line from point1 to point2, at fraction ratio (0 at
 * point1, 1 at point2).
 */
using UnityEngine;

namespace Solnelix
{
    public class TransformLerp : MonoBehaviour
    {
        public Transform point1;

        public Transform point2;

        [Range(0f, 1f)]
        public float ratio;

        private void LateUpdate()
        {
            transform.position = Vector3.Lerp(point1.position, point2.position, ratio);
        }
    }
}
