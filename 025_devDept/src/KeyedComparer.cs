/*
 * Orders T0 values by a key taken from each one, comparing the keys with a supplied IComparer<T1>,
 * or with the default comparer for T1 when none is given. Nulls are handled before the key
 * selector runs: two nulls compare equal, and a null sorts before any non-null value.
 */
using System;
using System.Collections.Generic;

internal sealed class KeyedComparer<T0, T1> : IComparer<T0>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly Func<T0, T1> keySelector;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IComparer<T1> comparer;

    public KeyedComparer(Func<T0, T1> a) : this(a, null)
    {
    }

    public KeyedComparer(Func<T0, T1> a, IComparer<T1> b)
    {
        // A null comparer, including the one the single-argument constructor passes, falls back to
        // Comparer<T1>.Default.
        this.comparer = (b ?? Comparer<T1>.Default);
        this.keySelector = a;
    }

    public int Compare(T0 a, T0 b)
    {
        bool bothNull = a == null && b == null;
        int result;
        if (bothNull)
        {
            result = 0;
        }
        else
        {
            bool firstIsNull = a == null;
            if (firstIsNull)
            {
                result = -1;
            }
            else
            {
                bool secondIsNull = b == null;
                if (secondIsNull)
                {
                    result = 1;
                }
                else
                {
                    result = this.comparer.Compare(this.keySelector(a), this.keySelector(b));
                }
            }
        }
        return result;
    }
}
