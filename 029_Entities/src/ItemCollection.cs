using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

[System.Serializable]
internal sealed class ItemCollection : ItemCollectionBase
{
	public ItemCollection()
	{
	}
	/// <summary>
	/// The indexer of the collection
	/// </summary>
	/// <param name="index">The index of the element</param>
	[IndexerName("bxyr")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd this[int index]
	{
		get
		{
			// The cast uses "as", so an element of another type reads back as null instead of
			// throwing; an index outside the list still throws from the base list.
			return bxsl()[index] as dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd;
		}
		set
		{
			// The setter replaces an existing slot only; it does not grow the list, so the index
			// must already be in range.
			bxsl()[index] = value;
		}
	}
	/// <summary>
	/// Used to add object to the collection
	/// </summary>
	/// <param name="value">The object to be added</param>
	/// <returns>The index in the collection of the added object </returns>
	public int Add2(dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd value)
	{
		return bxsl().Add(value);
	}
	/// <summary>
	/// Used to add objects to the collection
	/// </summary>
	/// <param name="values">The objects to be added</param>
	public void AddRange(dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd[] values)
	{
		// A null array adds nothing and raises no error.
		if (values == null) return;
		// Items are added one at a time in array order, so null entries are added as elements and
		// the array's order is kept.
		foreach (dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd item in values) Add2(item);
	}
	/// <summary>
	/// Used to add objects to the collection
	/// </summary>
	/// <param name="list">The collection whose objects are added</param>
	public void AddRange(ItemCollection list)
	{
		if (list == null) return;
		// The cast to IEnumerable enumerates through the base list's own enumerator; adding a
		// collection to itself this way changes the list while it is being enumerated.
		foreach (dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd item in (IEnumerable)list) Add2(item);
	}
	/// <summary>
	/// Used to insert an object into the specified position
	/// </summary>
	/// <param name="index">The index at which the value should be inserted</param>
	/// <param name="value">The object to be inserted</param>
	public void Insert2(int index, dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd value)
	{
		bxsl().Insert(index, value);
	}
	/// <summary>
	/// The method used to remove an object from the collection
	/// </summary>
	/// <param name="value">The object to be removed</param>
	public void Remove2(dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd value)
	{
		// When the value is absent nothing is removed, and only the first equal entry goes when
		// there are duplicates.
		bxsl().Remove(value);
	}
	/// <summary>
	/// The method used to copy the content of the collection into the specified array
	/// </summary>
	/// <param name="array">The destination array</param>
	/// <param name="index">The index to start from</param>
	public void CopyTo2(dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd[] array, int index)
	{
		bxsl().CopyTo(array, index);
	}
	/// <summary>
	/// Used to search for a specified object
	/// </summary>
	/// <param name="value">The object to locate in the collection</param>
	/// <returns>The position of the object in the collection, if found; otherwise -1</returns>
	public int IndexOf2(dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd value)
	{
		return bxsl().IndexOf(value);
	}
	/// <summary>
	/// Used to check whether the collection contains a specified object
	/// </summary>
	/// <param name="value">The value to locate in the collection</param>
	public bool Contains2(dje_zB8Z9T552FANYEMBU3DXC9NLYNN5J8JXHG2_ejd value)
	{
		return bxsl().Contains(value);
	}
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}
}
