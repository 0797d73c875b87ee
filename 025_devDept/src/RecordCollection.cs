using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// A list of records.
/// </summary>
[Serializable]
internal sealed class RecordCollection : ContainerBase
{
	/// <summary>
	/// List of KeyInfo items. The string indexer parses its text with SecurityConfig.ParseInt and
	/// returns the first record with that id, or null.
	/// </summary>
	public RecordCollection() { }

	/// <summary>
	/// Get or set the record at the specified index in the collection.
	/// </summary>
	/// <param name="a"> The zero-based index within the collection. </param>
	[System.Runtime.CompilerServices.IndexerName("RecordAt")]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public KeyInfo this[int a] 
	{ 
		// Returns null when the stored element is not a KeyInfo.
		get { return this.AsList()[a] as KeyInfo; } 
		set { this.AsList()[a] = value; }
	}

	/// <summary>
	/// Get the record whose identifier matches the given text.
	/// </summary>
	/// <param name="a"> The identifier text of the record to return. Returns null if none matches. </param>
	[System.Runtime.CompilerServices.IndexerName("RecordAt")]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public KeyInfo this[string a] { get { int id = SecurityConfig.ParseInt(a); foreach (KeyInfo record in this) { if (record.GetProductId() == id) return record; } return null; } }


	/// <summary>
	/// Add a record to the collection.
	/// </summary>
	/// <param name="a"> The record to add. </param>
	/// <returns> The zero-based index of the added item. </returns>
	public int AddItem(KeyInfo a) { return this.AsList().Add(a); } 

	/// <summary>
	/// Add records to the collection.
	/// </summary>
	/// <param name="a"> The records to add. </param>
	public void AddItems(KeyInfo[] a) { if (a == null) return; foreach (KeyInfo s in a) this.AddItem(s); }


	/// <summary>
	/// Combine the records of two collections.
	/// </summary>
	/// <param name="a"> The collection from which to take the records. </param>
	public void AddCollection(RecordCollection a) { if (a == null) return; foreach (KeyInfo s in a) this.AddItem(s); }


	/// <summary>
	/// Insert a record into the collection at a specific position.
	/// </summary>
	/// <param name="a"> The zero-based index at which the record should be inserted. </param>
	/// <param name="b"> The record to insert. </param>
	public void InsertItem(int a, KeyInfo b) { this.AsList().Insert(a, b); } 

	/// <summary>
	/// Remove the first occurrence of a specific record from the collection.
	/// </summary>
	/// <param name="a"> The record to remove. </param>
	public void RemoveItem(KeyInfo a) { this.AsList().Remove(a); }


	/// <summary>
	/// Copy the entire collection to a one-dimensional array of records, starting at the specified index of the target array.
	/// </summary>
	/// <param name="a"> The array to copy to. </param>
	/// <param name="b"> The zero-based index in the target array at which copying begins. </param>
	public void CopyItemsTo(KeyInfo[] a, int b) { this.AsList().CopyTo((Array) a, b); }

	/// <summary>
	/// Determine the index of a specific record in the collection.
	/// </summary>
	/// <param name="a"> The record to locate in the collection. </param>
	/// <returns> The zero-based index of item if found; otherwise -1. </returns>
	public int IndexOfItem(KeyInfo a) { return this.AsList().IndexOf(a); }

	/// <summary>
	/// Determine whether the collection contains a specific record.
	/// </summary>
	/// <param name="a"> The record to locate in the collection. </param>
	/// <returns> True if a is found in the collection; otherwise false. </returns>
	public bool ContainsItem(KeyInfo a) { return this.AsList().Contains(a); }
}
