/*
 * Names each bit of a 32-bit int as a flag, BITnn being 1 shifted left by nn places, so BIT00 |
 * BIT03 gives 0x9.
 */
using System;

namespace LanvaVan.Utils
{
    [Flags]
    public enum BitPositions
    {
        BIT00 = 0x1,
        BIT01 = 0x2,
        BIT02 = 0x4,
        BIT03 = 0x8,
        BIT04 = 0x10,
        BIT05 = 0x20,
        BIT06 = 0x40,
        BIT07 = 0x80,
        BIT08 = 0x100,
        BIT09 = 0x200,
        BIT10 = 0x400,
        BIT11 = 0x800,
        BIT12 = 0x1000,
        BIT13 = 0x2000,
        BIT14 = 0x4000,
        BIT15 = 0x8000,
        BIT16 = 0x10000,
        BIT17 = 0x20000,
        BIT18 = 0x40000,
        BIT19 = 0x80000,
        BIT20 = 0x100000,
        BIT21 = 0x200000,
        BIT22 = 0x400000,
        BIT23 = 0x800000,
        BIT24 = 0x1000000,
        BIT25 = 0x2000000,
        BIT26 = 0x4000000,
        BIT27 = 0x8000000,
        BIT28 = 0x10000000,
        BIT29 = 0x20000000,
        BIT30 = 0x40000000,
        /// <summary>
        /// 0x80000000 exceeds int.MaxValue, so the unchecked cast wraps it to int.MinValue,
        /// -2147483648, which is the sign bit.
        /// </summary>
        BIT31 = unchecked((int)0x80000000),//As UInt32 = 0x80000000;
    }
}
