/// <summary>
/// Index starts at -1 until SetIndex assigns one.
/// </summary>
internal abstract class IndexedItem
{
    private int index = -1;

    protected IndexedItem()
    {
    }

    public int GetIndex() => this.index;

    public void SetIndex(int value) => this.index = value;
}
