using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Surface"/>: its NURBS data (degrees, knot vectors and the
	/// control points as a <see cref="ProtoArray{T}"/>) over the common entity attributes, and the
	/// content the file was written with.
	/// </summary>
	public class SurfaceSurrogate : EntitySurrogate
	{
		public SurfaceSurrogate(Surface surface) : base(surface)
		{
		}

		/// <summary>Degree in U.</summary>
		public int p { get; set; }

		/// <summary>Knot vector in U.</summary>
		public double[] U { get; set; }

		/// <summary>Degree in V.</summary>
		public int q { get; set; }

		/// <summary>Knot vector in V.</summary>
		public double[] V { get; set; }

		/// <summary>Control points.</summary>
		public ProtoArray<Point4D> Pw { get; set; }

		/// <summary>What the file holds for the entity: geometry, tessellation or both.</summary>
		public contentType DeserializationContent { get; set; } = contentType.GeometryAndTessellation;

		protected override Entity ConvertToObject()
		{
			Surface surface = new Surface(p, U, q, V, Pw.ToArray() as Point4D[,]);
			CopyDataToObject(surface);
			return surface;
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			Surface surface = (Surface)entity;
			p = surface.DegreeU;
			U = surface.KnotVectorU;
			q = surface.DegreeV;
			V = surface.KnotVectorV;
			Pw = surface.ControlPoints.ToProtoArray();

			base.CopyDataFromObject(entity);
		}
	}
}
