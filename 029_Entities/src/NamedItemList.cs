/// <summary>
/// A list of items that can be looked up by key.
/// </summary>
[System.Serializable()]
internal sealed class NamedItemList : ItemCollectionBase
{
    public NamedItemList()
    {
    }

    /// <summary>
    /// Gets or sets the item at the specified index.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("IndexerStringD")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public EyeshotObject this[int index]
    {
        // An entry that is not an EyeshotObject reads back as null instead of throwing.
        get { return this.GetItems()[index] as EyeshotObject; }
        set { this.GetItems()[index] = value; }
    }

    /// <summary>
    /// Gets the item with the specified key.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("IndexerStringKeyD")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public EyeshotObject this[string key]
    {
        get
        {
            // Lookup compares the 32-bit FNV hash of the key with each item's stored key, not the
            // key text. Two different keys with the same hash find the same item.
            int hash = Hashing.ComputeFnv32(key);
            // A linear scan over all items; the first match in list order wins when several items
            // share a key.
            foreach (EyeshotObject value in this)
            {
                // A null entry in the list would throw here, since GetKey is called on every
                // element until a match.
                if (value.GetKey() == hash)
                   return value;
            }
            // A missing key returns null rather than throwing.
            return null;
        }
    }
    /// <summary>
    /// Adds an item to the <see cref="NamedItemList"/>.
    /// </summary>
    /// <param name="value">The object to add to the <see cref="NamedItemList"/>.</param>
    public int AddNamedItem(EyeshotObject value)
    {
        return this.GetItems().Add(value);
    }

    /// <summary>
    /// Adds the elements of an array to the end of the <see cref="NamedItemList"/>.
    /// </summary>
    /// <param name="values">The items to add to the NamedItemList.</param>
    public void AddRange(EyeshotObject[] values)
    {
        // A null array adds nothing; null elements inside the array are still added.
        if (values == null)
            return;

        foreach (EyeshotObject value in values)
            AddNamedItem(value);
    }
    /// <summary>
    /// Adds the elements of another list to the end of the <see cref="NamedItemList"/>.
    /// </summary>
    /// <param name="values">The items to add to the NamedItemList.</param>
    public void AddRange(NamedItemList values)
    {
        // A null list adds nothing.
        if (values == null)
            return;

        foreach (EyeshotObject value in values)
            AddNamedItem(value);
    }


    /// <summary>
    /// Inserts an item to the <see cref="NamedItemList"/> at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which value should be inserted.</param>
    /// <param name="value">The object to insert into the <see cref="NamedItemList"/>.</param>
    public void InsertAt(int index, EyeshotObject value)
    {
        this.GetItems().Insert(index, value);
    }


    /// <summary>
    /// Removes the specified item from the <see cref="NamedItemList"/>.
    /// </summary>
    /// <param name="value">The object to remove from the <see cref="NamedItemList"/>.</param>
    public void RemoveItem(EyeshotObject value)
    {
        this.GetItems().Remove(value);
    }

    /// <summary>
    /// Copies the elements of the <see cref="NamedItemList"/> to an array, starting at a particular array index.
    /// </summary>
    /// <param name="array">The one-dimensional array that is the destination of the elements copied from the NamedItemList.</param>
    /// <param name="index">The zero-based index in the destination array at which copying begins.</param>
    public void CopyItemsTo(EyeshotObject[] array, int index)
    {
        this.GetItems().CopyTo(array, index);
    }


    /// <summary>
    /// Determines the index of a specific item in the <see cref="NamedItemList"/>.
    /// </summary>
    /// <param name="value">The object to locate in the <see cref="NamedItemList"/>.</param>
    /// <returns>The index of value if found in the list; otherwise, -1.</returns>
    public int IndexOfItem(EyeshotObject value)
    {
        return this.GetItems().IndexOf(value);
    }


    /// <summary>
    /// Determines whether the <see cref="NamedItemList"/> contains a specific value.
    /// </summary>
    /// <param name="value">The object to locate in the <see cref="NamedItemList"/>.</param>
    /// <returns>true if the Object is found in the <see cref="NamedItemList"/>; otherwise, false.</returns>
    public bool ContainsItem(EyeshotObject value)
    {
        return this.GetItems().Contains(value);
    }
}
