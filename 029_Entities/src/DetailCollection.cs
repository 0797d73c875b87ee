using System;
using System.ComponentModel;

/// <summary>
/// It's a strong-typed collection of RootObject objects
/// </summary>
[Serializable]
internal sealed class DetailCollection : ItemCollectionBase
{
	/// <summary>
	/// Instantiate an empty DetailCollection object
	/// </summary>
	public DetailCollection() { }

	#region Collection methods

	/// <summary>
	/// Standard indexer
	/// </summary>
	[global::System.Runtime.CompilerServices.IndexerName("bxym"),
	System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public new RootObject this[int index]
	{
		// The base list holds plain objects, so a stored element that is not a RootObject reads
		// back as null.
		get {return GetInnerList()[index] as RootObject;}
		set {GetInnerList()[index] = value;}
	}

	// an item can belong to one collection only
	protected override void OnItemChanged(MessageArgs args)
	{
		// Every add and remove on the inner list reports here, so ownership stays in step
		// whichever method changed the list.
		RootObject item = args.GetElement() as RootObject;

		if (args.GetAction() == CollectionChangeAction.Add)
		{
			// An item that already has a parent is refused. The same item cannot sit in two
			// collections, or twice in this one, until it is removed from its old one.
			if (item.Parent != null)
				throw new NotSupportedException();

			// Parent is set before the base notification, so handlers already see the new owner. A
			// refused add throws before the base call.
			item.Parent = this;
		}
		else if (args.GetAction() == CollectionChangeAction.Remove)
		{
			// Clearing Parent on removal lets the item be added to another collection later.
			item.Parent = null;
		}

		base.OnItemChanged(args);
	}

	/// <summary>
	/// Adds item at the end of the collection.
	/// </summary>
	/// <param name="item">Item to add</param>
	public void AddItem(RootObject item)
	{
		// This goes through the inner list so that OnItemChanged runs and sets Parent.
		GetInnerList().Add(item);
	}

	/// <summary>
	/// Inserts item into the collection at specified position.
	/// </summary>
	/// <param name="index">Index</param>
	/// <param name="item">Item to insert</param>
	public void InsertItem(int index, RootObject item)
	{
		GetInnerList().Insert(index, item);
	}

	/// <summary>
	/// Removes item from the collection.
	/// </summary>
	/// <param name="item">Item to remove</param>
	public void RemoveItem(RootObject item)
	{
		GetInnerList().Remove(item);
	}

	/// <summary>
	///  Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
	/// </summary>
	/// <param name="array">The one-dimensional Array that is the destination of the elements copied from ICollection. The Array must have zero-based indexing.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param>
	public void CopyItemsTo(RootObject[] array, int index)
	{
		GetInnerList().CopyTo(array, index);
	}

	/// <summary>
	/// Retrieves index of the item specified
	/// </summary>
	/// <param name="value">Item</param>
	/// <returns>Item index. -1 if not found.</returns>
	public int IndexOfItem(RootObject value)
	{
		return GetInnerList().IndexOf(value);
	}

	/// <summary>
	/// Determines whether this collection contains the specified item.
	/// </summary>
	/// <param name="value">Item</param>
	public bool ContainsItem(RootObject value)
	{
		return GetInnerList().Contains(value);
	}

	#endregion
}
