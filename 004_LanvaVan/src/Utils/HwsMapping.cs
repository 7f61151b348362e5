/*
 * A string-to-string dictionary, keyed by serial and valued by file name, that XmlSerializer can
 * read and write through IXmlSerializable. WriteXml emits one HwsMappingEntry per pair with Serial
 * and HwsFileName children, and ReadXml consumes the same shape inside the enclosing element.
 */
namespace LanvaVan.Utils
{
  using System;
  using System.Collections.Generic;

  using System.Xml.Schema;
  using System.Xml.Serialization;

  /// <summary>
  /// Holds the mapping from HWS serial numbers to HWS firmware files.
  /// </summary>
  public class HwsMapping : Dictionary<string, string>, IXmlSerializable
  {
    #region IXmlSerializable
    #region IXmlSerializable Members

    /// <summary>
    /// Schema for the XML serialization
    /// </summary>
    /// <returns>no schema as this object is always serilized</returns>
    public XmlSchema GetSchema()
    {
      return null;
    }

    /// <summary>
    /// Reads the object data from the xml.
    /// </summary>
    /// <param name="reader">The XmlReader stream from which the object is deserialized.</param>
    public void ReadXml(System.Xml.XmlReader reader)
    {
      // An empty element has no end tag, so the flag must be read before ReadStartElement, and the
      // method then returns without calling ReadEndElement.
      bool wasEmpty = reader.IsEmptyElement;
      reader.ReadStartElement();
      if (wasEmpty)
      {
        return;
      }

      // read all HWS mapping entries
      while (reader.IsStartElement("HwsMappingEntry"))
      {
        reader.ReadStartElement();
        string serial = reader.ReadElementString("Serial");
        string hwsFileName = reader.ReadElementString("HwsFileName");
        // Add throws on a repeated serial, so the XML must not contain duplicate keys.
        this.Add(serial, hwsFileName);
        reader.ReadEndElement();
      }

      reader.ReadEndElement();
    }

    /// <summary>
    /// Convert object to xml
    /// </summary>
    /// <param name="writer">The writer to write to</param>
    public void WriteXml(System.Xml.XmlWriter writer)
    {
      // No wrapper element is written; the serializer supplies the enclosing element that ReadXml
      // expects.
      foreach (KeyValuePair<string, string> mappingEntry in this)
      {
        writer.WriteStartElement("HwsMappingEntry");
        {
          writer.WriteElementString("Serial", mappingEntry.Key);
          writer.WriteElementString("HwsFileName", mappingEntry.Value);
        }
        writer.WriteEndElement();
      }
    }

    #endregion
    #endregion IXmlSerializable
  }
}
