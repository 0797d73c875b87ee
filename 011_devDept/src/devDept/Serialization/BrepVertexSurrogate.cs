using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Brep.Vertex"/>: its three coordinates.
	/// </summary>
	public class BrepVertexSurrogate : Point2DSurrogate
	{
		public BrepVertexSurrogate(Brep.Vertex vertex) : base(vertex)
		{
		}

		public double Z { get; set; }

		protected override Point2D ConvertToObject()
		{
			return new Brep.Vertex(X, Y, Z);
		}

		protected override void CopyDataToObject(Point2D point)
		{
			base.CopyDataToObject(point);
			if (point is Point3D point3D)
				point3D.Z = Z;
		}

		protected override void CopyDataFromObject(Point2D point)
		{
			base.CopyDataFromObject(point);
			if (point is Point3D point3D)
				Z = point3D.Z;
		}
	}
}
