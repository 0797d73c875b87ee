/*
 * Sorts bundles by their context's pnd value, largest first.
 */
using System.Collections.Generic;

internal sealed class PendingTimeComparer : IComparer<ReferenceBundle>
{
    public int Compare(ReferenceBundle a, ReferenceBundle b)
    {
        // Subtracts a from b to get descending order; with a = 5 and b = 9 the difference is 4,
        // giving 1, so a sorts after b.
        long difference = b.Context.pnd - a.Context.pnd;
        bool isPositive = difference > 0L;

        int result;
        if (isPositive)
        {
            result = 1;
        }
        else
        {
            bool isNegative = difference < 0L;
            if (isNegative)
            {
                result = -1;
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }
}
