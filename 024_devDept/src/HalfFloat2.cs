/*
 * Holds a pair of HalfFloat components, with constructors from halves, floats, raw ushorts or one
 * value for both, component-wise equality, and implicit conversions to and from Float4Block.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal struct HalfFloat2 : IEquatable<HalfFloat2>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public HalfFloat X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public HalfFloat Y;

	public HalfFloat2(HalfFloat x, HalfFloat y)
	{
		X = x;
		Y = y;
	}

	public HalfFloat2(float x, float y)
	{
		X = new HalfFloat(x);
		Y = new HalfFloat(y);
	}

	public HalfFloat2(ushort x, ushort y)
	{
		X = new HalfFloat(x);
		Y = new HalfFloat(y);
	}

	public HalfFloat2(HalfFloat value)
	{
		X = value;
		Y = value;
	}

	public HalfFloat2(float value)
	{
		X = new HalfFloat(value);
		Y = new HalfFloat(value);
	}

	public override int GetHashCode()
	{
		// Multiplying X's hash by 397 before the XOR keeps swapped pairs apart: hashes 1 and 2
		// give 397 ^ 2 = 399, while 2 and 1 give 794 ^ 1 = 795.
		return X.GetHashCode() * 397 ^ Y.GetHashCode();
	}

	public static implicit operator HalfFloat2(Float4Block block)
	{
		return new HalfFloat2(block.dje_zP8MFKSSY_ejd, block.dje_z39QLZFY4_ejd);
	}

	public static implicit operator Float4Block(HalfFloat2 value)
	{
		// Each component is cast to float and the pair is packed into a new Float4Block.
		return new Float4Block((float)value.X, (float)value.Y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(HalfFloat2 left, HalfFloat2 right)
	{
		return AreEqual(ref left, ref right);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(HalfFloat2 left, HalfFloat2 right)
	{
		return !AreEqual(ref left, ref right);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool AreEqual(ref HalfFloat2 left, ref HalfFloat2 right)
	{
		// Both components must match under HalfFloat's own equality; Equals and the operators
		// share this rule.
		if (left.X == right.X)
		{
			return left.Y == right.Y;
		}
		return false;
	}

	public bool Equals(HalfFloat2 other)
	{
		if (X == other.X)
		{
			return Y == other.Y;
		}
		return false;
	}

	public override bool Equals(object obj)
	{
		// A null or any non-HalfFloat2 object is unequal; otherwise it is unboxed and compared by
		// value.
		if (!(obj is HalfFloat2))
		{
			return false;
		}
		return Equals((HalfFloat2)obj);
	}
}
