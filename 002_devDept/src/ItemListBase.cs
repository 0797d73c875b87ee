using System.Collections;
using System.ComponentModel;

/// <summary>
/// Base of the licence collections: a list whose additions, removals and replacements go through
/// OnItemChanged before they are made, so a subclass can check or tie up each item (and throw to
/// refuse it); the base then tells the handlers added with AddChangedHandler. Subclasses reach the
/// list through GetInnerList, whose changes pass through the same hook.
/// </summary>
internal abstract class ItemListBase : CollectionBase
{
    private ResultEventHandler changed;

    public void AddChangedHandler(ResultEventHandler handler)
    {
        changed += handler;
    }

    public void RemoveChangedHandler(ResultEventHandler handler)
    {
        changed -= handler;
    }

    protected IList GetInnerList()
    {
        return List;
    }

    protected virtual void OnItemChanged(CollectionChangedArgs e)
    {
        changed?.Invoke(this, e);
    }

    /// <summary>
    /// Clears what a subclass derives from its items; deserialized tells that the items were just read.
    /// </summary>
    protected virtual void Reset(bool deserialized)
    {
    }

    protected override void OnInsert(int index, object value)
    {
        OnItemChanged(new CollectionChangedArgs(CollectionChangeAction.Add, value));
    }

    protected override void OnRemove(int index, object value)
    {
        OnItemChanged(new CollectionChangedArgs(CollectionChangeAction.Remove, value));
    }

    protected override void OnSet(int index, object oldValue, object newValue)
    {
        OnItemChanged(new CollectionChangedArgs(CollectionChangeAction.Remove, oldValue));
        OnItemChanged(new CollectionChangedArgs(CollectionChangeAction.Add, newValue));
    }

    protected override void OnClear()
    {
        foreach (object item in InnerList)
        {
            OnItemChanged(new CollectionChangedArgs(CollectionChangeAction.Remove, item));
        }
    }
}
