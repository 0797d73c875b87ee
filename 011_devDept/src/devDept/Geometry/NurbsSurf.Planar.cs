using System;

namespace devDept.Geometry
{
	public partial class NurbsSurf
	{
		/// <summary>
		/// True when every control point lies within tol of one plane; the plane's normal follows the U and V
		/// directions of the surface (null plane when it is not planar).
		/// </summary>
		public bool IsPlanar(double tol, out Plane plane)
		{
			plane = null;
			int rows = ControlPoints.GetLength(0), columns = ControlPoints.GetLength(1);
			Point3D origin = Cartesian(0, 0);

			Vector3D normal = Vector3D.Cross(new Vector3D(origin, Cartesian(rows - 1, 0)), new Vector3D(origin, Cartesian(0, columns - 1)));
			if (normal.Length <= Utility.ZeroTolerance)
			{
				// Collapsed corners: any two control point directions that are not parallel give the normal.
				for (int i = 0; i < rows && normal.Length <= Utility.ZeroTolerance; i++)
					for (int j = 0; j < columns && normal.Length <= Utility.ZeroTolerance; j++)
						for (int k = 0; k < rows * columns && normal.Length <= Utility.ZeroTolerance; k++)
							normal = Vector3D.Cross(new Vector3D(origin, Cartesian(i, j)), new Vector3D(origin, Cartesian(k / columns, k % columns)));
				if (normal.Length <= Utility.ZeroTolerance)
					return false;
			}

			Plane candidate = new Plane(origin, normal);
			for (int i = 0; i < rows; i++)
				for (int j = 0; j < columns; j++)
					if (Math.Abs(candidate.DistanceTo(Cartesian(i, j))) > tol)
						return false;

			plane = candidate;
			return true;
		}

		private Point3D Cartesian(int i, int j)
		{
			Point4D p = ControlPoints[i, j];
			return new Point3D(p.X / p.W, p.Y / p.W, p.Z / p.W);
		}
	}
}
