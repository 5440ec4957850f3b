using System;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Values are single bits (1, 2, 4) so they can be combined, though there is no Flags
    /// attribute.
    /// </summary>
    public enum eLanguageDataFlags
    {
        DISABLED = 1,		// Skips this Source when collecting assets or serching for the current language
        KEEP_LOADED = 2,		// Try to keep the asseted loaded all the time (currently not implemented)
        NOT_LOADED = 4,		// Flags the assets as unloaded so they are reloaded again
    }

    public enum eTermType
    {
        Text,
        Font,
        Texture,
        AudioClip,
        GameObject,
        Sprite,
        Material,

        TextMeshPFont,
        Object
    }

}
