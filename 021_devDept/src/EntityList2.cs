/// <summary>
/// Typed view over the untyped list returned by wsx() from the base class, storing TextBlock items
/// as objects and casting them back on read. Every method forwards to that one list, so all changes
/// go straight to shared base state.
/// </summary>
internal sealed class EntityList2 : EntryListBase
{
    #region Constructors

    public EntityList2()
    { }

    #endregion Constructors

    #region Indexer

    /// <summary>
    /// Gets or sets the element at the specified index.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("wxf")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TextBlock this[int index]
    {
        // The as cast returns null for a stored item that is not a TextBlock instead of throwing.
        get { return this.wsx()[index] as TextBlock; }
        set { this.wsx()[index] = ((object)value); }
    }
    #endregion Indexer

    #region Methods

    public int AppendEntity(TextBlock type)
    {
        // Returns the position at which the item was added.
        return this.wsx().Add(((object)type));
    }


    /// <summary>
    /// A null array is ignored; null elements inside it are appended as they are.
    /// </summary>
    public void AppendArray(TextBlock[] array)
    {
        if (array != null)
        {
            foreach (TextBlock tmp in array)
            {
                this.AppendEntity(tmp);
            }
        }
    }

    public void AppendCollection(EntityList2 c)
    {
        if (c != null)
        {
            // foreach with an explicit TextBlock type casts each item, so an item of another type
            // throws InvalidCastException here.
            foreach (TextBlock obj in (System.Collections.IEnumerable)c)
            {
                this.AppendEntity(obj);
            }
        }
    }

    public void InsertEntity(int index, TextBlock type)
    {
        this.wsx().Insert(index, ((object)type));
    }

    public void RemoveEntity(TextBlock type)
    {
        // Removes only the first matching item; nothing happens when there is no match.
        this.wsx().Remove(((object)type));
    }

    public void CopyEntitiesTo(TextBlock[] array, int index)
    {
        this.wsx().CopyTo(array, index);
    }

    public int IndexOfEntity(TextBlock type)
    {
        return this.wsx().IndexOf(((object)type));
    }

    public bool ContainsEntity(TextBlock type)
    {
        return this.wsx().Contains(((object)type));
    }

    #endregion Methods
}
