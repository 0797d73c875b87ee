/// <summary>
/// Sorts atv items by rgc.esa from largest to smallest: Compare returns the sign of y's value minus
/// x's, so the item with the larger value comes first.
/// </summary>
internal sealed class DescendingLengthComparer : System.Collections.Generic.IComparer<atv>
{
    public DescendingLengthComparer()
    {
    }
    public int Compare(atv x, atv y)
    {
        long difference = y.rgc.esa - x.rgc.esa;
        {
            if (difference > 0L)
            {
                return 1;
            }
            else if (difference < 0L)
            {
                return -1;
            }
        }

        return 0;
    }
}
