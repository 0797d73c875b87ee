/*
 * A four-component double value that supports component-wise addition and scaling by a scalar. As
 * a ref struct it lives only on the stack, and both operators read their operands by read-only
 * reference and return a new value.
 */
using System.Diagnostics;

internal ref struct HomogeneousValue
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Y;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Z;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double W;

	/// <summary>
	/// Any omitted component, W included, defaults to zero.
	/// </summary>
	public HomogeneousValue(double x = 0.0, double y = 0.0, double z = 0.0, double w = 0.0)
	{
		X = x;
		Y = y;
		Z = z;
		W = w;
	}

	public static HomogeneousValue operator +(scoped in HomogeneousValue a, scoped in HomogeneousValue b)
	{
		return new HomogeneousValue(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
	}

	public static HomogeneousValue operator *(scoped in HomogeneousValue a, in double b)
	{
		return new HomogeneousValue(b * a.X, b * a.Y, b * a.Z, b * a.W);
	}
}
