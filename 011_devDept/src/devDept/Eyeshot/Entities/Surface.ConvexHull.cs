using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>The convex hull of the control points, which holds the whole surface (null until computed).</summary>
		internal Mesh ConvexHull { get; private set; }

		/// <summary>Builds the convex hull of the current control points.</summary>
		internal void ComputeConvexHull()
		{
			List<Point3D> points = new List<Point3D>(aejc.Length);
			foreach (Point4D controlPoint in aejc)
				points.Add(controlPoint.Euclid);

			ConvexHull = UtilityEx.ConvexHull(points, 0d, false, true);
		}
	}
}
