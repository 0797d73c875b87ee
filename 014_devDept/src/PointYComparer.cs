using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot;

/// <summary>
/// Compares points by their Y coordinate.
/// </summary>
internal sealed class PointYComparer : IComparer<devDept.Geometry.Point3D>
{
	public PointYComparer()
	{
	}

    /// <summary>
    /// Exact comparison with no tolerance, so nearly equal Y values still order and never tie.
    /// </summary>
    public int Compare(Point3D a, Point3D b )
    {
        return devDept.Geometry.Utility.CompareWithoutTolerance(a.Y, b.Y);
    }
}
