/*
 * Stores DocumentItem entries in the list kept by EntryListBase and adds typed access by position
 * and by name. Items carry an Owner, and CloneInto hands each DocumentItem element passed to it
 * the owning ImportedFile held here. Every name-based member goes through IndexOf2, a linear scan,
 * so lookups cost time in proportion to Count, and when names are duplicated they act on the first
 * match.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 162
#pragma warning disable 414
#pragma warning disable 1591
#pragma warning disable 1587
#pragma warning disable 1570
[Serializable]
internal sealed class DocumentItemCollection: EntryListBase {
	/// <summary>
	/// Set only by the internal constructor. The public parameterless constructor leaves it null,
	/// and CloneInto then passes that null on to items.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal ImportedFile Owner;
	public DocumentItemCollection() {
	}
	internal DocumentItemCollection(ImportedFile owner) {
		Owner=owner;
	}
	public ImportedFile GetOwner() {
		return Owner;
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DocumentItem this[int index]{
		get {
			return GetList()[index] as DocumentItem;
		}
		set {
			GetList()[index]=value;
		}
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DocumentItem this[string name]{
		get {
			int index=IndexOf2(name);
			if(index==-1){
				return null;
			}
			return this[index];
		}
		set {
			// The key must equal the item's own name or an exception is thrown. An unknown name
			// appends the item, and a known name replaces the first item with that name in place.
			if(value.GetName()!=name){
				throw new LocalizedException(StringResolver.Lookup(966165709));
			}
			int index=IndexOf2(name);
			if(index==-1){
				Add2(value);
			}else {
				this[index]=value;
			}
		}
	}
	/// <summary>
	/// Runs the base handling first, then gives the element this collection's Owner. Elements that
	/// are not DocumentItem are left alone.
	/// </summary>
	protected override void CloneInto(CollectionChangeEventArgs e) {
		base.CloneInto(e);
		DocumentItem item=e.GetElement() as DocumentItem;
		if(item!=null){
			item.Owner=Owner;
		}
	}
	public int Add2(DocumentItem item) {
		return GetList().Add(item);
	}
	public void AddRange(DocumentItem[] items) {
		if(items==null){
			return;
		}
		foreach(DocumentItem item in items){
			Add2(item);
		}
	}
	public void AddRange(DocumentItemCollection items) {
		if(items==null){
			return;
		}
		foreach(DocumentItem item in items){
			Add2(item);
		}
	}
	public void Insert2(int index,DocumentItem item) {
		GetList().Insert(index,item);
	}
	public void Remove3(DocumentItem item) {
		GetList().Remove(item);
	}
	/// <summary>
	/// Removes at most one item, the first with the given name. A missing name is ignored.
	/// </summary>
	public void Remove2(string name) {
		int index=IndexOf2(name);
		if(index!=-1){
			RemoveAt(index);
		}
	}
	public void CopyTo2(DocumentItem[] array,int index) {
		GetList().CopyTo(array,index);
	}
	public int IndexOf3(DocumentItem item) {
		return GetList().IndexOf(item);
	}
	/// <summary>
	/// Compares with string equality, so the match is ordinal and case-sensitive. Returns the first
	/// matching position, or -1 when none matches.
	/// </summary>
	public int IndexOf2(string name) {
		for(int x=0;x<Count;x++){
			if(this[x].GetName()==name){
				return x;
			}
		}
		return -1;
	}
	public bool Contains2(DocumentItem item) {
		return GetList().Contains(item);
	}
	public DocumentItem[] ToArray() {
		// An empty collection yields null, not an empty array, so callers must check for null.
		if(Count==0){
			return null;
		}
		DocumentItem[] items=new DocumentItem[Count];
		CopyTo2(items,0);
		return items;
	}
}
#pragma warning restore 168
#pragma warning restore 219
#pragma warning restore 162
#pragma warning restore 414
#pragma warning restore 1591
#pragma warning restore 1587
#pragma warning restore 1570
