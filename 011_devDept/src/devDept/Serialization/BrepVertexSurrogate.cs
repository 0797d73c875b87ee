using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Brep.Vertex"/>: its coordinates and the indices of the edges that meet there.
	/// </summary>
	public class BrepVertexSurrogate : Point2DSurrogate
	{
		public BrepVertexSurrogate(Brep.Vertex vertex) : base(vertex)
		{
		}

		public double Z { get; set; }

		public int[] Parents { get; set; }

		protected override Point2D ConvertToObject()
		{
			Brep.Vertex vertex = new Brep.Vertex(X, Y, Z);
			CopyDataToObject(vertex);
			return vertex;
		}

		protected override void CopyDataToObject(Point2D point)
		{
			base.CopyDataToObject(point);
			Brep.Vertex vertex = (Brep.Vertex)point;
			vertex.Z = Z;
			vertex.Parents = Parents;
		}

		protected override void CopyDataFromObject(Point2D point)
		{
			base.CopyDataFromObject(point);
			Brep.Vertex vertex = (Brep.Vertex)point;
			Z = vertex.Z;
			Parents = vertex.Parents;
		}
	}
}
