/*
 * Builds Windows cursors from raw AND and XOR bit planes through the user32 CreateCursor call, and
 * sets each one's Tag to a fixed string so that IsCustomCursor can recognise them later.
 * CenteredDot makes a 32x32 cursor with one visible pixel at its centre hotspot. Empty makes a 1x1
 * cursor whose masks are all zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LanvaVan.Utils
{
    public class CustomCursor
    {
        private const string DefaultTag = "CustomCursor";

        [DllImport("user32.dll", EntryPoint = "CreateCursor")]
        private static extern nint CreateCursor(
            nint hInst, int xHotSpot, int yHotSpot, int nWidth, int nHeight, byte[] pvANDPlane, byte[] pvXORPlane
            );

        public static bool IsCustomCursor(Cursor cursor)
        {
            // A null Tag compares false, but a Tag that is not a string makes the cast throw
            // InvalidCastException.
            return (string) cursor.Tag == DefaultTag;
        }

        public static Cursor CenteredDot(Control ctr)
        {
            // A 32x32 monochrome plane uses one bit per pixel, which is 4 bytes per row, so each
            // plane is 128 bytes.
            byte[] andMask = new byte[128];
            byte[] xorMask = new byte[128];
            
            for (int i = 0; i < andMask.Length; i++)
            {
                xorMask[i] = 0;
                andMask[i] = 0xff;
            }
            // Index 66 is row 16, byte 2, and 128 is that byte's top bit, so pixel (16,16) gets
            // AND 0 and XOR 1, which draws white. All other pixels keep AND 1 and XOR 0, which
            // leaves the screen unchanged.
            xorMask[xorMask.Length / 2 + 2] = 128;
            andMask[andMask.Length / 2 + 2] = 0x7f;

            int hotSpot = 16;
            int size = 32;
            nint cursorHandle = CreateCursor(ctr.Cursor.CopyHandle(), hotSpot, hotSpot, size, size, andMask, xorMask);

            Cursor cursor = null;
            // CreateCursor returns zero on failure, and the method then returns null.
            if(cursorHandle != IntPtr.Zero)
            {
                cursor = new Cursor(cursorHandle);
                cursor.Tag = DefaultTag;
            }

            return cursor;
        }

        public static Cursor Empty(Control ctr)
        {
            byte[] mask = new byte[4];
            byte[] xor = new byte[4];
            int hotSpot = 0;
            int size = 1;

            nint cursorHandle = CreateCursor(ctr.Cursor.CopyHandle(), hotSpot, hotSpot, size, size, mask, xor);
            
            Cursor cursor = new Cursor(cursorHandle) {Tag = DefaultTag};
            return cursor;
        }
    }
}
