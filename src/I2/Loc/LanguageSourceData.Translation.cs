/*
 * Tags for plural and input variants of a translation, plus byte flags that mark auto-translated
 * text, where AutoTranslated_All sets every bit.
 */
using UnityEngine;

namespace I2.Loc
{
    public enum eTransTag_Plural
    {
        Any,
        Zero,
        One,
        Many
    }

    public enum eTransTag_Input
    {
        Any,
        PC,
        Touch
    }

    [System.Flags]
    public enum TranslationFlag : byte
    {
        AutoTranslated_Normal = 0x01,
        AutoTranslated_Touch = 0x02,
        AutoTranslated_All = 0xFF,
    }

}
