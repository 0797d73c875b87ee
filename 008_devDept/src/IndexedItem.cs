/// <summary>
/// Base type holding an integer index, which reads -1 until SetIndex assigns a value; no range is
/// checked.
/// </summary>
internal abstract class IndexedItem
{
    private int index = -1;

    protected IndexedItem()
    {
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
