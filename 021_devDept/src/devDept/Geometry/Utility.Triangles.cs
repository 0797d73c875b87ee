using System.Collections.Generic;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Joins coincident vertices (equal coordinates) into one and drops the triangles that
		/// then have two equal corners. The kept triangles are renumbered on the joined vertices.
		/// </summary>
		public static void CleanTriangles(IList<IndexTriangle> triangles, IList<Point3D> vertices, out List<IndexTriangle> cleanTriangles, out List<Point3D> cleanVertices)
		{
			cleanVertices = new List<Point3D>(vertices.Count);
			cleanTriangles = new List<IndexTriangle>(triangles.Count);
			Dictionary<(double, double, double), int> index = new Dictionary<(double, double, double), int>(vertices.Count);
			int[] map = new int[vertices.Count];

			for (int i = 0; i < vertices.Count; i++)
			{
				Point3D p = vertices[i];
				var key = (p.X, p.Y, p.Z);
				if (!index.TryGetValue(key, out int k))
				{
					k = cleanVertices.Count;
					index.Add(key, k);
					cleanVertices.Add(p);
				}
				map[i] = k;
			}

			foreach (IndexTriangle t in triangles)
			{
				int v1 = map[t.V1], v2 = map[t.V2], v3 = map[t.V3];
				if (v1 == v2 || v2 == v3 || v3 == v1)
					continue;

				t.V1 = v1;
				t.V2 = v2;
				t.V3 = v3;
				cleanTriangles.Add(t);
			}
		}
	}
}
