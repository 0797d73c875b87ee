using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static devDept.Eyeshot.Entities.Mesh;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Mesh"/>: nature, edge style, smoothing and the
	/// vertices, triangles, normals and edges, over the common entity attributes.
	/// </summary>
	public class MeshSurrogate : EntitySurrogate
	{
		public MeshSurrogate(Mesh mesh) : base(mesh)
		{
		}

		public natureType MeshNature { get; set; }

		public edgeStyleType EdgeStyle { get; set; }

		public normalAveragingType NormalAveragingMode { get; set; }

		public double SmoothingAngle { get; set; }

		public Point3D[] Vertices { get; set; }

		public IndexTriangle[] Triangles { get; set; }

		public Vector3D[] Normals { get; set; }

		public IndexLine[] Edges { get; set; }

		internal natureType GetMeshNature()
		{
			return MeshNature;
		}

		internal edgeStyleType GetEdgeStyle()
		{
			return EdgeStyle;
		}

		protected override Entity ConvertToObject()
		{
			Mesh mesh = new Mesh(this);
			CopyDataToObject(mesh);
			return mesh;
		}

		/// <summary>
		/// Triangles go in before normals and edges, since setting them clears both.
		/// </summary>
		protected override void CopyDataToObject(Entity entity)
		{
			Mesh mesh = (Mesh)entity;
			mesh.Vertices = Vertices;
			mesh.Triangles = Triangles;
			mesh.EdgeStyle = EdgeStyle;
			mesh.NormalAveragingMode = NormalAveragingMode;
			mesh.SmoothingAngle = SmoothingAngle;
			mesh.Normals = Normals;
			mesh.Edges = Edges;

			base.CopyDataToObject(entity);
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			Mesh mesh = (Mesh)entity;
			MeshNature = mesh.MeshNature;
			EdgeStyle = mesh.EdgeStyle;
			NormalAveragingMode = mesh.NormalAveragingMode;
			SmoothingAngle = mesh.SmoothingAngle;
			Vertices = mesh.Vertices;
			Triangles = mesh.Triangles;
			Normals = mesh.Normals;
			Edges = mesh.Edges;

			base.CopyDataFromObject(entity);
		}
	}
}
