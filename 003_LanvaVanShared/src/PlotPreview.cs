using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace LanvaVan.Shared
{
    [Serializable]
    public class PlotPreview
    {
        public int PlotIndex { get; set; }

        // Held and returned as object (a BitmapImage): a field or member of a WPF type would stop
        // the class (and so every procedure description) from loading and saving where WPF does
        // not run, e.g. under Mono.
        [NonSerialized]
        private object _image;

        /// <summary>
        /// Gets or sets the PNG compressed Image. As the Image is a static preview for
        /// plot bitmaps we can compress them.
        /// </summary>
        /// <value>The PNG compressed Image.</value>
        private byte[] _pngImageBytes;

        public byte[] PngImageBytes
        {
            get { return _pngImageBytes; }
            set
            {
                _pngImageBytes = value;
                _image = null;
            }
        }

        /// <summary>
        /// Decoded lazily from PngImageBytes and cached. The cache is cleared whenever the bytes
        /// change. Null or empty bytes return null.
        /// </summary>
        public object Image
        {
            get
            {
                if (_image != null || PngImageBytes == null || PngImageBytes.Length == 0)
                    return _image;

                var bi = new BitmapImage();
                using (var ms = new MemoryStream(PngImageBytes))
                {
                    ms.Position = 0;
                    bi.BeginInit();
                    bi.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad reads the whole stream during EndInit, which allows the stream to be
                    // disposed right after. Freeze makes the image usable from other threads.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.UriSource = null;
                    bi.StreamSource = ms;
                    bi.EndInit();
                }

                bi.Freeze();
                _image = bi;
                return bi;
            }
        }

        public PlotPreview()
        {
            PngImageBytes = new byte[] { };
        }
    }
}
