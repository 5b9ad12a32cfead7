/*
 * Makes a Dictionary that XmlSerializer can write and read through IXmlSerializable. WriteXml puts
 * all entries inside one dictionary element. Each entry is an item element holding a key element
 * and a value element, and each of these is filled by an XmlSerializer for its own type. ReadXml
 * walks the same shape back. It assigns through the indexer, so a key that appears twice keeps its
 * last value and never throws as a duplicate.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CoLISTools
{
  /// <summary>
  /// XMLへ読み書きできるDictionary
  /// </summary>
  /// <typeparam name="TKey"></typeparam>
  /// <typeparam name="TValue"></typeparam>
  public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
  {
    public XmlSchema GetSchema()
    {
      return null;
    }

    /// <summary>
    /// Reads back the whole table written by WriteXml; the entries read are added to this table.
    /// </summary>
    /// <param name="reader"></param>
    public void ReadXml(XmlReader reader)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      reader.MoveToContent();
      // The empty flag must be read before ReadStartElement moves past the element. An empty
      // dictionary element has no end tag, so returning here avoids a ReadEndElement that would
      // fail.
      bool isEmpty = reader.IsEmptyElement;
      reader.ReadStartElement("dictionary");
      if (isEmpty)
      {
        return;
      }

      // The loop ends at the first node that is not an element, which is the closing dictionary
      // tag.
      while (reader.MoveToContent() == XmlNodeType.Element)
      {
        reader.ReadStartElement("item");
        reader.ReadStartElement("key");
        TKey key = (TKey)keySerializer.Deserialize(reader);
        reader.ReadEndElement();
        reader.ReadStartElement("value");
        TValue value = (TValue)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();
        reader.ReadEndElement();
        this[key] = value;
      }
      reader.ReadEndElement();
    }

    /// <summary>
    /// Writes the whole table as one XML document.
    /// </summary>
    /// <param name="writer"></param>
    public void WriteXml(XmlWriter writer)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      writer.WriteStartElement("dictionary");
      foreach (KeyValuePair<TKey, TValue> item in this)
      {
        writer.WriteStartElement("item");
        writer.WriteStartElement("key");
        keySerializer.Serialize(writer, item.Key);
        writer.WriteEndElement();
        writer.WriteStartElement("value");
        valueSerializer.Serialize(writer, item.Value);
        writer.WriteEndElement();
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }
  }
}
