/*
 * Writes itself to an XmlWriter using save options and reads itself back from an XmlReader, with
 * each method returning a bool.
 */
using System.ComponentModel;
using System.Xml;

[EditorBrowsable(EditorBrowsableState.Never)]
internal interface IXmlContent
{
  bool WriteXml(XmlWriter writer, SaveOptions options);
  bool ReadXml(XmlReader reader);
}
