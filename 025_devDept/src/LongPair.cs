/// <summary>
/// Holds two longs compared by value. The double constructor truncates each value toward zero, so
/// (2.9, -2.9) becomes (2, -2).
/// </summary>
struct LongPair {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public long firstValue;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public long secondValue;
	public LongPair(long first, long second) {
		firstValue = first;
		secondValue = second;
	}
	public LongPair(double first, double second) {
		firstValue = (long)first;
		secondValue = (long)second;
	}
	public LongPair(LongPair other) {
		firstValue = other.firstValue;
		secondValue = other.secondValue;
	}
	public static bool operator ==(LongPair a, LongPair b) {
		return a.firstValue == b.firstValue && a.secondValue == b.secondValue;
	}
	public static bool operator !=(LongPair a, LongPair b) {
		return a.firstValue != b.firstValue || !(a.secondValue == b.secondValue);
	}
	/// <summary>
	/// Only a boxed LongPair can be equal; null and other types give false.
	/// </summary>
	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}
		if (obj is LongPair) {
			LongPair other = (LongPair)obj;
			return firstValue == other.firstValue && secondValue == other.secondValue;
		}
		return false;
	}
	/// <summary>
	/// Delegates to ValueType's default hash.
	/// </summary>
	public override int GetHashCode() {
		return base.GetHashCode();
	}
}
