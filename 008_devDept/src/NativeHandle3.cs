/*
 * Value type around an IntPtr that converts implicitly to and from int, long, IntPtr and void*, so
 * one value can be passed wherever any of these is expected. Arithmetic operators work on the
 * 64-bit form and wrap the result in a new handle. Equality and hashing compare only the wrapped
 * pointer.
 */
using System;
using System.Globalization;

internal struct NativeHandle3 : System.IEquatable<NativeHandle3>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.IntPtr value;

    public NativeHandle3(System.IntPtr a)
    {
        value = a;
    }

    /// <summary>
    /// Kept private because only the implicit conversion from void* uses it.
    /// </summary>
    private unsafe NativeHandle3(void* a)
    {
        value = new System.IntPtr(a);
    }

    public NativeHandle3(System.Int32 a)
    {
        value = new System.IntPtr(a);
    }

    /// <summary>
    /// On a 32-bit process, new IntPtr(long) throws OverflowException when the value does not fit.
    /// Every arithmetic operator below builds its result through this constructor, so they can
    /// throw there too.
    /// </summary>
    public NativeHandle3(System.Int64 a)
    {
        value = new System.IntPtr(a);
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly NativeHandle3 Zero = new NativeHandle3(0);

    public override System.String ToString()
    {
        return System.String.Format(System.Globalization.CultureInfo.CurrentCulture, "0x{0}", new object[]
        {
            value
        });
    }

    /// <summary>
    /// A null format falls back to ToString. Otherwise the format goes to IntPtr.ToString, so a
    /// value of 255 with "X8" prints as 0x000000FF.
    /// </summary>
    public System.String ToFormattedString(System.String a)
    {
        if (a == null)
        {
            return ToString();
        }
        return System.String.Format(System.Globalization.CultureInfo.CurrentCulture, "0x{0}", new object[]
        {
            value.ToString(a)
        });
    }

    public override System.Int32 GetHashCode()
    {
        return value.GetHashCode();
    }

    public System.Boolean Equals(NativeHandle3 a)
    {
        return value.Equals(a.value);
    }

    /// <summary>
    /// Null, or a boxed value of any other type, is unequal. A boxed NativeHandle3 is unboxed and
    /// compared by pointer.
    /// </summary>
    public override System.Boolean Equals(object a)
    {
        if (a == null)
        {
            return false;
        }
        if (!(a is NativeHandle3))
        {
            return false;
        }
        return Equals((NativeHandle3)a);
    }

    public static NativeHandle3 operator +(NativeHandle3 a, NativeHandle3 b)
    {
        // Both sides are added as 64-bit integers; for example, 0x1000 plus 0x20 gives 0x1020.
        return new NativeHandle3(a.value.ToInt64() + b.value.ToInt64());
    }

    public static NativeHandle3 operator +(NativeHandle3 a)
    {
        return a;
    }

    public static NativeHandle3 operator -(NativeHandle3 a, NativeHandle3 b)
    {
        return new NativeHandle3(a.value.ToInt64() - b.value.ToInt64());
    }

    public static NativeHandle3 operator -(NativeHandle3 a)
    {
        return new NativeHandle3(-a.value.ToInt64());
    }

    public static NativeHandle3 operator *(System.Int32 a, NativeHandle3 b)
    {
        return new NativeHandle3(a * b.value.ToInt64());
    }

    public static NativeHandle3 operator *(NativeHandle3 a, System.Int32 b)
    {
        return new NativeHandle3(b * a.value.ToInt64());
    }

    public static NativeHandle3 operator /(NativeHandle3 a, System.Int32 b)
    {
        // Integer division truncates toward zero, so 7 / 2 gives 3. A divisor of 0 throws
        // DivideByZeroException.
        return new NativeHandle3(a.value.ToInt64() / (b));
    }

    public static System.Boolean operator ==(NativeHandle3 a, NativeHandle3 b)
    {
        return a.Equals(b);
    }

    public static System.Boolean operator !=(NativeHandle3 a, NativeHandle3 b)
    {
        return !a.Equals(b);
    }

    public static implicit operator System.Int32(NativeHandle3 a)
    {
        // On a 64-bit process, ToInt32 throws OverflowException when the pointer value does not
        // fit in 32 bits.
        return a.value.ToInt32();
    }

    public static implicit operator System.Int64(NativeHandle3 a)
    {
        return a.value.ToInt64();
    }

    public static implicit operator NativeHandle3(System.Int32 a)
    {
        return new NativeHandle3(a);
    }

    public static implicit operator NativeHandle3(System.Int64 a)
    {
        return new NativeHandle3(a);
    }

    public static implicit operator NativeHandle3(System.IntPtr a)
    {
        return new NativeHandle3(a);
    }

    public static implicit operator System.IntPtr(NativeHandle3 a)
    {
        return a.value;
    }

    public static unsafe implicit operator NativeHandle3(void* a)
    {
        return new NativeHandle3(a);
    }

    public static unsafe implicit operator void*(NativeHandle3 a)
    {
        return a.value.ToPointer();
    }
}
