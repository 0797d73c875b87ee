/*
 * Three values fixed at construction are compared member by member with each type's default
 * equality comparer. They are hashed by combining the three member hashes in order, and formatted
 * through one resource format string with three arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable group of three values with value equality.
/// </summary>
internal sealed class Triple<T0, T1, T2>
{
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

    public T0 GetFirst()
    {
        return first;
    }

    public T1 GetSecond()
    {
        return second;
    }

    public T2 GetThird()
    {
        return third;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        Triple<T0, T1, T2> other = obj as Triple<T0, T1, T2>;
        // A null argument or an object of another type gives false. Equal references return true
        // before any member is compared, and null members compare equal to null members.
        return ReferenceEquals(this, other) || other != null
            && EqualityComparer<T0>.Default.Equals(first, other.first)
            && EqualityComparer<T1>.Default.Equals(second, other.second)
            && EqualityComparer<T2>.Default.Equals(third, other.third);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The multipliers mix the three hashes in order, so equal triples always hash alike, while
        // swapping values between members usually changes the hash.
        return ((-97364327 + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(third);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string format = StringResources.GetString(923164612);
        object[] values = new object[3];
        // Null members are passed as null, which string.Format renders as empty text.
        values[0] = first != null ? first.ToString() : null;
        values[1] = second != null ? second.ToString() : null;
        values[2] = third != null ? third.ToString() : null;
        return string.Format((IFormatProvider)null, format, values);
    }
}
