/// <summary>
/// Stores a signed 128-bit two's-complement integer as a signed high word and an unsigned low word.
/// Arithmetic works word by word and detects carries by unsigned wraparound. Multiply builds the
/// full product of two longs from their 32-bit halves.
/// </summary>
struct WideInteger {
	public WideInteger(long value) {
		low = (ulong)value;
		if (value < 0L) {
			high = -1L;
		} else {
			high = 0L;
		}
	}
	public WideInteger(long highPart, ulong lowPart) {
		low = lowPart;
		high = highPart;
	}
	public WideInteger(WideInteger other) {
		high = other.high;
		low = other.low;
	}
	public bool IsNegative() {
		return high < 0L;
	}
	public static bool operator ==(WideInteger a, WideInteger b) {
		if ((object)a == (object)b) {
			return true;
		}
		if ((object)a == null || (object)b == null) {
			return false;
		}
		return a.high == b.high && a.low == b.low;
	}
	public static bool operator !=(WideInteger a, WideInteger b) {
		return !(a == b);
	}
	public override bool Equals(object obj) {
		if (obj == null || !(obj is WideInteger)) {
			return false;
		}
		WideInteger other = (WideInteger)obj;
		return other.high == high && other.low == low;
	}
	public override int GetHashCode() {
		return high.GetHashCode() ^ low.GetHashCode();
	}
	/// <summary>
	/// High words compare as signed and low words as unsigned, which matches two's-complement
	/// order.
	/// </summary>
	public static bool operator >(WideInteger a, WideInteger b) {
		if (a.high != b.high) {
			return a.high > b.high;
		}
		return a.low > b.low;
	}
	public static bool operator <(WideInteger a, WideInteger b) {
		if (a.high != b.high) {
			return a.high < b.high;
		}
		return a.low < b.low;
	}
	/// <summary>
	/// After an unsigned add, the sum is smaller than an addend exactly when it wrapped, and then 1
	/// is carried. For example, all-ones plus 1 gives low 0 and high + 1.
	/// </summary>
	public static WideInteger operator +(WideInteger a, WideInteger b) {
		a.high += b.high;
		a.low += b.low;
		if (a.low < b.low) {
			a.high++;
		}
		return a;
	}
	public static WideInteger operator -(WideInteger a, WideInteger b) {
		return a + -b;
	}
	public static WideInteger operator -(WideInteger a) {
		// Two's complement is ~x + 1. A zero low word would carry into the high word, which
		// reduces to negating high.
		if (a.low == 0ul) {
			return new WideInteger(-a.high, 0ul);
		}
		return new WideInteger(~a.high, ~a.low + 1ul);
	}
	public static explicit operator double(WideInteger a) {
		if (a.high < 0L) {
			if (a.low == 0ul) {
				return a.high * 1.8446744073709552E+19;
			}
			return -(double)(~a.low + 1ul + ~a.high * 1.8446744073709552E+19);
		}
		return (double)(a.low + a.high * 1.8446744073709552E+19);
	}
	/// <summary>
	/// Signs are removed first and reapplied by negation at the end. Example: a = b = 2^32 each
	/// split into high 1 and low 0, giving highProduct 1, no cross term, and a result of high 1,
	/// low 0.
	/// </summary>
	public static WideInteger Multiply(long a, long b) {
		bool negative = !(a < 0L == b < 0L);
		if (a < 0L) {
			a = -a;
		}
		if (b < 0L) {
			b = -b;
		}
		long aHigh = (long)((ulong)a >> 32);
		long resultHigh;
		ulong aLow = (ulong)(a & 4294967295L);
		ulong bHigh = (ulong)b >> 32;
		ulong bLow = (ulong)(b & 4294967295L);
		ulong lowProduct;
		ulong crossProduct;
		ulong highProduct = (ulong)aHigh * bHigh;
		lowProduct = aLow * bLow;
		crossProduct = (ulong)aHigh * bLow + aLow * bHigh;
		resultHigh = (long)highProduct + (long)(crossProduct >> 32);
		// The low 32 bits of the cross term shift into the upper half of the low word; a wrap
		// there carries 1 into resultHigh.
		ulong resultLow = (crossProduct << 32) + lowProduct;
		if (resultLow < lowProduct) {
			resultHigh += 1L;
		}
		WideInteger result = new WideInteger(resultHigh, resultLow);
		if (!negative) {
			return result;
		}
		return -result;
	}
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] long high;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] ulong low;
}
