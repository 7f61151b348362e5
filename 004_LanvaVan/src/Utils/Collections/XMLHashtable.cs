/*
 * A Hashtable that is saved to and loaded from an XML file through XmlSerialize, writing each
 * entry as an item element that holds the key and value text. Both are written with ToString and
 * read back as strings, so a loaded table always has string keys and values.
 */
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanvaVan.Utils.Collections {
    public class XMLHashtable : Hashtable, IXmlSerializable {
        #region IXmlSerializable Members

        public void WriteXml(XmlWriter writer) {
            writer.WriteStartElement("XMLHashtable");
            foreach (var key in Keys) {
                var item = this[key];
                writer.WriteStartElement("item");
                writer.WriteElementString("key", key.ToString());
                writer.WriteElementString("value", item.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public XmlSchema GetSchema() {
            return null;
        }

        public void ReadXml(XmlReader reader) {
            // Steps past the serializer's enclosing element before reading the inner XMLHashtable
            // element.
            reader.Read();
            reader.ReadStartElement("XMLHashtable");
            while (reader.NodeType != XmlNodeType.EndElement) {
                reader.ReadStartElement("item");
                var key = reader.ReadElementString("key");
                var value = reader.ReadElementString("value");
                reader.ReadEndElement();
                reader.MoveToContent();
                // Add throws if the file holds the same key twice.
                Add(key, value);
            }
            reader.ReadEndElement();
        }

        public void AddOrReplace(object key, object item) {
            // Removing first and then adding replaces an existing key instead of making Add throw.
            if (ContainsKey(key))
                Remove(key);
            Add(key, item);
        }

        #endregion

        public void Save(string fileName) {
            XmlSerialize.Save(fileName, this);
        }

        public static XMLHashtable Load(string fileName) {
            return (XMLHashtable)XmlSerialize.Load(fileName, typeof(XMLHashtable));
        }
    }
}
