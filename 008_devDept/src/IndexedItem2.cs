/*
 * Mutable value pair of a NativeElement and an int index. Being a struct, it is copied on
 * assignment, so calling a setter on a copy, such as one read from a list indexer, leaves the
 * original unchanged.
 */
using System.Diagnostics;
internal struct IndexedItem2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private NativeElement item;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int index;

    public IndexedItem2(NativeElement item, int index)
    {
        this.item = item;
        this.index = index;
    }

    public NativeElement GetItem()
    {
        return item;
    }

    public void SetItem(NativeElement value)
    {
        item = value;
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int value)
    {
        index = value;
    }
}
