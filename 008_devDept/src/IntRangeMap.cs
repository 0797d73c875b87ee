/*
 * Maps an inclusive integer range onto a run that begins at target and keeps each value's offset
 * from start. With start 10, stop 20 and target 100, TryMap(15) gives 105, while any value outside
 * the range returns false with the output set to 0.
 */
using System;
using System.Diagnostics;

internal struct IntRangeMap
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int start;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int stop;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int target;

    public IntRangeMap(int a, int b, int c)
    {
        // A one-value range (a == b) is allowed; only a reversed range throws.
        if (b < a) throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984648319), ResourceStrings.GetString(984648304) + string.Format(ResourceStrings.GetString(984648230), a, b, c));
        this.start = a;
        this.stop = b;
        this.target = c;
    }

    public bool InRange(int a)
    {
        return start <= a && a <= stop;
    }

    public bool TryMap(int a, out int b)
    {
        b = 0;
        if (InRange(a))
        {
            b = target + (a - start);
            return true;
        }
        return false;
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984648444), target, start, stop);
    }
}
