using System.Runtime.InteropServices;
/// <summary>
/// Each flag is a 32-bit int holding 0 or 1, packed on 4 bytes, so the struct is four ints in
/// declaration order.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
internal struct BoolFlags4 : System.IEquatable<BoolFlags4>, System.IFormattable {
	internal int firstBit;
	internal int secondBit;
	internal int thirdBit;
	internal int fourthBit;
	public BoolFlags4(bool value) {
		firstBit = value ? 1 : 0;
		secondBit = value ? 1 : 0;
		thirdBit = value ? 1 : 0;
		fourthBit = value ? 1 : 0;
	}
	public BoolFlags4(bool first, bool second, bool third, bool fourth) {
		firstBit = first ? 1 : 0;
		secondBit = second ? 1 : 0;
		thirdBit = third ? 1 : 0;
		fourthBit = fourth ? 1 : 0;
	}
	/// <summary>
	/// values must be non-null and hold exactly 4 entries; the implicit conversion from bool[]
	/// throws the same way.
	/// </summary>
	public BoolFlags4(bool[] values) {
		if (values == null) {
			throw new System.ArgumentNullException(StringTable.GetString(873905091));
		}
		if (values.Length != 4) {
			throw new System.ArgumentOutOfRangeException(StringTable.GetString(873905102), StringTable.GetString(873904181));
		}
		firstBit = values[0] ? 1 : 0;
		secondBit = values[1] ? 1 : 0;
		thirdBit = values[2] ? 1 : 0;
		fourthBit = values[3] ? 1 : 0;
	}
	public static readonly int SizeInBytes = NativeMemory.SizeOf<BoolFlags4>();
	public static readonly BoolFlags4 Empty = default;
	public static readonly BoolFlags4 First = new BoolFlags4(true, false, false, false);
	public static readonly BoolFlags4 Second = new BoolFlags4(false, true, false, false);
	public static readonly BoolFlags4 Third = new BoolFlags4(false, false, true, false);
	public static readonly BoolFlags4 Fourth = new BoolFlags4(false, false, false, true);
	public static readonly BoolFlags4 All = new BoolFlags4(true, true, true, true);
	public bool GetFirst() {
		return firstBit != 0;
	}
	public void SetFirst(bool value) {
		firstBit = value ? 1 : 0;
	}
	public bool GetSecond() {
		return secondBit != 0;
	}
	public void SetSecond(bool value) {
		secondBit = value ? 1 : 0;
	}
	public bool GetThird() {
		return thirdBit != 0;
	}
	public void SetThird(bool value) {
		thirdBit = value ? 1 : 0;
	}
	public bool GetFourth() {
		return fourthBit != 0;
	}
	public void SetFourth(bool value) {
		fourthBit = value ? 1 : 0;
	}
	[global::System.Runtime.CompilerServices.IndexerName("Item")]
	public bool this[int index] {
		get {
			switch (index) {
				case 0: {
					return GetFirst();
				}
				case 1: {
					return GetSecond();
				}
				case 2: {
					return GetThird();
				}
				case 3: {
					return GetFourth();
				}
				default: {
					throw new System.ArgumentOutOfRangeException(StringTable.GetString(873904244), StringTable.GetString(873904227));
				}
			}
		}
		set {
			switch (index) {
				case 0: {
					SetFirst(value);
					break;
				}
				case 1: {
					SetSecond(value);
					break;
				}
				case 2: {
					SetThird(value);
					break;
				}
				case 3: {
					SetFourth(value);
					break;
				}
				default: {
					throw new System.ArgumentOutOfRangeException(StringTable.GetString(873904311), StringTable.GetString(873904227));
				}
			}
		}
	}
	public bool[] ToBoolArray() {
		return new bool[] {
			GetFirst(),
			GetSecond(),
			GetThird(),
			GetFourth()
		};
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(BoolFlags4 left, BoolFlags4 right) {
		return left.EqualsFlags(ref right);
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(BoolFlags4 left, BoolFlags4 right) {
		return !left.EqualsFlags(ref right);
	}
	public override string ToString() {
		return global::System.String.Format(global::System.Globalization.CultureInfo.CurrentCulture, StringTable.GetString(873904290), GetFirst(), GetSecond(), GetThird(), GetFourth());
	}
	public string ToString(string format, global::System.IFormatProvider formatProvider) {
		return global::System.String.Format(formatProvider, format ?? StringTable.GetString(873904290), GetFirst(), GetSecond(), GetThird(), GetFourth());
	}
	/// <summary>
	/// Uses the stored ints directly. For All: ((1*397^1)*397^1)*397^1 = 62413560.
	/// </summary>
	public override int GetHashCode() {
		return ((firstBit * 397 ^ secondBit) * 397 ^ thirdBit) * 397 ^ fourthBit;
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public bool EqualsFlags(ref BoolFlags4 other) {
		return other.GetFirst() == GetFirst() && other.GetSecond() == GetSecond() && other.GetThird() == GetThird() && other.GetFourth() == GetFourth();
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public bool Equals(BoolFlags4 other) {
		return EqualsFlags(ref other);
	}
	public override bool Equals(object obj) {
		if (!(obj is BoolFlags4)) {
			return false;
		}
		BoolFlags4 other = (BoolFlags4)obj;
		return EqualsFlags(ref other);
	}
	public static implicit operator BoolFlags4(bool[] values) {
		return new BoolFlags4(values);
	}
	public static implicit operator bool[](BoolFlags4 value) {
		return value.ToBoolArray();
	}
	/// <summary>
	/// Reinterprets the raw bytes in place, which is only meaningful while Rectangle2 has the same
	/// size as four ints.
	/// </summary>
	public static unsafe implicit operator Rectangle2(BoolFlags4 value) {
		return *(Rectangle2*)&value;
	}
	/// <summary>
	/// Reinterprets the raw bytes in place, which is only meaningful while Rectangle2 has the same
	/// size as four ints.
	/// </summary>
	public static unsafe implicit operator BoolFlags4(Rectangle2 value) {
		return *(BoolFlags4*)&value;
	}
}
