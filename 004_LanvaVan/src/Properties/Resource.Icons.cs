using System.Drawing;
using System.IO;

namespace LanvaVan.Properties
{
    /// <summary>
    /// The icons of the program. Their art is not in the repository, so each is a blank
    /// (transparent) icon with its 16x16 and 32x32 images, made in code.
    /// </summary>
    internal partial class Resource
    {
        internal static Icon Autolab16_32 => CreateBlankIcon();
        internal static Icon AutolabBusy16_32 => CreateBlankIcon();
        internal static Icon AutolabNoConnect16_32 => CreateBlankIcon();
        internal static Icon AutolabNotInit16_32 => CreateBlankIcon();
        internal static Icon AutolabUpdate16_32 => CreateBlankIcon();
        internal static Icon notOK16_32 => CreateBlankIcon();

        /// <summary>
        /// Writes an icon file with a transparent 16x16 and 32x32 image (32 bits a pixel) and
        /// reads it as an icon.
        /// </summary>
        private static Icon CreateBlankIcon()
        {
            int[] sizes = { 16, 32 };
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((short)0);
            writer.Write((short)1);
            writer.Write((short)sizes.Length);
            int offset = 6 + 16 * sizes.Length;
            foreach (int size in sizes)
            {
                writer.Write((byte)size);
                writer.Write((byte)size);
                writer.Write((byte)0);
                writer.Write((byte)0);
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(ImageLength(size));
                writer.Write(offset);
                offset += ImageLength(size);
            }
            foreach (int size in sizes)
            {
                writer.Write(40);
                writer.Write(size);
                writer.Write(size * 2);
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(new byte[size * size * 4]);
                byte[] mask = new byte[MaskRowLength(size) * size];
                for (int i = 0; i < mask.Length; i++)
                {
                    mask[i] = 0xFF;
                }
                writer.Write(mask);
            }
            writer.Flush();
            stream.Position = 0;
            return new Icon(stream);
        }

        private static int ImageLength(int size)
        {
            return 40 + size * size * 4 + MaskRowLength(size) * size;
        }

        private static int MaskRowLength(int size)
        {
            return (size / 8 + 3) / 4 * 4;
        }
    }
}
