/*
 * Orders 3D points by their Y coordinate alone, compared exactly with no tolerance.
 */
using System.Collections.Generic;

internal sealed class PointYComparer : IComparer<devDept.Geometry.Point3D>
{
	public int Compare(devDept.Geometry.Point3D first, devDept.Geometry.Point3D second)
	{
		return devDept.Geometry.Utility.CompareWithoutTolerance(first.Y, second.Y);
	}
}
