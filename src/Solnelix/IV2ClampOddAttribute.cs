namespace Solnelix
{
    using UnityEngine;

    /// <summary>Clamps an integer field to an odd number.</summary>
    public class IV2ClampOddAttribute : PropertyAttribute
    {
        /// <summary>
        /// Marker attribute with no settings; its behaviour lies in whatever drawer reads it.
        /// </summary>
        public IV2ClampOddAttribute()
        {
        }
    }
}
