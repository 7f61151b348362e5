/*
 * Wraps a WinForms ImageList set to 16×16 images with a transparent color. It exposes list-style
 * add, remove, search and indexed-read operations, all acting on that list's Images collection,
 * and enumerating it walks the same images.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Collections.Images {
    public class ImageHashtable : IEnumerable {
        protected ImageList _imageList;

        public ImageHashtable() {
            _imageList = new ImageList();
            _imageList.ImageSize = new Size(16, 16);
            _imageList.TransparentColor = Color.Transparent;
        }

        #region Implementation of IList, owner of binary images

        public virtual Image this[int index] {
            get {
                // Negative indexes and indexes past the end return null instead of throwing.
                if (index < 0 || index >= _imageList.Images.Count)
                    return null;
                return _imageList.Images[index];
            }
        }

        /// <summary>
        /// After this list is replaced, all later calls use the new list, with that list's own
        /// image size and color settings rather than the ones set in the constructor.
        /// </summary>
        public ImageList Images {
            get { return _imageList; }
            set { _imageList = value; }
        }

        public int Count {
            get { return _imageList.Images.Count; }
        }

        public bool IsReadOnly {
            get { return true; }
        }

        public void RemoveAt(int index) {
            _imageList.Images.RemoveAt(index);
        }

        public void Insert(int index, Image value) {
            _imageList.Images.Add(value);
        }

        public void Remove(Image value) {
            _imageList.Images.Remove(value);
        }

        public bool Contains(Image value) {
            return _imageList.Images.Contains(value);
        }

        public void Clear() {
            _imageList.Images.Clear();
        }

        public int IndexOf(Image value) {
            return _imageList.Images.IndexOf(value);
        }

        public int Add(Image value) {
            _imageList.Images.Add(value);
            return _imageList.Images.Count;
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public IEnumerator GetEnumerator()
        {
            return _imageList.Images.GetEnumerator();
        }

        #endregion
    }
}
