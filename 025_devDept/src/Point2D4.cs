/// <summary>Point in 2D space.</summary>
internal struct Point2D4
{
	/// <summary>First value.</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double X;
	/// <summary>Second value.</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Y;

	/// <summary>Constructor for 2D point.</summary>
	/// <param name="a">First value.</param>
	/// <param name="b">Second value.</param>
	public Point2D4(double a = 0.0, double b = 0.0)
	{
		X = a;
		Y = b;
	}

	/// <summary>Copy constructor.</summary>
	/// <param name="a">Point to copy.</param>
	public Point2D4(Point2D4 a)
	{
		X = a.X;
		Y = a.Y;
	}

	/// <summary>Constructor from another point structure.</summary>
	/// <param name="a">Structure to copy.</param>
	public Point2D4(cch a)
	{
		// Copies acdj into X and acdk into Y.
		X = a.acdj;
		Y = a.acdk;
	}
}
