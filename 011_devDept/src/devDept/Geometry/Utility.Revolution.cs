using System;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Frame of a revolution profile about an axis: xAxis is the unit direction, square to the
		/// axis, towards the profile point farthest from the axis (zero when the whole profile lies
		/// on the axis); axisSegment runs from origin one unit along the axis, so PointAt(t) is the
		/// point at distance t along it. The profile itself is kept.
		/// </summary>
		internal static void AlignRevolutionProfile(Point3D origin, Vector3D axis, ref ICurve profile, out Vector3D xAxis, out Segment3D axisSegment)
		{
			Vector3D unitAxis = new Vector3D(axis.X, axis.Y, axis.Z);
			unitAxis.Normalize();

			axisSegment = new Segment3D(origin, new Point3D(origin.X + unitAxis.X, origin.Y + unitAxis.Y, origin.Z + unitAxis.Z));
			xAxis = new Vector3D();

			if (profile == null)
				return;

			const int samples = 16;
			double farthest = 0;
			Interval domain = profile.Domain;

			for (int i = 0; i <= samples; i++)
			{
				Point3D p = profile.PointAt(domain.t0 + domain.Length * i / samples);
				Vector3D fromOrigin = new Vector3D(origin, p);
				Vector3D radial = fromOrigin - Vector3D.Dot(fromOrigin, unitAxis) * unitAxis;
				double distance = radial.Length;

				if (distance > farthest)
				{
					farthest = distance;
					xAxis = radial;
				}
			}

			// Within 1e-12 of the axis the profile gives no direction.
			if (farthest > ZeroTolerance)
				xAxis.Normalize();
			else
				xAxis = new Vector3D();
		}
	}
}
