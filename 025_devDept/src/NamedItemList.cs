using System;


#region PropertyCollection class

/// <summary>
/// Strongly typed collection of named items.
/// </summary>
[Serializable]
internal sealed class NamedItemList : ContainerBase
{
	#region Constructors

	/// <summary>
	/// Constructor
	/// </summary>
	public NamedItemList()
		 : base()
	{
	}

	#endregion
	#region Properties

	/// <summary>
	/// Gets an item of this collection.
	/// </summary>
	public NamedItem this[int index]
	{
		get
		{
			// An element that is not a NamedItem comes back as null.
			return AsList()[index] as NamedItem;
		}
		set
		{
			AsList()[index] = value;
		}
	}

    /// <summary>
    /// Gets an item from its name.
    /// </summary>
    public NamedItem this[string indexerName]
    {
        get
        {
            foreach (NamedItem item in this)
            {
                // Names are compared ignoring case, and the first match in list order wins, so
                // with duplicate names later items cannot be reached by name.
                if (string.Compare(item.GetName(), indexerName, true) == 0)
                    return item;
            }

            // A name with no match gives null rather than throwing.
            return null;
        }  
    }

    #endregion

    #region CollectionBase overrides

		/// <summary>
	/// Adds the specified object.
	/// </summary>
	public void Add6(NamedItem value)
	{
		AsList().Add(value);
	}

	/// <summary>
	/// Inserts the specified object.
	/// </summary>
	public void Insert5(int index, NamedItem value)
	{
		AsList().Insert(index, value);
	}
	
	/// <summary>
	/// Removes the specified object.
	/// </summary>
	public void Remove5(NamedItem value)
	{
		AsList().Remove(value);
	}
	
	/// <summary>
	/// Copies the collection starting the copy at the desired index.
	/// </summary>
	public void CopyTo5(NamedItem[] value, int index)
	{
		AsList().CopyTo(value, index);
	}
	
	/// <summary>
	/// Gets the index for the specified object.
	/// </summary>
	public int IndexOf5(NamedItem value)
	{
		return AsList().IndexOf(value);
	}
	
	/// <summary>
	/// Checks if the collection contains the specified object.
	/// </summary>
	public bool Contains5(NamedItem value)
	{
		return AsList().Contains(value);
	}

	#endregion
	
}
#endregion
