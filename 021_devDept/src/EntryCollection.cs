using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
[System.Serializable]
internal sealed class EntryCollection:EntryListBase
{public EntryCollection():base(){}
/// <summary>
/// Gets or sets the item at the specified index.
/// </summary>
[System.Runtime.CompilerServices.IndexerNameAttribute("Item")]
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
public Entry this[int a]{get{return ( GetInnerList()[a] as Entry);}set{ GetInnerList()[a]=value;}}
/// <summary>
/// Gets the byte array with the given name, or null if not found.
/// </summary>
/// <param name="name">The name of the item to get.</param>
/// <returns>A byte array or null if not found.</returns>
public byte[]GetValue(string a){int b=IndexOfName(a);if(b==-1){return null;}return((Entry)GetInnerList()[b]).GetData();}
/// <summary>
/// Sets the value of the named item to the specified byte array.
/// </summary>
/// <param name="name">The name of the item to update.</param>
/// <param name="data">The byte array to assign to the item</param>
public void SetValue(string a,byte[]b){int c=IndexOfName(a);if(c==-1){CreateAndAdd(a,b);return;}((Entry)GetInnerList()[c]).SetData(b);}
/// <summary>
/// Adds a <see cref="Entry"/> to the end of 
///	the collection.
/// </summary>
/// <param name="item">The item to add.</param>
/// <returns>The zero-based index of the item added.</returns>
public int Add3(Entry a){return GetInnerList().Add(a);}
/// <summary>
/// Adds a <see cref="Entry"/> to the collection.
/// </summary>
/// <remarks>If an item with the same name exists in the collection, its 
/// value will be replaced.</remarks>
/// <param name="item">A <see cref="Entry"/> to add or assign.</param>
public void AddOrReplace(Entry a)
{if(a==null){return;}
int b=IndexOfName(a.GetName());if(b==-1){Add3(a);return;}this[b]=a;}
/// <summary>
/// Creates a new <see cref="Entry"/> object and adds it to the collection.
/// </summary>
/// <param name="name">The name of the item to create.</param>
/// <param name="data">The byte array value of the item to create.</param>
/// <returns>The newly-created item.</returns>
public Entry CreateAndAdd(string a,byte[]b){Entry c=new Entry(a,b);GetInnerList().Add(c);return c;}
/// <summary>
/// Copies the items to the end of the collection.
/// </summary>
/// <param name="fields">The items to add.</param>
public void AddRange(Entry[]a)
{if(a==null){return;}	
foreach(Entry c in a)
{Add3(c);}}
/// <summary>
/// Copies the items to the end of the collection.
/// </summary>
/// <param name="fields">The <see cref="EntryCollection"/> containing the items to add.</param>
public void AddRange(EntryCollection a)
{if(a==null){return;}
foreach	(	Entry c	in	a	)
{Add3(c);}}
/// <summary>
/// Inserts a <see cref="Entry"/> into the collection at the specified index.
/// </summary>
/// <param name="index">The zero-based index where the item should be inserted.</param>
/// <param name="item">The item to insert.</param>
public void Insert3(int a,Entry b){GetInnerList().Insert(a,b);}
/// <summary>
/// Removes the specified <see cref="Entry"/> from the collection.
/// </summary>
/// <param name="item">The <see cref="Entry"/> to remove.</param>
public void Remove4(Entry a){GetInnerList().Remove(a);}
/// <summary>
/// Copies the entire collection to a compatible one-dimensional <see cref="T:System.Array"/>, starting at the specified index of the target array.
/// </summary>
/// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from the collection. The <see cref= "T:System.Array"/> must
/// have zero-based indexing.</param>
/// <param name="index">The zero-based index in array at which copying begins.</param>
public void CopyTo3(Entry[]a,int b){GetInnerList().CopyTo(a,b);}
/// <summary>
/// Returns the zero-based index of the specified <see cref="Entry"/>, or -1 if
///	the <see cref="Entry"/> could not be found in the collection.
/// </summary>
/// <param name="item">The <see cref="Entry"/> to locate in the collection.</param>
/// <returns>The zero-based index of the <see cref="Entry"/> in the collection.</returns>
public int IndexOf4(Entry a){return GetInnerList().IndexOf(a);}
/// <summary>
/// Returns the zero-based index of the item with the given name, or 
/// -1 if not found.
/// </summary>
/// <param name="name">The name of the item to find.</param>
/// <returns>The zero-based index of the item, or -1 if not found.</returns>
public int IndexOfName(string a)
{for(int b=0;b<Count;b++)
{if(string.Compare(a,this[b].GetName(),true)==0)
{return b;}}
return-1;}
/// <summary>
/// Determines whether the collection contains a specific <see cref="Entry"/> item.
/// </summary>
/// <param name="item">The <see cref="Entry"/> to locate.</param>
/// <returns>true if the <see cref="Entry"/> is found in the collection; otherwise, false.</returns>
public bool Contains3(Entry a){return GetInnerList().Contains(a);}
/// <summary>
/// Determines whether the collection contains an item with a specific name.
/// </summary>
/// <param name="name">The name of the item to locate.</param>
/// <returns>True if the item with the given name is found in the collection; otherwise, false.</returns>
public bool ContainsName(string a)
{return!(IndexOfName(a)==-1);}
/// <summary>
/// Reads a collection from a stream.
/// </summary>
/// <param name="reader">The xml stream that contains the collection.</param>
public void ReadXml(System.Xml.XmlReader a)
{CallerGuard.ThrowIfNull(a,StringResolver.Lookup(966147886));
if(Count>0)
{Clear();}
a.MoveToContent();
if(a.Name!=StringResolver.Lookup(966156272))
{return;}
a.Read();
while(!a.EOF)
{if(a.IsStartElement())
{if(a.Name==StringResolver.Lookup(966155252))
{Entry c=new Entry();c.ReadXml(a);Add3(c);}
else
{a.Skip();}}
else
{a.Read();return;}}}
/// <summary>
/// Writes a collection to a stream.
/// </summary>
/// <param name="writer">The xml stream to write to.</param>
/// <param name="metaData">MetaData associated with all items in collection.</param>
public void WriteXml(System.Xml.XmlWriter a,SerializationContext b)
{CallerGuard.ThrowIfNull(a,StringResolver.Lookup(966147586));
if(Count==0)
{return;}
a.WriteStartElement(StringResolver.Lookup(966156272));
foreach	(object e	 in	this)
{((Entry)e).WriteXml(a,b);}
a.WriteEndElement();}}
