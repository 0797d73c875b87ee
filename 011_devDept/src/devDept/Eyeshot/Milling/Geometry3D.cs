using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// The part of a 3D operation: the triangles of meshes.
	/// </summary>
	public class Geometry3D : GeometryBase
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<Mesh> geo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<Triangle2> triangles;

		/// <summary>
		/// The triangles, each as its three corners, in the frame of the paths.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal List<Point3D[]> inputTriangles;

		public Geometry3D(Mesh mesh) : this(new Entity[] { mesh })
		{
		}

		/// <summary>
		/// Constructor taking the meshes of a list of entities (the others are left out).
		/// </summary>
		public Geometry3D(IList<Entity> entList)
		{
			geo = new List<Mesh>(entList.Count);
			foreach (Entity entity in entList)
				if (entity is Mesh mesh)
					geo.Add(mesh);
		}

		internal override void BuildTessellation()
		{
			tessObjectList = new List<Entity>();
			inputTriangles = new List<Point3D[]>();
			boxMin = Point3D.MaxValue;
			boxMax = Point3D.MinValue;

			bool transform = pathTransformation != null && !pathTransformation.IsIdentity();
			foreach (Mesh mesh in geo)
			{
				tessObjectList.Add(mesh);
				foreach (IndexTriangle t in mesh.Triangles)
				{
					Point3D[] corners = { mesh.Vertices[t.V1], mesh.Vertices[t.V2], mesh.Vertices[t.V3] };
					for (int i = 0; i < 3; i++)
					{
						corners[i] = transform ? pathTransformation * corners[i] : (Point3D)corners[i].Clone();
						Utility.UpdateMinMaxQuick(corners[i], boxMin, boxMax);
					}
					inputTriangles.Add(corners);
				}
			}
			triangles = null;
		}

		/// <summary>
		/// True once the triangles are ready for the cutter engine.
		/// </summary>
		public bool IsReadyParallel => triangles != null;

		/// <summary>
		/// Readies the triangles for the cutter engine.
		/// </summary>
		public void PreProcessParallel()
		{
			List<Triangle2> list = new List<Triangle2>(inputTriangles.Count);
			foreach (Point3D[] t in inputTriangles)
				list.Add(new Triangle2(new Coord3(t[0].X, t[0].Y, t[0].Z), new Coord3(t[1].X, t[1].Y, t[1].Z), new Coord3(t[2].X, t[2].Y, t[2].Z)));
			triangles = list;
		}

		/// <summary>
		/// The triangles for the cutter engine (readied on first use).
		/// </summary>
		internal IList<Triangle2> Triangles
		{
			get
			{
				if (triangles == null)
					PreProcessParallel();
				return triangles;
			}
		}

		public override string ToString()
		{
			return string.Format("Geometry ({0} triangles)", inputTriangles != null ? inputTriangles.Count : 0);
		}
	}
}
