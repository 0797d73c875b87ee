/*
 * Exposes a typed list of Item objects by forwarding each operation to the inner list from the
 * base class.
 */
using System;

[Serializable]
internal sealed class ItemCollection : ItemListBase
{
	public ItemCollection() 
	{
	}

	[System.Runtime.CompilerServices.IndexerName("Item")]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Item this[int index]
	{
		// The as cast returns null for an element that is not an Item instead of throwing.
		get { return this.GetInnerList()[index] as Item; }
		set { this.GetInnerList()[index] = value; }
	}

	public int Add3(Item item)
	{
		return this.GetInnerList().Add(item);
	}

	public void AddRange(Item[] items)
	{
		// A null array is ignored; null elements inside it are still added through Add3.
		if (items == null) return;
		foreach (Item x in items)
		{
			this.Add3(x);
		}
	}
	public void AddRange(ItemCollection items)
	{
		if (items == null) return;
		foreach (Item x in items)
		{
			this.Add3(x);
		}
	}
	public void Insert2(int index, Item item)
	{
		this.GetInnerList().Insert(index, item);
	}

	public void Remove2(Item item)
	{
		this.GetInnerList().Remove(item);
	}

	public void CopyTo2(Item[] array, int index)
	{
		this.GetInnerList().CopyTo(array, index);
	}

	public int IndexOf2(Item item)
	{
		return this.GetInnerList().IndexOf(item);
	}

	public bool Contains2(Item item)
	{
		return this.GetInnerList().Contains(item);
	}

	/// <summary>
	/// Adds no cleanup of its own and leaves disposal to the base class.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}
}
