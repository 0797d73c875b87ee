/*
 * A string-to-string property bag whose entries are saved as child elements, each carrying a key
 * attribute and a value attribute.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Xml;
#region CustomStringDictionary
[Serializable()]
internal sealed class CustomStringDictionary:ChangeTrackingPropertyBag
{
public CustomStringDictionary():base(StringTable.GetString(-908933817))
{
}
#region Indexers
[IndexerName("Item")]
public string this[string key]
{
get
{
return GetValue(key, null)as string;
}
set
{
SetValue(key, value);
}
}
/// <summary>
/// Passes bits through to GetValue; this indexer is read-only.
/// </summary>
[IndexerName("Item")]
public string this[string key, string[] bits]
{
get
{
return GetValue(key, bits)as string;
}
}
#endregion
#region Serialization
internal override bool WriteXml(XmlWriter xmlWriter, IXmlContext flags)
{
ArgumentGuard.NotNull(xmlWriter, StringTable.GetString(-908945194));
// An empty dictionary writes nothing, not even the outer element, and entries with null values are
// skipped.
if(!HasEntries())
return true;
xmlWriter.WriteStartElement(StringTable.GetString(-908933706));
foreach(DictionaryEntry e in GetEntries())
{
if(e.Value!=null)
{
xmlWriter.WriteStartElement(StringTable.GetString(-908933817));
xmlWriter.WriteAttributeString(StringTable.GetString(-908944913), e.Key as string);
xmlWriter.WriteAttributeString(StringTable.GetString(-908922196), e.Value as string);
xmlWriter.WriteEndElement();
}
}
xmlWriter.WriteEndElement();
return true;
}
internal override bool ReadXml(XmlReader xmlReader)
{
#region Validation
ArgumentGuard.NotNull(xmlReader, StringTable.GetString(-908944902));
#endregion
ThrowIfReadOnly();
// Entries are cleared before the element name is checked, so a mismatch returns false and leaves
// the dictionary empty.
GetEntries().Clear();
if(xmlReader.Name!=StringTable.GetString(-908933706))
return false;
if(xmlReader.IsEmptyElement)
{
xmlReader.Read();
return true;
}
xmlReader.Read();
while(!xmlReader.EOF)
{
xmlReader.MoveToContent();
if(xmlReader.IsStartElement())
{
if(xmlReader.Name==StringTable.GetString(-908933817))
{
string key=xmlReader.GetAttribute(StringTable.GetString(-908944913));
string value=xmlReader.GetAttribute(StringTable.GetString(-908922196));
// An entry missing either attribute stops reading with false; when a key repeats, the last value
// wins.
if(key==null||value==null)
return false;
GetEntries()[key]=value;
xmlReader.Read();
}
else
xmlReader.Skip();
}
else
{
xmlReader.Read();
break;
}
}
return true;
}
#endregion
}
#endregion
