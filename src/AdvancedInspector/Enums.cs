/*
 * Declares three sample enums: MyEnum uses single bits 1, 2, 4 and 8, ByteEnum is stored as a
 * byte, and MyCollectionEnum counts from 0 to 4.
 */
using UnityEngine;

namespace AdvancedInspector
{
    public enum MyEnum
    {
        FirstValue = 1 << 0,
        SecondValue = 1 << 1,
        ThirdValue = 1 << 2,
        ForthValue = 1 << 3
    }

    public enum ByteEnum : byte
    {
        One = 0x1,
        Two = 0x2,
        Three = 0x3
    }

    public enum MyCollectionEnum
    {
        ZeroValue = 0,
        FirstValue = 1,
        SecondValue = 2,
        ThirdValue = 3,
        ForthValue = 4
    }
}
