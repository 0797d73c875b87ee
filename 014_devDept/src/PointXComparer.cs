using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot;

/// <summary>
/// Compares points by their X coordinate.
/// </summary>
internal sealed class PointXComparer : IComparer<devDept.Geometry.Point3D>
{
	public PointXComparer()
	{
	}

    /// <summary>
    /// Exact comparison with no tolerance, so nearly equal X values still order and never tie.
    /// </summary>
    public int Compare(Point3D a, Point3D b)
    {
        return devDept.Geometry.Utility.CompareWithoutTolerance(a.X, b.X);
    }
}
