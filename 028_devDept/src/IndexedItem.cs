/// <summary>
/// Base holding an index, -1 until SetIndex assigns any value.
/// </summary>
internal abstract class IndexedItem
{
    private int index = -1;

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int value)
    {
        index = value;
    }
}
