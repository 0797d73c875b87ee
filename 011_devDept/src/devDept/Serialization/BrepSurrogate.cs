using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Brep"/>: vertices, edges, faces, the inner faces of each
	/// shell and the rebuild tolerance, over the common entity attributes.
	/// </summary>
	public class BrepSurrogate : EntitySurrogate
	{
		public BrepSurrogate(Brep brep) : base(brep)
		{
		}

		public Point3D[] Vertices { get; set; }

		public BrepEdgeSurrogate[] Edges { get; set; }

		public BrepFaceSurrogate[] Faces { get; set; }

		public BrepFaceSurrogate[][] Inners { get; set; }

		public double RebuildTolerance { get; set; }

		internal Point3D[] GetVertices()
		{
			return Vertices;
		}

		internal Brep.Edge[] GetEdges()
		{
			return Edges?.Select(e => (Brep.Edge)e).ToArray();
		}

		internal Brep.Face[] GetFaces()
		{
			return Faces?.Select(f => (Brep.Face)f).ToArray();
		}

		internal Brep.Face[][] GetInners()
		{
			return Inners?.Select(shell => shell?.Select(f => (Brep.Face)f).ToArray()).ToArray();
		}

		internal double GetRebuildTolerance()
		{
			return RebuildTolerance;
		}

		protected override Entity ConvertToObject()
		{
			Brep brep = new Brep(this);
			CopyDataToObject(brep);
			return brep;
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			Brep brep = (Brep)entity;
			Vertices = brep.Vertices;
			Edges = brep.Edges?.Select(e => e.ConvertToSurrogate()).ToArray();
			Faces = brep.Faces?.Select(f => f.ConvertToSurrogate()).ToArray();
			Inners = brep.Inners?.Select(shell => shell?.Select(f => f.ConvertToSurrogate()).ToArray()).ToArray();
			RebuildTolerance = brep.RebuildTolerance;

			base.CopyDataFromObject(entity);
		}
	}
}
