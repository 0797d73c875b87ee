/*
 * A 4-byte integer-backed boolean for native interop that converts implicitly to and from bool,
 * storing true as 1.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct NativeBool : IEquatable<NativeBool>
{
    private readonly int value;

    public NativeBool(bool value)
    {
        this.value = value ? 1 : 0;
    }

    /// <summary>
    /// Compares the raw integers, so stored values 1 and 2 are unequal even though both convert to
    /// true.
    /// </summary>
    public bool Equals(NativeBool other)
    {
        return value == other.value;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        return obj is NativeBool && Equals((NativeBool)obj);
    }

    public override int GetHashCode()
    {
        return value;
    }

    public static bool operator ==(NativeBool left, NativeBool right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(NativeBool left, NativeBool right)
    {
        return !left.Equals(right);
    }

    /// <summary>
    /// Any nonzero value counts as true.
    /// </summary>
    public static implicit operator bool(NativeBool nativeBool)
    {
        return nativeBool.value != 0;
    }

    public static implicit operator NativeBool(bool value)
    {
        return new NativeBool(value);
    }

    public override string ToString()
    {
        return string.Format(StringTable.lha(873898711), new object[] { value != 0 });
    }
}
