/// <summary>
/// Base class carrying a settable integer index that reads -1 until SetIndex is called.
/// </summary>
internal abstract class IndexHolder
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
