/*
 * A boolean stored as a four-byte int holding 0 or 1, convertible to and from bool and compared by
 * that int.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

#pragma warning disable CS1591

/// <summary>
/// Sequential layout with Size = 4 keeps the struct four bytes wide, matching its single int field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct BoolFlag : IEquatable<BoolFlag> {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int value;

	public BoolFlag(bool flag) {
		this.value = (flag ? 1 : 0);
	}

	public bool Equals(BoolFlag other) {
		return this.value == other.value;
	}

	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}
		return obj is BoolFlag && Equals((BoolFlag)obj);
	}

	public override int GetHashCode() {
		return this.value;
	}

	public static bool operator ==(BoolFlag left, BoolFlag right) {
		return left.Equals(right);
	}

	public static bool operator !=(BoolFlag left, BoolFlag right) {
		return !left.Equals(right);
	}

	/// <summary>
	/// Any nonzero int reads as true, so a default BoolFlag converts to false.
	/// </summary>
	public static implicit operator bool(BoolFlag flag) {
		return flag.value != 0;
	}

	public static implicit operator BoolFlag(bool flag) {
		return new BoolFlag(flag);
	}

	public override string ToString() {
		// Prints "True" or "False", not the stored integer.
		return string.Format("{0}", this.value != 0);
	}
}
