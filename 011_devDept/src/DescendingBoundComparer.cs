using System.Collections.Generic;

/// <summary>
/// Orders points by Y from the largest down, without tolerance: the reverse of <see cref="PointYComparer"/>.
/// </summary>
internal sealed class DescendingBoundComparer : IComparer<devDept.Geometry.Point3D>
{
	public int Compare(devDept.Geometry.Point3D first, devDept.Geometry.Point3D second)
	{
		return devDept.Geometry.Utility.CompareWithoutTolerance(second.Y, first.Y);
	}
}
