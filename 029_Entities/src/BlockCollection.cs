using System;

/// <summary>
/// It's a strong-typed collection of Block objects
/// </summary>
[Serializable]
internal sealed class BlockCollection : ItemCollectionBase
{
	// BlockCollection belongs to a BlockTable object.
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	internal BlockTable Owner;

	/// <summary>
	/// Instantiate an empty BlockCollection object
	/// </summary>
	public BlockCollection() { }

	internal BlockCollection(BlockTable owner)
	{
		this.Owner = owner;
	}

	/// <summary>
	/// Returns BlockTable object that owns this collection
	/// </summary>
	public BlockTable GetOwner()
	{
		return this.Owner;
	}

	#region Collection methods

	/// <summary>
	/// Standard indexer
	/// </summary>
	[global::System.Runtime.CompilerServices.IndexerName("bxyo"),
	System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public new Block this[int index]
	{
		// A stored element that is not a Block reads back as null.
		get {return GetInnerList()[index] as Block;}
		set {GetInnerList()[index] = value;}
	}

	/// <summary>
	/// Standard indexer
	/// </summary>
	[global::System.Runtime.CompilerServices.IndexerName("bxyp"),
	System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Block this[string name]
	{
		get
		{
			// An unknown name returns null rather than throwing.
			int i = IndexOfName(name);
			if (i == -1)
				return null;
			return this[i];
		}
		set
		{
			// The key must equal the block's own name, so name lookups stay consistent. A mismatch
			// throws before the list changes.
			if (value.GetName() != name)
				throw new LibraryException(MessageCatalog.GetString(-1628372734));

			int i = IndexOfName(name);

			// An unknown name appends the block at the end. A known name replaces the block in
			// place, keeping its position.
			if (i == -1)
				AddItem(value);
			else
				this[i] = value;
		}
	}

	protected override void OnItemSet(MessageArgs args)
	{
		// Owner is assigned after the base handler runs. Blocks get this collection's table, which
		// is null for collections built with the parameterless constructor.
		base.OnItemSet(args);

		Block block = args.GetElement() as Block;
		if (block != null)
			block.Owner = this.Owner;
	}

	/// <summary>
	/// Adds item at the end of the collection.
	/// </summary>
	/// <param name="item">Item to add</param>
	/// <returns>Position in collection where the new item is inserted</returns>
	public int AddItem(Block item)
	{
		return this.GetInnerList().Add(item);
	}

	/// <summary>
	/// Adds list of Block items to the collection.
	/// </summary>
	/// <param name="array">List of Block</param>
	public void AddRange(Block[] array)
	{
		if (array == null) return;
		foreach (Block item in array)
			AddItem(item);
	}

	/// <summary>
	/// Adds list of Block items to the collection.
	/// </summary>
	/// <param name="array">List of Block</param>
	public void AddRange(BlockCollection array)
	{
		if (array == null) return;
		foreach (Block item in array)
			AddItem(item);
	}

	/// <summary>
	/// Inserts item into the collection at specified position.
	/// </summary>
	/// <param name="index">Index</param>
	/// <param name="item">Item to insert</param>
	public void InsertItem(int index, Block item)
	{
		this.GetInnerList().Insert(index, item);
	}

	/// <summary>
	/// Removes item from the collection.
	/// </summary>
	/// <param name="item">Item to remove</param>
	public void RemoveItem(Block item)
	{
		this.GetInnerList().Remove(item);
	}

	/// <summary>
	/// Removes item from the collection.
	/// </summary>
	/// <param name="name">Name of the object to remove</param>
	public void RemoveByName(string name)
	{
		// An unknown name is ignored silently.
		int index = IndexOfName(name);
		if (index != -1)
			this.RemoveAt(index);
	}

	/// <summary>
	///  Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
	/// </summary>
	/// <param name="array">The one-dimensional Array that is the destination of the elements copied from ICollection. The Array must have zero-based indexing.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param>
	public void CopyItemsTo(Block[] array, int index)
	{
		GetInnerList().CopyTo(array, index);
	}

	/// <summary>
	/// Retrieves index of the item specified
	/// </summary>
	/// <param name="value">Item</param>
	/// <returns>Item index. -1 if not found.</returns>
	public int IndexOfItem(Block value)
	{
		return GetInnerList().IndexOf(value);
	}

	/// <summary>
	/// Retrieves index of the Block with name specified
	/// </summary>
	/// <param name="name">Block name</param>
	/// <returns>Block index. -1 if not found.</returns>
	public int IndexOfName(string name)
	{
		// This is a linear, case-sensitive search, so if names repeat, the first match wins.
		for(int i=0; i<Count;i++)
		{
			if(this[i].GetName() == name)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Determines whether this collection contains the specified item.
	/// </summary>
	/// <param name="value">Item</param>
	public bool ContainsItem(Block value)
	{
		return GetInnerList().Contains(value);
	}

	/// <summary>
	/// Returns a list of Block
	/// </summary>
	/// <returns>List of Block</returns>
	public Block[] ToArray()
	{
		// An empty collection gives null, not an empty array, so callers must check for null.
		if (Count == 0)
			return null;

		Block[] ret = new Block[Count];
		this.CopyItemsTo(ret, 0);
		return ret;
	}
	#endregion
}
