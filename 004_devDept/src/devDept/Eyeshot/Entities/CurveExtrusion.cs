using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Extrusions of any curve and of a region, as the DWG/DXF reader makes them for entities with
	/// a thickness.
	/// </summary>
	public static class CurveExtrusion
	{
		/// <summary>
		/// The surfaces swept by the curve moved by <paramref name="amount"/> (through its NURBS form).
		/// </summary>
		public static Surface[] ExtrudeAsSurface(this ICurve curve, Vector3D amount)
		{
			return curve.GetNurbsForm().ExtrudeAsSurface(amount);
		}

		/// <summary>
		/// The surfaces swept by the curve moved by <paramref name="amount"/>, with a draft angle.
		/// </summary>
		public static Surface[] ExtrudeAsSurface(this ICurve curve, Vector3D amount, double draftAngleInRadians, double tolerance)
		{
			return curve.GetNurbsForm().ExtrudeAsSurface(amount, draftAngleInRadians, tolerance);
		}

		/// <summary>
		/// The mesh swept by the curve, taken as a polyline within <paramref name="tolerance"/>,
		/// moved by <paramref name="amount"/>.
		/// </summary>
		public static Mesh ExtrudeAsMesh(this ICurve curve, Vector3D amount, double tolerance, Mesh.natureType nature)
		{
			Curve nurbs = curve.GetNurbsForm();
			nurbs.Regen(tolerance);
			Point3D[] points = nurbs.Vertices;
			Point3D[] vertices;
			IndexTriangle[] triangles;
			Mesh.ComputeExtrusion(points, amount, curve.IsClosed, out vertices, out triangles, nature);
			Mesh mesh = new Mesh(vertices, triangles);
			mesh.UpdateNormals();
			return mesh;
		}

		/// <summary>
		/// The mesh of the solid the region sweeps along its normal by <paramref name="amount"/>,
		/// tessellated within <paramref name="tolerance"/>.
		/// </summary>
		public static Mesh ExtrudeAsMesh(this Region region, double amount, double tolerance, Mesh.natureType nature)
		{
			return region.ExtrudeAsBrep(amount, 0, tolerance).ConvertToMesh(tolerance, 0, nature);
		}
	}
}
