using UnityEngine;

namespace Game
{
    /// Hiding spots hide units in place of the battleground
    [System.Flags]
    public enum HidingSpotType
    {
        /// <summary>
        /// Flags, so a mask can allow vents, lockers or both. Zero allows neither.
        /// </summary>
        Vent = 1 << 0,
        Locker = 1 << 1
    }
}
