using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

/// <summary>
/// Represents a collection of <see cref="IpAddressRange"/> objects
/// </summary>
[Serializable()]
internal sealed class ItemCollection : ItemListBase
{

    /// <summary>
    /// Gets the <see cref="IpAddressRange"/> at the specified index.
    /// </summary>
    [IndexerName("Item")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IpAddressRange this[int index] { get { return GetInnerList()[index] as IpAddressRange; } set { GetInnerList()[index] = value; } }

    /// <summary>
    /// A range may belong to only one collection, so adding one that already has an Owner throws.
    /// Removing it clears Owner, which lets it be added elsewhere.
    /// </summary>
    protected override void OnItemChanged(CollectionChangedArgs e) { IpAddressRange v = (e.GetValue() as IpAddressRange); if (e.GetAction() == CollectionChangeAction.Add) { if (v.Owner != null) throw new System.NotSupportedException(); v.Owner = this; } else if (e.GetAction() == CollectionChangeAction.Remove) { v.Owner = null; } base.OnItemChanged( e); }

    /// <summary>
		/// Adds a <see cref="IpAddressRange"/> to the collection.
		/// </summary>
    public void AddItem(IpAddressRange item) { GetInnerList().Add(item); }

    /// <summary>
    /// Inserts an item into the collection at the specified index.
    /// </summary>
		public void InsertItem(int index, IpAddressRange item) { GetInnerList().Insert(index, item); }

    /// <summary>
    /// Removes the first occurrence of a specific object from the collection.
    /// </summary>
    public void RemoveItem(IpAddressRange item) { GetInnerList().Remove(item); }
		
    /// <summary>
    /// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
    /// </summary>
    public void CopyItemsTo(IpAddressRange[] array, int index) { GetInnerList().CopyTo(array, index); }

    /// <summary>
    /// Determines the index of a specific item in the collection.
    /// </summary>
    public int IndexOfItem(IpAddressRange item) { return GetInnerList().IndexOf(item); }

    /// <summary>
    /// Determines whether the collection contains a specific element.
    /// </summary>
    public bool ContainsItem(IpAddressRange item) { return GetInnerList().Contains(item); }

  
}
