using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Flips a face sense when the analytic form of a surface (ToAnalyticSurf) faces the other
		/// way than the surface itself, compared at the middle of its domain, so the face keeps
		/// facing the same side once the analytic form replaces the surface.
		/// </summary>
		internal static void UpdateAnalyticSurfSense(Surface surface, ref bool sense)
		{
			AnalyticSurf analytic = surface.ToAnalyticSurf();
			if (analytic == null)
				return;

			double u = surface.DomainU.Mid;
			double v = surface.DomainV.Mid;
			Point3D point = surface.PointAt(u, v);

			Vector3D normal = surface.NormalAt(u, v);
			Vector3D analyticNormal = analytic.Normal(point, out Vector3D _, out Vector3D _);

			if (normal != null && analyticNormal != null && Vector3D.Dot(normal, analyticNormal) < 0)
				sense = !sense;
		}
	}
}
