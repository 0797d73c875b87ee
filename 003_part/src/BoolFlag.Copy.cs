/*
 * Wraps a bool in a struct the size of one int that stores 1 or 0, compares and hashes by that
 * int, and converts implicitly to and from bool.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout with Size = 4 keeps the struct exactly as wide as its single int field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct BoolFlag : System.IEquatable<BoolFlag>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int value;

    public BoolFlag(bool a)
    {
        // Storing only 1 or 0 lets Equals and GetHashCode use the raw int.
        value = a ? 1 : 0;
    }

    public bool Equals(BoolFlag a)
    {
        return value == a.value;
    }

    public override bool Equals(object? a)
    {
        if (a == null) {
            return false;
        }

        return a is BoolFlag other && Equals(other);
    }

    public override int GetHashCode()
    {
        return value;
    }

    public static bool operator ==(BoolFlag a, BoolFlag b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(BoolFlag a, BoolFlag b)
    {
        return !a.Equals(b);
    }

    public static implicit operator bool(BoolFlag a)
    {
        // Any nonzero value reads as true, not just 1.
        return a.value != 0;
    }

    public static implicit operator BoolFlag(bool a)
    {
        return new BoolFlag(a);
    }

    public override string ToString()
    {
        // The format string comes from ResourceStrings.npo and receives the bool, not the raw int.
        return string.Format(ResourceStrings.npo(-299314043), new object[] { value != 0 });
    }
}
