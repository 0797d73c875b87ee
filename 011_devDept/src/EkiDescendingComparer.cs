/*
 * Sorts NodeBounds by X in descending order: the larger X compares as smaller, and equal X values
 * give 0.
 */
using System.Collections.Generic;

internal sealed class EkiDescendingComparer : IComparer<NodeBounds>
{
    public EkiDescendingComparer()
    {
    }
    public int Compare(NodeBounds left, NodeBounds right)
    {
        if (left.X < right.X)
        {
            return 1;
        }
        if (left.X > right.X)
        {
            return -1;
        }
        return 0;
    }
}
