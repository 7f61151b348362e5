/*
 * A Queue given an Add method and an integer indexer, which XmlSerializer needs in order to treat
 * a collection type as a list.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace LanvaVan.Utils.Collections {
    [Serializable]
    public class XmlSerializableQueue : Queue {
        #region Implementation of IList        

        public void Add(object obj) {
            Enqueue(obj);
        }

        public object this[int index] {
            get {
                // Copies the queue to an array on each call; index 0 is the front.
                return ToArray()[index];
            }
        }

        #endregion Implementation of IList
    }
}
