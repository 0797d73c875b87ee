/*
 * Immutable pair of doubles, left and top, readable only through accessors; Default holds 800 and
 * -1000. CenterAt halves the given width for its X, so a width of 600 yields an X of 300, and
 * TopEdge returns a vector at X zero with Y equal to top.
 */
using System.Diagnostics;
using RawGeometry;

internal struct Extent2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly double left;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly double top;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Extent2 Default = new Extent2(800.0, -1000.0);

	public Extent2(double left, double top)
	{
		this.left = left;
		this.top = top;
	}

	public double GetLeft()
	{
		return left;
	}

	public double GetTop()
	{
		return top;
	}

	public Vector2D CenterAt(double width)
	{
		return new Vector2D(width / 2.0, GetLeft());
	}

	public Vector2D TopEdge()
	{
		return new Vector2D(0.0, GetTop());
	}

	/// <summary>Returns a description of the object.</summary>
	/// <returns>A string that represents the current object.</returns>
	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984648010), GetLeft(), GetTop());
	}
}
