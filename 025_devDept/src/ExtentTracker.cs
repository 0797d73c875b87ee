using System;

/// <summary>
/// Axis aligned extents of a set of points: Min is the lowest corner, Max the highest. Empty
/// extents have Min at +infinity and Max at -infinity, so the first point added sets both.
/// </summary>
internal sealed class ExtentTracker
{
	public Vector3D2 Min = new Vector3D2(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
	public Vector3D2 Max = new Vector3D2(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);

	/// <summary>Empties the extents.</summary>
	public void Reset()
	{
		Min = new Vector3D2(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
		Max = new Vector3D2(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
	}

	/// <summary>Widens the extents to hold <paramref name="point"/>.</summary>
	public void Add(Vector3D2 point)
	{
		Min.uoi = Math.Min(Min.uoi, point.uoi);
		Min.uoj = Math.Min(Min.uoj, point.uoj);
		Min.uok = Math.Min(Min.uok, point.uok);
		Max.uoi = Math.Max(Max.uoi, point.uoi);
		Max.uoj = Math.Max(Max.uoj, point.uoj);
		Max.uok = Math.Max(Max.uok, point.uok);
	}

	/// <summary>Widens the extents to hold every given point.</summary>
	public void AddRange(params Vector3D2[] points)
	{
		foreach (Vector3D2 point in points)
			Add(point);
	}
}
