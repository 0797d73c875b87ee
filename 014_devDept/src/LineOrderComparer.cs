/*
 * Orders ScreenLineSegment values ascending by SortPrimary, then by SortSecondary.
 */
using System.Collections.Generic;

internal sealed class LineOrderComparer : IComparer<ScreenLineSegment>
{
    public LineOrderComparer()
    {
    }

    public int Compare(ScreenLineSegment x, ScreenLineSegment y)
    {
        if (x.SortPrimary < y.SortPrimary)
        {
            return -1;
        }
        if (x.SortPrimary > y.SortPrimary)
        {
            return 1;
        }
        // Ties on SortPrimary fall back to SortSecondary, so (2,5) sorts before (2,7), and an
        // equal pair returns 0.
        if (x.SortSecondary < y.SortSecondary)
        {
            return -1;
        }
        if (x.SortSecondary > y.SortSecondary)
        {
            return 1;
        }
        return 0;
    }
}
