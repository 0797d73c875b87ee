/*
 * Value type holding three doubles; Of builds one from its parts.
 */
using System.Diagnostics;

internal struct Vector33
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Y;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Z;

	/// <summary>
	/// For example, Of(1, 2, 3) gives X = 1, Y = 2, Z = 3.
	/// </summary>
	public static Vector33 Of(double x, double y, double z)
	{
		return new Vector33
		{
			X = x,
			Y = y,
			Z = z
		};
	}
}
