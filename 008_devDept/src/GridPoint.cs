/*
 * An integer 2D point with value equality. Every equality path, from IEquatable and object.Equals
 * to both operators, funnels into ValueEquals. It converts to and from SharpDX Vector2. It also
 * reinterprets its raw bytes as BoundsRecord and back.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal struct GridPoint : IEquatable<GridPoint>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] public int X;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] public int Y;

	public GridPoint(int x, int y)
	{
		X = x;
		Y = y;
	}

	/// <summary>
	/// Has the same value as default(GridPoint), so a zero-initialised point compares equal to
	/// Empty.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] public static readonly GridPoint Empty = new GridPoint(0, 0);

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool ValueEquals(ref GridPoint right)
	{
		return right.X == X && right.Y == Y;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool Equals(GridPoint right)
	{
		return ValueEquals(ref right);
	}

	public override bool Equals(object right)
	{
		if (!(right is GridPoint)) return false;
		GridPoint _right = (GridPoint) right;
		return ValueEquals(ref _right);
	}

	public override int GetHashCode()
	{
		unchecked
		{
			// Unchecked so that large X values wrap instead of throwing. For example, (1, 2)
			// hashes to 397 XOR 2 = 399.
			return (X*397) ^ Y;
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(GridPoint left, GridPoint right)
	{
		return left.ValueEquals(ref right);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(GridPoint left, GridPoint right)
	{
		return !left.ValueEquals(ref right);
	}

	public override string ToString()
	{
		return $"{X}|{Y}";
	}

	/// <summary>
	/// Explicit because the casts truncate toward zero and lose the fraction: (1.7, -1.7) becomes
	/// (1, -1).
	/// </summary>
	public static explicit operator GridPoint(SharpDX.Vector2 r) => new GridPoint((int) r.X, (int) r.Y);
	public static implicit operator SharpDX.Vector2(GridPoint r) => new SharpDX.Vector2((float) r.X, (float) r.Y);

	/// <summary>
	/// Copies the point's bytes directly as a BoundsRecord. The result is meaningful only while
	/// both types have the same size and field layout.
	/// </summary>
	public static unsafe implicit operator BoundsRecord(GridPoint r) => *((BoundsRecord*) &r);
	public static unsafe implicit operator GridPoint(BoundsRecord r) => *((GridPoint*) &r);
}
