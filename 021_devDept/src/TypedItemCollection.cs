using System;
using System.Collections;
using System.Diagnostics;

/// <summary> 
/// Collection of items.
/// </summary>
[Serializable]
internal sealed class TypedItemCollection : EntryListBase {
    public TypedItemCollection() {
    }

    #region Public

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public OperatingSystemInfo this[int index] {
        // Items of another type read back as null.
        get => GetInnerList()[index] as OperatingSystemInfo;
        set => GetInnerList()[index] = value;
    }

    /// <summary>
    /// Adds an element at the end of the collection.
    /// </summary>
    public int AddItem(OperatingSystemInfo value) {
        return GetInnerList().Add(value);
    }

    /// <summary>
    /// Adds the elements of the array collection to the end of the collection.
    /// </summary>
    public void AddItems(OperatingSystemInfo[] array) {
        if (array == null) {
            return;
        }

        // Null entries in the array are added as null items.
        foreach (var t in array) {
            AddItem(t);
        }
    }

    /// <summary>
    /// Adds the given collection to the end of this collection.
    /// </summary>
    public void AddItems(TypedItemCollection collection) {
        if (collection == null) {
            return;
        }

        // Enumerating the argument while adding to this collection fails if both are the same
        // instance.
        foreach (OperatingSystemInfo item in (IEnumerable)collection) {
            AddItem(item);
        }
    }

    /// <summary> 
    /// Inserts an element into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which value should be inserted.</param>
    /// <param name="value">The item to insert into the collection.</param>
    public void InsertItem(int index, OperatingSystemInfo value) {
        GetInnerList().Insert(index, value);
    }

    /// <summary> 
    /// Removes an item from the collection.
    /// </summary>
    /// <param name="item">The item to remove from the collection.</param>
    public void RemoveItem(OperatingSystemInfo item) {
        GetInnerList().Remove(item);
    }

    /// <summary>
    /// Copies the entire collection to a compatible one-dimensional
    /// System.Array, starting at the specified index of the target array.
    /// </summary>
    /// <param name="array">
    /// The one-dimensional Array that is the destination of the elements copied from the collection. The Array must
    /// have zero-based indexing.
    /// </param>
    /// <param name="index">The zero-based index in array at which copying begins.</param>
    public void CopyItems(OperatingSystemInfo[] array, int index) {
        GetInnerList().CopyTo(array, index);
    }

    /// <summary> 
    /// Searches for the specified item and returns the zero-based
    /// index of the first occurrence within the collection.
    /// </summary>
    /// <param name="value">The item to locate.</param>
    /// <returns>The zero-based index of the first occurrence of value within the list.</returns>
    public int IndexOfItem(OperatingSystemInfo value) {
        // Uses the items' own equality; there is no case or custom matching here.
        return GetInnerList().IndexOf(value);
    }

    /// <summary>
    /// Returns true if the collection contains the item, false otherwise.
    /// </summary>
    /// <param name="value">Item to search for.</param>
    public bool ContainsItem(OperatingSystemInfo value) {
        return GetInnerList().Contains(value);
    }

    #endregion
}
