/*
 * Supplies the shared texts and images without generated designer code. Texts are looked up
 * through a ResourceManager located at run time. Every bitmap and icon is a blank 16x16 image,
 * created on first read and cached in a static field. The blank workbook is rebuilt as a fresh zip
 * package on each read of blankExcel. Images and workbook do not depend on the manager or the
 * culture, so the members can be used in any order.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace LanvaVan.Shared.Properties
{
    /// <summary>
    /// The texts and images of the shared part: texts come from the embedded Resources.resx,
    /// images (blank, of the size the callers draw them at) and the blank Excel workbook are made
    /// in code.
    /// </summary>
    internal partial class Resources
    {
        /// <summary>
        /// Null until the first read of ResourceManager, which creates it once and keeps it for all
        /// later lookups.
        /// </summary>
        private static ResourceManager _resourceManager;

        /// <summary>
        /// Gets the resource manager over the embedded Resources.resx, found by the end of its
        /// manifest name.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    Assembly assembly = typeof(Resources).Assembly;
                    // The manifest name carries the namespace the resx was built under, so it is
                    // found by suffix rather than by a fixed name. For example,
                    // X.Properties.Resources.resources gives the base name X.Properties.Resources
                    // once the 10 characters of .resources are cut off.
                    string name = assembly.GetManifestResourceNames()
                        .FirstOrDefault(n => n.EndsWith("Properties.Resources.resources"));
                    // When no such resource is embedded, the fixed name is used, and text lookups
                    // then depend on a resource of that name existing.
                    string baseName = name == null ? "LanvaVan.Shared.Properties.Resources" : name.Substring(0, name.Length - ".resources".Length);
                    _resourceManager = new ResourceManager(baseName, assembly);
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// Gets or sets the culture the texts are looked up for (null: the current UI culture).
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Backing fields for the lazy images; each stays null until its property is first read.
        /// </summary>
        private static Bitmap _imageFilter, _deleteHS, _openHS, _saveHS, _fra, _cutHS, _copyHS, _start2, _stop2;
        private static Icon _notOK16_32, _warning16_32, _iconEditor, _iconConvert2Excel;

        /// <summary>
        /// Each getter creates its image once and returns that same instance on every later read,
        /// so a caller that draws on it or disposes it changes it for all other readers.
        /// </summary>
        internal static Bitmap image_Filter => _imageFilter ?? (_imageFilter = BlankBitmap());
        internal static Bitmap DeleteHS => _deleteHS ?? (_deleteHS = BlankBitmap());
        internal static Bitmap openHS => _openHS ?? (_openHS = BlankBitmap());
        internal static Bitmap saveHS => _saveHS ?? (_saveHS = BlankBitmap());
        internal static Bitmap FRA => _fra ?? (_fra = BlankBitmap());
        internal static Bitmap CutHS => _cutHS ?? (_cutHS = BlankBitmap());
        internal static Bitmap CopyHS => _copyHS ?? (_copyHS = BlankBitmap());
        internal static Bitmap start2 => _start2 ?? (_start2 = BlankBitmap());
        internal static Bitmap stop2 => _stop2 ?? (_stop2 = BlankBitmap());

        /// <summary>
        /// Icons follow the same create-once rule as the bitmaps above.
        /// </summary>
        internal static Icon notOK16_32 => _notOK16_32 ?? (_notOK16_32 = BlankIcon());
        internal static Icon warning16_32 => _warning16_32 ?? (_warning16_32 = BlankIcon());
        internal static Icon icon_Editor => _iconEditor ?? (_iconEditor = BlankIcon());
        internal static Icon icon_Convert2Excel => _iconConvert2Excel ?? (_iconConvert2Excel = BlankIcon());

        /// <summary>
        /// An empty Excel workbook (.xlsx) with one empty sheet, /xl/worksheets/sheet1.xml, which
        /// the export fills.
        /// </summary>
        internal static byte[] blankExcel
        {
            get
            {
                // Namespaces of the SpreadsheetML main part, of the office relationship types and
                // of the package relationship parts, shared by the XML entries below.
                const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
                const string relationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                const string packageRelationships = "http://schemas.openxmlformats.org/package/2006/relationships";
                using (var stream = new MemoryStream())
                {
                    // leaveOpen is true so that disposing the archive, which writes the zip
                    // central directory, does not close the memory stream. ToArray is therefore
                    // called only after this using ends, because before that the package would be
                    // incomplete.
                    using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    {
                        // The content types map .rels and .xml entries to their defaults and give
                        // the workbook and the sheet their SpreadsheetML types. A part without a
                        // matching entry here would not be recognised by readers of the package.
                        WriteEntry(zip, "[Content_Types].xml",
                            "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                            "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                            "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                            "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                            "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>" +
                            "</Types>");
                        // Package root relationship: rId1 points at the workbook as the office
                        // document.
                        WriteEntry(zip, "_rels/.rels",
                            "<Relationships xmlns=\"" + packageRelationships + "\"><Relationship Id=\"rId1\" Type=\"" + relationships + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                        WriteEntry(zip, "xl/workbook.xml",
                            "<workbook xmlns=\"" + main + "\" xmlns:r=\"" + relationships + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                        // The Id rId1 here must match r:id on the sheet element in workbook.xml,
                        // which is how the workbook finds sheet1.xml. The same Id in _rels/.rels
                        // belongs to a separate scope.
                        WriteEntry(zip, "xl/_rels/workbook.xml.rels",
                            "<Relationships xmlns=\"" + packageRelationships + "\"><Relationship Id=\"rId1\" Type=\"" + relationships + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                        // An empty sheetData leaves the sheet without rows for the export to add.
                        WriteEntry(zip, "xl/worksheets/sheet1.xml",
                            "<worksheet xmlns=\"" + main + "\"><sheetData/></worksheet>");
                    }
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Adds one zip entry holding the XML text with the standard XML declaration put in front.
        /// The text is encoded as UTF-8 without a byte order mark, since GetBytes does not emit
        /// one.
        /// </summary>
        private static void WriteEntry(ZipArchive zip, string name, string xml)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>A transparent 16x16 image.</summary>
        private static Bitmap BlankBitmap()
        {
            return new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// A transparent 16x16 icon, written as an .ico file (one 32-bit image) and read back.
        /// </summary>
        private static Icon BlankIcon()
        {
            // Worked sizes for 16x16: 16*16*4 = 1024 colour bytes. The mask needs 2 bytes a row,
            // padded to 4, so 16*4 = 64 bytes. With the 40-byte header the image is 1128 bytes.
            const int size = 16;
            int pixelBytes = size * size * 4;
            int maskBytes = size * 4; // 1 bit a pixel, rows padded to 4 bytes
            int imageBytes = 40 + pixelBytes + maskBytes;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // ICONDIR
                writer.Write((short)0);
                // After the reserved word 0, type 1 marks the file as an icon and the count says
                // one image follows.
                writer.Write((short)1);
                writer.Write((short)1);
                // ICONDIRENTRY
                writer.Write((byte)size);
                writer.Write((byte)size);
                // Colour count 0 means no palette, as for 32-bit images; the next byte is
                // reserved.
                writer.Write((byte)0);
                writer.Write((byte)0);
                writer.Write((short)1);
                writer.Write((short)32);
                // Size of the image data in bytes (1128), then its offset: the 6-byte ICONDIR plus
                // one 16-byte entry, so the header starts at byte 22.
                writer.Write(imageBytes);
                writer.Write(6 + 16);
                // BITMAPINFOHEADER (height counts the colour and mask rows)
                writer.Write(40);
                writer.Write(size);
                writer.Write(size * 2);
                // One plane, 32 bits a pixel and compression 0 (uncompressed), then the image
                // size; the resolution and palette counts are left at 0.
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(0);
                writer.Write(pixelBytes + maskBytes);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                // transparent pixels, then the mask with every pixel transparent
                writer.Write(new byte[pixelBytes]);
                writer.Write(Enumerable.Repeat((byte)0xFF, maskBytes).ToArray());
                writer.Flush();
                // Rewound so the Icon reads the file from its first byte.
                stream.Position = 0;
                return new Icon(stream);
            }
        }
    }
}
