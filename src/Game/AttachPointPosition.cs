/*
 * Attach points on a model, with values grouped in thousands by body area and the last digits
 * numbering alternatives.
 */
using UnityEngine;

namespace Game
{
    public enum AttachPointPosition
    {
        Base = 0,
        Middle = 1000,
        GunMuzzle_0 = 2000,
        GunMuzzle_1 = 2001,
        Head = 3000,
        HandLeftPalm_0 = 4000,
        HandLeftPalm_1 = 4001,
        HandRightPalm_0 = 4100,
        HandRightPalm_1 = 4101
    }
}
