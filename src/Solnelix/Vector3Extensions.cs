/*
 * Measures straight-line distance after zeroing the chosen axes on both vectors. Both are struct
 * copies, so the caller's values stay unchanged.
 */
namespace Solnelix
{
    using UnityEngine;

    public static class Vector3Extensions
    {
        public static float DistanceTo(this Vector3 _this, Vector3 _to, bool _ignoreX = false, bool _ignoreY = false, bool _ignoreZ = false)
        {
            if (_ignoreX)
            {
                _this.x
                    = _to.x = 0;
            }

            // Example: (1,5,0) to (4,9,0) gives 5, but with _ignoreY it gives 3.
            if (_ignoreY)
            {
                _this.y 
                    = _to.y = 0;
            }

            if (_ignoreZ)
            {
                _this.z 
                    = _to.z = 0;
            }

            return Vector3.Distance(_this, _to);
        }
    }
}
