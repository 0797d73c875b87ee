/*
 * A mutable pair of double coordinates, built from two values, another DoublePoint, or a
 * LongPair's First and Second, with fields hidden from debugger views.
 */
using System.Diagnostics;

internal struct DoublePoint
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Y;

	public DoublePoint(double x, double y)
	{
		this.X = x;
		this.Y = y;
	}

	public DoublePoint(DoublePoint other)
		: this(other.X, other.Y)
	{
	}

	public DoublePoint(LongPair pair)
		: this(pair.First, pair.Second)
	{
	}
}
