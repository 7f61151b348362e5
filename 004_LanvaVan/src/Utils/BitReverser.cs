/*
 * Reverses the bit order of a byte in two ways, a bit-by-bit loop and a mask-and-swap sequence,
 * which give the same result.
 */
using System;

namespace LanvaVan.Utils
{
    public class BitReverser
    {
        public static byte Reverse(byte inByte)
        {
            byte result = 0;
            byte bitmask;
            bitmask = 0x80;

            // The mask walks from 0x80 down to 0x01. Each pass shifts result right and sets its
            // top bit for a set input bit, so the input's top bit ends in bit 0.
            while (Convert.ToInt32(bitmask) > 0)
            {
                result >>= 1;
                
                if ((byte)(inByte & bitmask) != 0)
                {
                    result |= 0x80;
                }
               
                bitmask >>= 1;

                
            }

            return result;
        }

        public static byte bitReverse(byte inByte)
        {
            int x = inByte;
            // Swaps adjacent bits, then bit pairs, then nibbles, so 0x01 becomes 0x02, then 0x08,
            // then 0x80.
            x = (((x >> 1) & 0x55) | ((x << 1) & 0xaa));
            x = (((x >> 2) & 0x33) | ((x << 2) & 0xcc));
            x = (((x >> 4) & 0x0f) | ((x << 4) & 0xf0));
            return (byte)x;
        }

    }
}
