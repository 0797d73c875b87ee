/// <summary>
/// Mutable pair of two ints with value equality, where the Equals overloads, the operators and the
/// hash all compare First and Second together.
/// </summary>
internal struct IntPair2 : System.IEquatable<IntPair2>
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int First;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Second;

	public IntPair2(int first, int second)
	{
		First = first;
		Second = second;
	}

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly IntPair2 Zero = new IntPair2(0, 0);

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly IntPair2 Empty = Zero;

	public bool Equals(IntPair2 other)
	{
		return other.First == First && other.Second == Second;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		// Only an exact IntPair2 gets past this check, so any other boxed type returns false
		// before the cast.
		if (obj.GetType() != typeof(IntPair2))
		{
			return false;
		}
		return Equals((IntPair2)obj);
	}

	public override int GetHashCode()
	{
		// Multiplying First by 397 before the XOR keeps swapped pairs apart: (1,2) gives
		// 397^2=399, and (2,1) gives 794^1=795.
		return First * 397 ^ Second;
	}

	public static bool operator ==(IntPair2 left, IntPair2 right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(IntPair2 left, IntPair2 right)
	{
		return !left.Equals(right);
	}

	public override string ToString()
	{
		return string.Format(tf.jbz(1265113681), First, Second);
	}
}
