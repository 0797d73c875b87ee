/*
 * Two-way XML persistence, where both the write and the read call return a bool outcome.
 */
using System.ComponentModel;
using System.Xml;

[EditorBrowsable(EditorBrowsableState.Never)]
internal interface IXmlPersistable
{
	bool WriteXml(XmlWriter writer, IXmlContext context);
	bool ReadXml(XmlReader reader);
}
