/*
 * Small math helpers: quadratic Bézier evaluation, snapping to multiples, picking the nearest of
 * several values, and a coroutine that turns an object about the world up axis until it faces a
 * target.
 */
using System;
using UnityEngine;

namespace Solnelix
{
    public static class MathUtil
    {
        /// <summary>
        /// Evaluates the curve by lerping twice. With first (0,0,0), middle (2,2,0), last (4,0,0)
        /// and t 0.5, the inner lerps give (1,1,0) and (3,1,0), and the result is (2,1,0).
        /// Vector3.Lerp clamps t to 0..1.
        /// </summary>
        public static Vector3 Bez2(Vector3 _first, Vector3 _middle, Vector3 _last, float _t)
        {
            return Vector3.Lerp(Vector3.Lerp(_first, _middle, _t), Vector3.Lerp(_middle, _last, _t), _t);
        }

        public static float Round(float _closest, float _round)
        {
            // With 7.3 and a step of 2: 7.3/2 = 3.65, which rounds to 4, and 4 times 2 gives 8.
            return (int)Mathf.Round(_closest / _round) * _round;
        }


        public static float GetClosest(float _closestTo, params float[] _values)
        {
            float closest = 0f;
            if (_values.Length > 0)
            {
                closest = _values[0];

                float leastDifference = float.MaxValue;
                for (int i = 0; i < _values.Length; i++)
                {
                    float difference = Mathf.Abs(_closestTo - _values[i]);
                    // Strict less-than keeps the earliest of tied values, so 5 among 3 and 7
                    // returns 3. With no values the result is 0.
                    if (difference < leastDifference)
                    {
                        closest = _values[i];
                        leastDifference = difference;
                    }
                }
            }
            return closest;
        }


        public static System.Collections.IEnumerator FaceTargetAroundYAxis(GameObject _object, GameObject _target, float _rotSpeed)
        {
            Quaternion startRot = _object.transform.rotation;
            Vector3 targetDir = _target.transform.position - _object.transform.position;
            Vector3 objFront = _object.transform.forward;

            targetDir = new Vector3(targetDir.x, 0, (_target.transform.position - _object.transform.position).z);
            float angle = Vector3.Angle(_object.transform.forward, targetDir);

            Vector2 objVec = new Vector2(objFront.x, _object.transform.forward.z);
            Vector2 tarVec = new Vector2(targetDir.x, targetDir.z);
            // The Vector2s convert to Vector3 with z 0, so cross.z tells which side to turn.
            // Forward (0,0,1) and target direction (1,0,0) give cross.z −1, so finalAngle is +90.
            Vector3 cross = Vector3.Cross(objVec, tarVec);
            var finalAngle = (cross.z > 0) ? angle * -1 : angle;

            Quaternion targetRot = Quaternion.AngleAxis(startRot.eulerAngles.y + finalAngle, Vector3.up);

            while (true)
            {
                _object.transform.rotation = Quaternion.RotateTowards(_object.transform.rotation, targetRot, Time.deltaTime * _rotSpeed);
                if (Quaternion.Angle(_object.transform.rotation, targetRot) < 0.1f)
                    break;

                yield return null;
            }

            _object.transform.rotation = targetRot;
        }

        [AdvancedInspector.AdvancedInspector(false, false)]
        [Serializable]
        public class RangeInt
        {
            [AdvancedInspector.Inspect]
            public int min = 0;
            [AdvancedInspector.Inspect]
            public int max = 99999;
        }

    }
}
