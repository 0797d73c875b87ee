using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The parameters of the surface point nearest to p, as a point (u, v); true when that point is within
		/// a millionth of p.
		/// </summary>
		public bool Project(Point3D p, out Point2D uv)
		{
			bool within = Project(p, Utility.TOL6, false, out double u, out double v);
			uv = new Point2D(u, v);
			return within;
		}
	}
}
