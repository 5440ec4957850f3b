namespace Solnelix
{
    using UnityEngine;

    /// <summary>A bitmask enum attribute for adding multiple options to a checkbox list.</summary>
    public class EnumFlagsAttribute : PropertyAttribute
    {
        /// <summary>
        /// Marker attribute with no settings; its behaviour lies in whatever drawer reads it.
        /// </summary>
        public EnumFlagsAttribute()
        {
        }
    }
}
