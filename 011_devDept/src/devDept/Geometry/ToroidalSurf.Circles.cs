using System;

namespace devDept.Geometry
{
	public partial class ToroidalSurf
	{
		/// <summary>
		/// True when point lies on the outer or inner equator circle of the torus (radius MajorRadius plus or
		/// minus MinorRadius in the plane of the frame) and a curve with the given tangent there crosses it
		/// rather than running along it. A negative tolerance takes a millionth of the major radius.
		/// </summary>
		public bool IntersectsMajorCircle(Point3D point, Vector3D tangent, double tolerance)
		{
			if (tolerance < 0)
				tolerance = Utility.TOL6 * Math.Max(1, MajorRadius);

			Vector3D fromCenter = new Vector3D(Plane.Origin, point);
			double height = fromCenter * Plane.AxisZ;
			if (Math.Abs(height) > tolerance)
				return false;

			Vector3D radial = fromCenter - Plane.AxisZ * height;
			double distance = radial.Length;
			if (Math.Abs(distance - (MajorRadius + MinorRadius)) > tolerance && Math.Abs(distance - (MajorRadius - MinorRadius)) > tolerance)
				return false;

			Vector3D along = Vector3D.Cross(Plane.AxisZ, radial);
			return !Vector3D.AreParallel(along, tangent);
		}
	}
}
