/*
 * Keeps a fixed number of names, at most 31, one per bit of a FlagBits value, and converts between
 * flag values and separator-joined name text. Each slot starts as a generated default name. The
 * indexers, Reset and ReadXml set isUpdating around their writes so that OnChanging lets them
 * through, while any other non-refresh change to the list is rejected. GetLastDifferentSegment
 * tells WriteXml how many slots to write, and ReadXml fills the slots back in document order.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
#region BitFlagStringList
[Serializable()]
internal sealed class FlagNameTable:ContainerBase
{
#region Fields
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
private readonly string[] defaultValues;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
private int segmentCount;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
private bool isUpdating;
#endregion
#region Constructor
public FlagNameTable():this(-1, null)
{
}
/// <summary>
/// A size of -1 selects 31 slots and anything above 31 throws; slot i defaults to baseKey followed
/// by i, so a baseKey of "Bit" gives "Bit0", "Bit1" and so on.
/// </summary>
public FlagNameTable(int size, string baseKey)
{
if(size==-1)
size=31;
if(size>31)
throw new ArgumentOutOfRangeException(StringTable.GetString(-908925922));
segmentCount=size;
if(baseKey==null)
baseKey=StringTable.GetString(-908925487);
defaultValues=new string[size];
for(int i=0;
i<size;
i++)
defaultValues[i]=baseKey+i;
isUpdating=true;
try
{
foreach(string name in defaultValues)
AsList().Add(name);
}
finally
{
isUpdating=false;
}
}
#endregion
#region Flag indexer
[IndexerName("Item")]
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public string this[FlagBits key]
{
get
{
return this[BitToIndex(key)];
}
set
{
isUpdating=true;
try
{
int index=BitToIndex(key);
// Assigning null restores the slot's default name instead of storing null.
this[index]=value==null?defaultValues[index]:value;
}
finally
{
isUpdating=false;
}
}
}
/// <summary>
/// Finds the position of the highest set bit by counting right shifts until the value is zero. For
/// example, 4 (binary 100) takes three shifts and gives 2, and a zero value gives -1.
/// </summary>
private int BitToIndex(FlagBits bit)
{
int index=-1;
for(long value=(long) bit;
value!=0;
value=value>>1)
index++;
if(index>segmentCount)
throw new ArgumentOutOfRangeException(StringTable.GetString(-908925935));
return index;
}
#endregion
#region Indexer
[IndexerName("Item")]
[EditorBrowsable(EditorBrowsableState.Never)]
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public string this[int key]
{
get
{
return AsList()[key] as string;
}
set
{
isUpdating=true;
try
{
AsList()[key]=value;
}
finally
{
isUpdating=false;
}
}
}
#endregion
protected override void OnChanging(CollectionChangeArgs e)
{
// Only refresh actions, or writes made while isUpdating is set, are allowed; any other change
// throws with the element attached.
if(!isUpdating&&e.GetChangeAction()!=CollectionChangeAction.Refresh)
throw new LicensingException(StringTable.GetString(-908925948), new object[]{e.GetElement()});
base.OnChanging(e);
}
/// <summary>
/// Scans downward so the result is the highest renamed slot, or -1 when every slot still holds its
/// default.
/// </summary>
public int GetLastDifferentSegment()
{
for(int i=segmentCount-1;
i>=0;
i--)
if(this[i]!=defaultValues[i])
return i;
return -1;
}
public void Reset()
{
isUpdating=true;
try
{
for(int i=0;
i<defaultValues.Length;
i++)
this[i]=defaultValues[i];
}
finally
{
isUpdating=false;
}
}
#region Serialization functions
#region Write
public void WriteXml(XmlWriter xmlWriter, string name, string segmentName, string indexName, int start, int end)
{
if(xmlWriter==null)
throw new ArgumentNullException(StringTable.GetString(-908925848));
if(name==null)
name=StringTable.GetString(-908925905);
if(segmentName==null)
segmentName=StringTable.GetString(-908925487);
if(indexName==null)
indexName=StringTable.GetString(-908944913);
// An end of -1 means up to the highest renamed slot. With nothing renamed that end is 0, so only
// an empty outer element is written.
if(end==-1)
end=GetLastDifferentSegment()+1;
if(end==-1)
return;
xmlWriter.WriteStartElement(name);
for(int i=start;
i<end;
i++)
{
if(this[i].IndexOf(';')>-1)
throw new LicensingException(StringTable.GetString(-908925853));
xmlWriter.WriteStartElement(segmentName);
xmlWriter.WriteAttributeString(indexName, this[i]);
xmlWriter.WriteEndElement();
}
xmlWriter.WriteEndElement();
}
#endregion
#region Read
public bool ReadXml(XmlReader xmlReader, string name, string segmentName, string indexName, bool checkValues)
{
if(xmlReader==null)
throw new ArgumentNullException(StringTable.GetString(-908925765));
if(name==null)
name=StringTable.GetString(-908925905);
if(segmentName==null)
segmentName=StringTable.GetString(-908925487);
if(indexName==null)
indexName=StringTable.GetString(-908944913);
// With checkValues set, slots absent from the XML fall back to defaults; otherwise they keep their
// current names.
if(checkValues)
Reset();
int current=0;
xmlReader.MoveToContent();
if(xmlReader.IsEmptyElement)
{
Reset();
xmlReader.Read();
return true;
}
isUpdating=true;
try
{
xmlReader.Read();
while(!xmlReader.EOF)
{
xmlReader.MoveToContent();
if(xmlReader.IsStartElement())
{
if(xmlReader.Name==segmentName)
{
string value=xmlReader.GetAttribute(indexName);
if(value==null)
return false;
// Slots are filled from 0 in document order. A segment lacking the attribute returns false and
// keeps the slots already assigned.
this[current++]=value;
xmlReader.Skip();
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
}
finally
{
isUpdating=false;
}
return true;
}
#endregion
#endregion
#region Conversion functions
public string ToString(FlagBits bits)
{
return ToString(bits, (string)null);
}
public string ToString(FlagBits bits, string separator)
{
return ToString(bits, separator, null);
}
public string ToString(FlagBits bits, string separator, string format)
{
#pragma warning disable 612, 618
if(separator==null)
separator=StringTable.GetString(-908925898);
#pragma warning restore 612, 618
StringBuilder result=new StringBuilder();
// Bits are tested from the lowest upward, one per slot. For value 5 (bits 0 and 2) the result is
// name0, the separator, then name2, with format appended after each name.
int value=(int) bits;
for(int i=0;
i<segmentCount;
i++)
{
if((value&1)==1)
{
if(result.Length>0)
result.Append(separator);
result.Append(this[i]);
result.Append(format);
}
value=value>>1;
}
return result.ToString();
}
/// <summary>
/// An exact match wins; only when there is none is a case-insensitive scan tried.
/// </summary>
private int IndexOfString(string value)
{
int i=AsList().IndexOf(value);
if(i>=0)
return i;
for(i=0;
i<Count;
i++)
if(string.Compare(AsList()[i] as string, value, true)==0)
return i;
return -1;
}
public FlagBits ParseFlags(string text)
{
return ParseFlags(text, (string)null);
}
public FlagBits ParseFlags(string text, string separator)
{
FlagBits result=default(FlagBits);
if(text==null||text.Length==0)
return result;
if(separator==null)
separator=StringTable.GetString(-908925898);
foreach(string part in text.Split(new string[]{separator}, StringSplitOptions.RemoveEmptyEntries))
{
// Parts are trimmed and unknown names are ignored. With names A, B, C and separator ",", the text
// "A, c" yields bits 0 and 2, which is value 5.
int index=IndexOfString(part.Trim());
if(index!=-1)
result=(FlagBits)((int)result|1<<index);
}
return result;
}
#endregion
}
#endregion
