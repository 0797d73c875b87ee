using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Mesh
	{
		/// <summary>
		/// Takes from lists shared by several meshes (as a file reader holds them) the vertices,
		/// normals and texture coordinates the triangles index, renumbering the triangles to
		/// them. The counts are how many distinct items of each kind the triangles use; null
		/// normals or texture coordinates are not taken.
		/// </summary>
		internal void ImportVertexData(IList<Point3D> vertices, IList<PointF> textureCoords, IList<Vector3D> normals, int vertexCount, int normalCount, int textureCount)
		{
			var vertexMap = new Dictionary<int, int>(vertexCount);
			var normalMap = new Dictionary<int, int>(normalCount);
			var textureMap = new Dictionary<int, int>(textureCount);
			var newVertices = new List<Point3D>(vertexCount);
			var newNormals = new List<Vector3D>(normalCount);
			var newTextureCoords = new List<PointF>(textureCount);

			foreach (IndexTriangle t in TriangleIndices)
			{
				t.V1 = Take(t.V1, vertexMap, vertices, newVertices);
				t.V2 = Take(t.V2, vertexMap, vertices, newVertices);
				t.V3 = Take(t.V3, vertexMap, vertices, newVertices);

				SmoothTriangle st = t as SmoothTriangle;
				if (normals != null && st != null)
				{
					st.N1 = Take(st.N1, normalMap, normals, newNormals);
					st.N2 = Take(st.N2, normalMap, normals, newNormals);
					st.N3 = Take(st.N3, normalMap, normals, newNormals);
				}

				ITriangleSupportsTextureCoords tt = t as ITriangleSupportsTextureCoords;
				if (textureCoords != null && tt != null)
				{
					tt.T1 = Take(tt.T1, textureMap, textureCoords, newTextureCoords);
					tt.T2 = Take(tt.T2, textureMap, textureCoords, newTextureCoords);
					tt.T3 = Take(tt.T3, textureMap, textureCoords, newTextureCoords);
				}
			}

			// each mesh gets copies, as the shared vertices may be moved with another mesh
			_vertices = newVertices.ConvertAll(p => (Point3D)p.Clone()).ToArray();

			if (newNormals.Count > 0)
				Normals = newNormals.ConvertAll(n => (Vector3D)n.Clone()).ToArray();

			if (newTextureCoords.Count > 0)
				TextureCoords = newTextureCoords.ToArray();
		}

		/// <summary>
		/// The new index of the item at <paramref name="index"/> of <paramref name="source"/>,
		/// added to <paramref name="target"/> the first time it is met.
		/// </summary>
		private static int Take<T>(int index, Dictionary<int, int> map, IList<T> source, List<T> target)
		{
			int newIndex;
			if (!map.TryGetValue(index, out newIndex))
			{
				newIndex = target.Count;
				target.Add(source[index]);
				map.Add(index, newIndex);
			}
			return newIndex;
		}
	}
}
