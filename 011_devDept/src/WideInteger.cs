/// <summary>
/// A signed 128-bit two's complement integer, split into a signed high word and an unsigned low
/// word. It supports equality, ordering, addition, subtraction, negation, conversion to double and
/// a 64-by-64-bit multiply. Ordering compares high as signed and then low as unsigned, which
/// matches two's complement order.
/// </summary>
internal struct WideInteger
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private long high;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ulong low;
    /// <summary>
    /// Sign-extends: a negative value fills the high word with ones.
    /// </summary>
    public WideInteger(long value)
    {
        low = (ulong) value;
        if (value < 0)
        {
            high = -1L;
        }
        else
        {
            high = 0L;
        }
    }
    public WideInteger(long high, ulong low)
    {
        this.low = low;
        this.high = high;
    }
    public WideInteger(WideInteger other)
    {
        high = other.high;
        low = other.low;
    }
    public bool IsNegative()
    {
        return high < 0;
    }
    public static bool operator ==(WideInteger a, WideInteger b)
    {
        if ((object) a == (object) b)
        {
            return true;
        }
        if ((object) a == null || (object) b == null)
        {
            return false;
        }
        return a.high == b.high && a.low == b.low;
    }
    public static bool operator !=(WideInteger a, WideInteger b)
    {
        return !(a == b);
    }
    public override bool Equals(object obj)
    {
        if (obj == null || !(obj is WideInteger))
        {
            return false;
        }
        WideInteger other = (WideInteger) obj;
        return other.high == high && other.low == low;
    }
    public override int GetHashCode()
    {
        return high.GetHashCode() ^ low.GetHashCode();
    }
    public static bool operator >(WideInteger a, WideInteger b)
    {
        if (a.high != b.high)
        {
            return a.high > b.high;
        }
        return a.low > b.low;
    }
    public static bool operator <(WideInteger a, WideInteger b)
    {
        if (a.high != b.high)
        {
            return a.high < b.high;
        }
        return a.low < b.low;
    }
    public static WideInteger operator +(WideInteger a, WideInteger b)
    {
        a.high += b.high;
        a.low += b.low;
        // An unsigned wrap leaves low below b.low, which signals a carry into high; for example, a
        // low of ulong.MaxValue plus 1 wraps to 0.
        if (a.low < b.low)
        {
            a.high++;
        }
        return a;
    }
    public static WideInteger operator -(WideInteger a, WideInteger b)
    {
        return a + -b;
    }
    public static WideInteger operator -(WideInteger a)
    {
        // Negation is ~x + 1 over 128 bits. The +1 carries into high only when low is 0, which
        // gives ~high + 1, that is -high.
        if (a.low == 0)
        {
            return new WideInteger(-a.high, 0uL);
        }
        return new WideInteger(~a.high, ~a.low + 1);
    }
    /// <summary>
    /// 1.8446744073709552E+19 is 2^64, the weight of the high word. A negative value with a nonzero
    /// low word is built from its magnitude and then negated.
    /// </summary>
    public static explicit operator double(WideInteger a)
    {
        if (a.high < 0)
        {
            if (a.low == 0)
            {
                return (double) a.high * 1.8446744073709552E+19;
            }
            return -(~a.low + 1 + ~a.high * 1.8446744073709552E+19);
        }
        return a.low + (double) a.high * 1.8446744073709552E+19;
    }
    /// <summary>
    /// Multiplies the magnitudes from their 32-bit halves and restores the sign at the end. The
    /// middle sum fits in 64 bits because each high half is below 2^31 once magnitudes are taken.
    /// Example: Multiply(-3, 4) builds 12 and negates it to high -1, low 2^64 - 12.
    /// </summary>
    public static WideInteger Multiply(long a, long b)
    {
        bool negative = !((a < 0) == (b < 0));
        if (a < 0)
        {
            a = -a;
        }
        if (b < 0)
        {
            b = -b;
        }
        long aHigh = a >>> 32;
        ulong aLow = (ulong) (a & 4294967295L);
        ulong bHigh = (ulong) (b >>> 32);
        ulong bLow = (ulong) (b & 4294967295L);
        ulong highProduct = (ulong) aHigh * bHigh;
        ulong lowProduct = aLow * bLow;
        ulong middle = (ulong) aHigh * bLow + aLow * bHigh;
        // The upper 32 bits of middle go into high and its lower 32 bits are shifted up into low;
        // a wrap when lowProduct is added raises high by one.
        long high = (long) highProduct + (long) (middle >> 32);
        ulong low = (middle << 32) + lowProduct;
        if (low < lowProduct)
        {
            high++;
        }
        WideInteger result = new WideInteger(high, low);
        if (!negative)
        {
            return result;
        }
        return -result;
    }
}
