/*
 * Abstract base for key-value pairs that XmlSerializer can store; the XmlInclude attributes list
 * the concrete generic types (bool, int, string and double) that may appear where this base type
 * is declared.
 */
using System.Xml.Serialization;

namespace LanvaVan.Utils
{
    /// <summary>
    /// base class for xml serializable key value pair objects
    /// </summary>
    [XmlInclude(typeof(KeyValuePairXml<bool>))]
    [XmlInclude(typeof(KeyValuePairXml<int>))]
    [XmlInclude(typeof(KeyValuePairXml<string>))]
    [XmlInclude(typeof(KeyValuePairXml<double>))]
    public abstract class KeyValuePairXml
    {
        private string _key;

        /// <summary>
        /// XmlSerializer creates objects through a parameterless constructor, so derived types need
        /// this one.
        /// </summary>
        public KeyValuePairXml() { }
        public KeyValuePairXml(string key) { Key = key; }

        /// <summary>
        /// The public setter lets XmlSerializer restore Key.
        /// </summary>
        public string Key { get { return _key; } set { _key = value; } }
    }
}
