using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Triple<T0, T1, T2>
{
    /// <summary>
    /// Fields are hidden from the debugger so only the accessors show.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 third;

    [DebuggerHidden]
    public Triple(T0 first, T1 second, T2 third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }

    public T0 GetFirst() => this.first;

    public T1 GetSecond() => this.second;

    public T2 GetThird() => this.third;

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        Triple<T0, T1, T2> other = obj as Triple<T0, T1, T2>;
        // Equality needs the exact same closed generic type, since `as` yields null for any other
        // type. Each field is compared with its type's default comparer.
        return other != null && EqualityComparer<T0>.Default.Equals(this.first, other.first) && (EqualityComparer<T1>.Default.Equals(this.second, other.second) && EqualityComparer<T2>.Default.Equals(this.third, other.third));
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Classic multiply-and-add combine of the three component hashes. C# arithmetic is
        // unchecked by default, so overflow wraps rather than throwing. Null components hash
        // through the default comparer, so null fields are allowed.
        return ((-97364327 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.second)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.third);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Null components are passed as null strings, which string.Format prints as empty text.
        return string.Format((IFormatProvider) null, StringTable.GetString(-908940537), (object) this.first?.ToString(), (object) this.second?.ToString(), (object) this.third?.ToString());
    }
}

