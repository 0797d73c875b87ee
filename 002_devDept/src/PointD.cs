/// <summary>
/// Double-precision 2D point. The constructor taking an IntPoint widens its components without
/// any loss.
/// </summary>
internal struct PointD
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double X;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Y;

	public PointD(double x, double y)
	{
		this.X = x;
		this.Y = y;
	}

	public PointD(PointD other) : this(other.X, other.Y)
	{
	}

	public PointD(ClipperLib.IntPoint point) : this((double)point.X, (double)point.Y)
	{
	}
}
