/*
 * Immutable holder of three values that compares by value. Equals and GetHashCode use the default
 * equality comparer of each element type, so two triples are equal exactly when all three elements
 * are.
 */
using System;

/// <summary>
/// Immutable triple of values.
/// </summary>
/// <typeparam name="T0">The type of the first element.</typeparam>
/// <typeparam name="T1">The type of the second element.</typeparam>
/// <typeparam name="T2">The type of the third element.</typeparam>
internal sealed class Triple<T0, T1, T2>
{
    /// <summary>
    /// The fields are hidden from the debugger's variable view.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T2 third;

    [global::System.Diagnostics.DebuggerHidden]
    public Triple(T0 item1, T1 item2, T2 item3)
    {
        this.first = item1;
        this.second = item2;
        this.third = item3;
    }

    public T0 GetFirst()
    {
        return this.first;
    }
    public T1 GetSecond()
    {
        return this.second;
    }
    public T2 GetThird()
    {
        return this.third;
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override bool Equals(global::System.Object obj)
    {
        // The cast yields null for null or for any other type, so those compare unequal; because
        // the class is sealed, no derived type can match.
        Triple<T0, T1, T2> tuple = obj as Triple<T0, T1, T2>;
        return tuple != null
            && (global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, tuple.first))
            && (global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, tuple.second))
            && (global::System.Collections.Generic.EqualityComparer<T2>.Default.Equals(this.third, tuple.third));
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Hashes are folded in order, multiplying the running value before each addition, so the
        // same values in another order usually hash differently.
        return ((((-97364327
            + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295)
            + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second)) * -1521134295)
            + global::System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(this.third);
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Null elements pass null to the format, which string.Format renders as empty text.
        return string.Format(null, StringResolver.Lookup(966135251), (this.first?.ToString()), (this.second?.ToString()), (this.third?.ToString()));
    }
}
