/*
 * Two-dimensional point with double coordinates whose fields are hidden from the debugger view.
 * The LongPair constructor maps Major to X and Minor to Y.
 */
using System.Diagnostics;

#pragma warning disable 1591

internal struct PlanarPoint {

	#region Fields (public only)

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Y;
	#endregion Fields (public only)

	#region Constructors
	public PlanarPoint(double x = 0.0, double y = 0.0) {
		this.X = x;
		this.Y = y;
	}

	public PlanarPoint(PlanarPoint other) {
		X = other.X;
		Y = other.Y;
	}

	public PlanarPoint(LongPair pair) {
		X = pair.Major;
		Y = pair.Minor;
	}
	#endregion Constructors
}
