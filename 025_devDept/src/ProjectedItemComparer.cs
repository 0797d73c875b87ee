/*
 * Orders projected items along a curve by the parameter at which each item's x and y location
 * projects onto it. Smaller parameters come first, and equal parameters compare as 0. Both
 * projections are recomputed on every comparison.
 */
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class ProjectedItemComparer : IComparer<ProjectedItem>
{
	public ProjectedItemComparer(Curve curve)
	{
		this.curve = curve;
	}

	public int Compare(ProjectedItem x, ProjectedItem y)
	{
		double first;
		this.curve.Project(new Point3D(x.Location.GetX(), x.Location.GetY()), out first);
		double second;
		this.curve.Project(new Point3D(y.Location.GetX(), y.Location.GetY()), out second);
		if (first < second)
		{
			return -1;
		}
		if (first > second)
		{
			return 1;
		}
		return 0;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Curve curve;
}
