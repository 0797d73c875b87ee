/*
 * Immutable pair of doubles with getters. ToString passes x and y as arguments 0 and 1 to a
 * resource format string.
 */
using System.Diagnostics;

internal struct ViewBounds2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly double x;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly double y;

	public ViewBounds2(double x, double y)
	{
		this.x = x;
		this.y = y;
	}
	public double GetX()
	{
		return x;
	}
	public double GetY()
	{
		return y;
	}
	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984686796), this.GetX(), this.GetY());
	}
}
