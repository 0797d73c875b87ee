using System;

/// <summary>
/// Axis aligned extents of a set of points: fyi is the lowest corner, fyh the highest. Empty
/// extents have fyi at +infinity and fyh at -infinity, so the first point added sets both.
/// </summary>
internal sealed class ExtentTracker
{
	public Vector3D2 fyi = new Vector3D2(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
	public Vector3D2 fyh = new Vector3D2(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);

	/// <summary>Empties the extents.</summary>
	public void fyn()
	{
		fyi = new Vector3D2(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
		fyh = new Vector3D2(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
	}

	/// <summary>Widens the extents to hold <paramref name="point"/>.</summary>
	public void fyo(Vector3D2 point)
	{
		fyi.uoi = Math.Min(fyi.uoi, point.uoi);
		fyi.uoj = Math.Min(fyi.uoj, point.uoj);
		fyi.uok = Math.Min(fyi.uok, point.uok);
		fyh.uoi = Math.Max(fyh.uoi, point.uoi);
		fyh.uoj = Math.Max(fyh.uoj, point.uoj);
		fyh.uok = Math.Max(fyh.uok, point.uok);
	}

	/// <summary>Widens the extents to hold every given point.</summary>
	public void fyp(params Vector3D2[] points)
	{
		foreach (Vector3D2 point in points)
			fyo(point);
	}
}
