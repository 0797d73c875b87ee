/*
 * Wraps a bool in a 32-bit int, so the flag takes four bytes in sequential layout. It converts
 * implicitly to and from bool, and its equality, operators and hash all use the stored int.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ztrped.Pxwytm.jz;

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct BooleanFlag : IEquatable<BooleanFlag>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int value;

    public BooleanFlag(bool flag)
    {
        // True is stored as 1 and false as 0, so a default instance holds 0 and reads as false.
        value = flag ? 1 : 0;
    }

    public bool Equals(BooleanFlag other)
    {
        return value == other.value;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        return obj is BooleanFlag && Equals((BooleanFlag)obj);
    }

    public override int GetHashCode()
    {
        // The stored 0 or 1 serves directly as the hash.
        return value;
    }

    public static bool operator ==(BooleanFlag left, BooleanFlag right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(BooleanFlag left, BooleanFlag right)
    {
        return !left.Equals(right);
    }

    public static implicit operator bool(BooleanFlag flag)
    {
        // Any nonzero stored value converts to true, not only 1.
        return flag.value != 0;
    }

    public static implicit operator BooleanFlag(bool flag)
    {
        return new BooleanFlag(flag);
    }

    public override string ToString()
    {
        return string.Format(tf.jbz(1265136701), value != 0);
    }
}
