using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public abstract partial class AnalyticSurf
	{
		/// <summary>Points taken on each 3D trim to map it into the parameter plane.</summary>
		private const int TrimMapSamples = 64;

		/// <summary>
		/// The surface entity of this analytic surface trimmed by the 3D loops
		/// <paramref name="trims"/> (outer loop first), as the DWG/DXF reader makes a face of a
		/// solid: the untrimmed NURBS form over the span of the trims, with the trims mapped into
		/// its parameter plane. With <paramref name="inverse"/> the normal is turned over.
		/// </summary>
		public Surface[] GetSurface(ICurve[] trims, bool inverse)
		{
			Surface other;
			Surface surface = GetUntrimmed(trims, !inverse, out other);
			if (trims != null && trims.Length > 0)
			{
				List<ICurve> loops = new List<ICurve>(trims.Length);
				foreach (ICurve trim in trims)
					loops.Add(ToParameterPlane(surface, trim));
				surface.Trimming = new Region(loops, Plane.XY);
			}
			return new[] { surface };
		}

		/// <summary>
		/// The trim as a polyline in the (u, v) plane of the surface, through the projections of
		/// evenly spread points of the trim.
		/// </summary>
		private static ICurve ToParameterPlane(Surface surface, ICurve trim)
		{
			Interval domain = trim.Domain;
			List<Point3D> points = new List<Point3D>(TrimMapSamples + 1);
			for (int i = 0; i <= TrimMapSamples; i++)
			{
				Point2D uv;
				surface.Project(trim.PointAt(domain.ParameterAt((double)i / TrimMapSamples)), 1e-6, out uv);
				points.Add(new Point3D(uv.X, uv.Y, 0));
			}
			return new LinearPath(points);
		}
	}
}
