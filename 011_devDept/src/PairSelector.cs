/// <summary>
/// Holds two ints and a flag; SelectOther returns first unless it equals the value, else second.
/// </summary>
internal sealed class PairSelector
{
    public int first;
    public int second;
    public bool isSelected;

    public PairSelector()
    {
    }

    public int SelectOther(int value)
    {
        if (this.first != value)
        {
            return this.first;
        }
        return this.second;
    }
}
