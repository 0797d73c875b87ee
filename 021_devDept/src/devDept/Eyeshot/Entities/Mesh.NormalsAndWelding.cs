/*
 * Derives shading normals and edge lines from the vertex array opa and the _triangles index array.
 * It also welds, remaps, flips, transforms, validates and serializes that data. UpdateMeshNature
 * classifies the mesh from the first vertex and the first triangle. UpdateNormals then uses
 * per-face normals for plain natures, or one of two vertex-averaging passes for smooth ones; those
 * passes write normal indices back into the SmoothTriangle entries. Edge extraction reads the edge
 * table oph and fills it through RefreshEdgeCache when it is null. Welding replaces opa and
 * _triangles, clears _edges and requests full regeneration.
 */
using devDept.Geometry;
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Drawing;
namespace devDept.Eyeshot.Entities
{
	public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshData
	{
		/// <summary>
		/// Only element zero of each array is inspected, so a mixed array is classified by its
		/// first entry. A PointRGB first vertex counts as multicolor. A combination not listed
		/// here, such as multicolor vertices with RichTriangle, leaves both nature fields
		/// unchanged. A null or empty array does the same.
		/// </summary>
		private void UpdateMeshNature()
		{
			if (opa == null || opa.Length == 0 || opa[0] == null || _triangles == null || _triangles.Length == 0 || _triangles[0] == null)
			{
				return;
			}
			bool multicolor = opa[0] is PointRGB;
			Type triangleType = _triangles[0].GetType();
			if (!multicolor && triangleType == typeof(IndexTriangle))
			{
				entityNature = entityNatureType.Polygon;
				_meshNature = natureType.Plain;
				return;
			}
			if (!multicolor && triangleType == typeof(ColorTriangle))
			{
				entityNature = entityNatureType.RichPolygon;
				_meshNature = natureType.ColorPlain;
				return;
			}
			if (multicolor && triangleType == typeof(IndexTriangle))
			{
				entityNature = entityNatureType.RichPolygon;
				_meshNature = natureType.MulticolorPlain;
				return;
			}
			if (!multicolor && triangleType == typeof(RichTriangle))
			{
				entityNature = entityNatureType.RichPolygon;
				_meshNature = natureType.RichPlain;
				return;
			}
			if (!multicolor && triangleType == typeof(SmoothTriangle))
			{
				entityNature = entityNatureType.Polygon;
				_meshNature = natureType.Smooth;
				return;
			}
			if (!multicolor && triangleType == typeof(ColorSmoothTriangle))
			{
				entityNature = entityNatureType.RichPolygon;
				_meshNature = natureType.ColorSmooth;
				return;
			}
			if (multicolor && triangleType == typeof(SmoothTriangle))
			{
				entityNature = entityNatureType.RichPolygon;
				_meshNature = natureType.MulticolorSmooth;
				return;
			}
			if (!multicolor && triangleType == typeof(RichSmoothTriangle))
			{
				entityNature = entityNatureType.RichPolygon;
				_meshNature = natureType.RichSmooth;
			}
		}
		/// <summary>
		/// Plain natures get one normal per triangle, indexed like _triangles. Smooth natures
		/// follow _normalAveraging, and any other averaging value leaves _normals as it was.
		/// RegenMode is changed to CompileOnly only while it still holds its default value, so a
		/// mode already set is not overwritten.
		/// </summary>
		public virtual void UpdateNormals()
		{
			natureType nature = _meshNature;
			if (nature == natureType.Plain || nature == natureType.ColorPlain || nature == natureType.MulticolorPlain || nature == natureType.RichPlain)
			{
				_normals = CalculateFaceNormals();
			}
			else
			{
				switch (_normalAveraging)
				{
					case normalAveragingType.Averaged:
						ComputeAveragedNormals();
						break;
					case normalAveragingType.AveragedByAngle:
						ComputeSmoothNormals();
						break;
				}
			}
			if (RegenMode == default(regenType))
			{
				RegenMode = regenType.CompileOnly;
			}
		}
		/// <summary>
		/// Groups the triangles around each vertex by how similar their face normals are, and gives
		/// each group one shared normal. vertexFaces[v] lists the triangles touching vertex v, with
		/// PackedIndex.Vertex holding a triangle index. Flags mark an entry as unvisited (0),
		/// grouped in the current pass (1) or finished (2).
		/// </summary>
		internal void ComputeSmoothNormals()
		{
			Vector3D[] faceNormals = CalculateFaceNormals();
			// Two face normals merge when their dot product exceeds this cosine. For example,
			// 0.5236 rad (30°) gives about 0.866, so faces 20° apart merge and faces 45° apart do
			// not.
			double cosAngle = Math.Cos(_smoothingAngle);
			List<PackedIndex>[] vertexFaces = new List<PackedIndex>[opa.Length];
			for (int i = 0; i < opa.Length; i++)
			{
				vertexFaces[i] = new List<PackedIndex>();
			}
			for (int i = 0; i < _triangles.Length; i++)
			{
				IndexTriangle tri = _triangles[i];
				vertexFaces[tri.V1].Add(new PackedIndex(i));
				vertexFaces[tri.V2].Add(new PackedIndex(i));
				vertexFaces[tri.V3].Add(new PackedIndex(i));
			}
			List<Vector3D> normals = new List<Vector3D>(_triangles.Length * 3);
			for (int v = 0; v < vertexFaces.Length; v++)
			{
				List<PackedIndex> faces = vertexFaces[v];
				int count = faces.Count;
				for (int c = 0; c < count; c++)
				{
					PackedIndex current = faces[c];
					if (current.Flags == 2)
					{
						continue;
					}
					Vector3D normal = faceNormals[current.Vertex];
					Vector3D sum = normal;
					bool merged = false;
					// Each later face is compared with face c's own normal, not with the running
					// sum. Grouping therefore depends on list order: if A–B and B–C are within the
					// angle but A–C is not, C is left for a later pass over c.
					for (int h = c + 1; h < count; h++)
					{
						PackedIndex other = faces[h];
						if (other.Flags == 2)
						{
							continue;
						}
						Vector3D otherNormal = faceNormals[other.Vertex];
						if (normal.X * otherNormal.X + normal.Y * otherNormal.Y + normal.Z * otherNormal.Z > cosAngle)
						{
							sum += otherNormal;
							faces[c] = new PackedIndex(current.Vertex, 1);
							faces[h] = new PackedIndex(other.Vertex, 1);
							merged = true;
						}
					}
					if (merged)
					{
						sum.Normalize();
						int normalIndex = -1;
						// The scan can start at c because every entry before c is already flagged
						// 2. The group's normal is appended once, on the first flagged-1 entry,
						// and every flagged-1 entry receives that same index.
						for (int j = c; j < count; j++)
						{
							PackedIndex entry = faces[j];
							if (entry.Flags != 1)
							{
								continue;
							}
							if (normalIndex == -1)
							{
								normals.Add(sum);
								normalIndex = normals.Count - 1;
							}
							natureType nature = _meshNature;
							// The index goes to the corner that matches vertex v. If v matches
							// neither V1 nor V2, it is taken to be V3.
							if (nature == natureType.Smooth || nature == natureType.ColorSmooth || nature == natureType.MulticolorSmooth || nature == natureType.RichSmooth)
							{
								SmoothTriangle smooth = (SmoothTriangle)_triangles[entry.Vertex];
								if (smooth.V1 == v)
								{
									smooth.N1 = normalIndex;
								}
								else if (smooth.V2 == v)
								{
									smooth.N2 = normalIndex;
								}
								else
								{
									smooth.N3 = normalIndex;
								}
							}
							// Marking the entry finished stops the outer loop from treating this
							// face as a new group seed.
							faces[j] = new PackedIndex(entry.Vertex, 2);
						}
					}
					else
					{
						// A face with no neighbour within the angle keeps its own face normal at
						// this vertex, as a separate entry in _normals.
						normals.Add(faceNormals[current.Vertex]);
						int normalIndex = normals.Count - 1;
						SmoothTriangle smooth = (SmoothTriangle)_triangles[current.Vertex];
						if (smooth.V1 == v)
						{
							smooth.N1 = normalIndex;
						}
						else if (smooth.V2 == v)
						{
							smooth.N2 = normalIndex;
						}
						else
						{
							smooth.N3 = normalIndex;
						}
						faces[c] = new PackedIndex(current.Vertex, 2);
					}
				}
			}
			_normals = normals.ToArray();
		}
		/// <summary>
		/// Gives each vertex one normal: the normalized sum of the face normals of all its
		/// triangles, whatever the angle between them. One entry is appended per vertex that has at
		/// least one triangle; unused vertices add none. Example: faces with normals (0,0,1) and
		/// (1,0,0) give (0.707, 0, 0.707).
		/// </summary>
		internal void ComputeAveragedNormals()
		{
			Vector3D[] faceNormals = CalculateFaceNormals();
			List<PackedIndex>[] vertexFaces = new List<PackedIndex>[opa.Length];
			for (int i = 0; i < opa.Length; i++)
			{
				vertexFaces[i] = new List<PackedIndex>();
			}
			for (int i = 0; i < _triangles.Length; i++)
			{
				IndexTriangle tri = _triangles[i];
				vertexFaces[tri.V1].Add(new PackedIndex(i));
				vertexFaces[tri.V2].Add(new PackedIndex(i));
				vertexFaces[tri.V3].Add(new PackedIndex(i));
			}
			// Three normals per triangle is the largest count either averaging pass can produce,
			// so it serves as the capacity.
			List<Vector3D> normals = new List<Vector3D>(_triangles.Length * 3);
			for (int v = 0; v < vertexFaces.Length; v++)
			{
				int count = vertexFaces[v].Count;
				Vector3D sum = new Vector3D();
				for (int j = 0; j < count; j++)
				{
					sum += faceNormals[vertexFaces[v][j].Vertex];
				}
				sum.Normalize();
				int normalIndex = -1;
				for (int j = 0; j < count; j++)
				{
					PackedIndex entry = vertexFaces[v][j];
					if (normalIndex == -1)
					{
						normals.Add(sum);
						normalIndex = normals.Count - 1;
					}
					SmoothTriangle smooth = (SmoothTriangle)_triangles[entry.Vertex];
					if (smooth.V1 == v)
					{
						smooth.N1 = normalIndex;
					}
					else if (smooth.V2 == v)
					{
						smooth.N2 = normalIndex;
					}
					else
					{
						smooth.N3 = normalIndex;
					}
				}
			}
			_normals = normals.ToArray();
		}
		internal Vector3D[] CalculateFaceNormals()
		{
			return CalculateFaceNormals(_triangles, opa);
		}
		/// <summary>
		/// With u = p1 − p3 and w = p2 − p1, the cross product u × w equals (p2 − p1) × (p3 − p1).
		/// It points to the side from which V1, V2, V3 run counterclockwise. Example: (0,0,0),
		/// (1,0,0), (0,1,0) gives u = (0,−1,0), w = (1,0,0) and a normal of (0,0,1). When Normalize
		/// returns false, AxisX is stored instead.
		/// </summary>
		private static Vector3D[] CalculateFaceNormals(IList<IndexTriangle> triangles, Point3D[] vertices)
		{
			int count = triangles.Count;
			Vector3D[] normals = new Vector3D[count];
			for (int i = 0; i < count; i++)
			{
				IndexTriangle tri = triangles[i];
				Point3D p1 = vertices[tri.V1];
				Point3D p2 = vertices[tri.V2];
				Point3D p3 = vertices[tri.V3];
				double[] u = new double[] { p1.X - p3.X, p1.Y - p3.Y, p1.Z - p3.Z };
				double[] w = new double[] { p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z };
				normals[i] = new Vector3D(u[1] * w[2] - u[2] * w[1], u[2] * w[0] - u[0] * w[2], u[0] * w[1] - u[1] * w[0]);
				if (!normals[i].Normalize())
				{
					normals[i] = Vector3D.AxisX;
				}
			}
			return normals;
		}
		/// <summary>
		/// Uses the same RegenMode rule as UpdateNormals: it only changes a value that is still at
		/// the default.
		/// </summary>
		public virtual void ComputeEdges()
		{
			UpdateEdges();
			if (RegenMode == default(regenType))
			{
				RegenMode = regenType.CompileOnly;
			}
		}
		/// <summary>
		/// LightWeight meshes keep _edges as they are. Edge styles other than Free and Sharp also
		/// leave _edges unchanged.
		/// </summary>
		private void UpdateEdges()
		{
			if (LightWeight)
			{
				return;
			}
			switch (_edgeStyle)
			{
				case edgeStyleType.Free:
					_edges = GetFreeEdges(_triangles, false);
					break;
				case edgeStyleType.Sharp:
					_edges = GetSharpEdges(_smoothingAngle, _triangles, opa);
					break;
			}
		}
		/// <summary>
		/// BuildEdgeLines indexes oph directly, so the table is built first when it is null.
		/// </summary>
		private IndexLine[] GetFreeEdges(IList<IndexTriangle> triangles, bool oriented)
		{
			if (oph == null)
			{
				RefreshEdgeCache(true);
			}
			return BuildEdgeLines(triangles, oriented);
		}
		/// <summary>
		/// Takes the triangle that owns the highest vertex as a sample, and flips the whole mesh
		/// when the vector built from its three corners points more than 90° away from +Z. Only a
		/// strictly greater Z replaces the candidate, so on ties the first triangle found is kept.
		/// Because one triangle decides for all, the result holds for the rest only if their
		/// windings already agree.
		/// </summary>
		public void FlipOutward()
		{
			double maxZ = double.MinValue;
			int topIndex = 0;
			// Every triangle is scanned, starting from triangle 0. An empty triangle array throws
			// at the indexing below.
			for (int i = 0; i < _triangles.Length; i++)
			{
				IndexTriangle tri = _triangles[i];
				if (opa[tri.V1].Z > maxZ)
				{
					maxZ = opa[tri.V1].Z;
					topIndex = i;
				}
				if (opa[tri.V2].Z > maxZ)
				{
					maxZ = opa[tri.V2].Z;
					topIndex = i;
				}
				if (opa[tri.V3].Z > maxZ)
				{
					maxZ = opa[tri.V3].Z;
					topIndex = i;
				}
			}
			IndexTriangle top = _triangles[topIndex];
			if (Vector3D.AngleBetween(new Vector3D(opa[top.V1], opa[top.V2], opa[top.V3]), Vector3D.AxisZ) > Math.PI / 2)
			{
				FlipNormal();
			}
		}
		/// <summary>
		/// Columns 0 and 1 of each oph row hold the edge's vertex indices, and columns 2 and 3 hold
		/// triangle indices. A −1 in column 3 means one triangle uses the edge, so it is a free
		/// (boundary) edge. With oriented set, the edge is emitted in the direction its single
		/// triangle walks it.
		/// </summary>
		private IndexLine[] BuildEdgeLines(IList<IndexTriangle> triangles, bool oriented)
		{
			List<IndexLine> lines = new List<IndexLine>();
			if (oriented)
			{
				for (int i = 0; i < oph.GetLength(0); i++)
				{
					if (oph[i, 3] == -1)
					{
						if (IsReversedEdge(triangles[oph[i, 2]], oph[i, 0], oph[i, 1]))
						{
							lines.Add(new IndexLine(oph[i, 1], oph[i, 0]));
						}
						else
						{
							lines.Add(new IndexLine(oph[i, 0], oph[i, 1]));
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < oph.GetLength(0); i++)
				{
					if (oph[i, 3] == -1)
					{
						lines.Add(new IndexLine(oph[i, 0], oph[i, 1]));
					}
				}
			}
			return lines.ToArray();
		}
		/// <summary>
		/// Returns false only when start→end follows the V1→V2→V3→V1 cycle. Anything else,
		/// including an edge that is not in the triangle, counts as reversed. Example: for (4,7,9),
		/// 7→9 and 9→4 are forward and 9→7 is reversed.
		/// </summary>
		private static bool IsReversedEdge(IndexTriangle tri, int start, int end)
		{
			if (start == tri.V1 && end == tri.V2)
			{
				return false;
			}
			if (start == tri.V2 && end == tri.V3)
			{
				return false;
			}
			if (start == tri.V3 && end == tri.V1)
			{
				return false;
			}
			return true;
		}
		internal IndexLine[] GetSharpEdges(double angle, IList<IndexTriangle> triangles, Point3D[] vertices)
		{
			if (oph == null)
			{
				RefreshEdgeCache(true);
			}
			return FilterSharpEdges(angle, triangles, vertices);
		}
		/// <summary>
		/// Keeps each boundary edge, plus each interior edge whose two face normals have a scalar
		/// product at or below cos(angle). For unit normals that product is the cosine of the fold
		/// angle, as in the explicit dot product in ComputeSmoothNormals. With angle π/6, a 90°
		/// fold (0) is kept and a 10° fold (about 0.985) is dropped.
		/// </summary>
		private IndexLine[] FilterSharpEdges(double angle, IList<IndexTriangle> triangles, Point3D[] vertices)
		{
			List<IndexLine> lines = new List<IndexLine>(oph.GetLength(0));
			double cosAngle = Math.Cos(angle);
			Vector3D[] faceNormals = CalculateFaceNormals(triangles, vertices);
			for (int i = 0; i < oph.GetLength(0); i++)
			{
				if (oph[i, 3] == -1)
				{
					lines.Add(new IndexLine(oph[i, 0], oph[i, 1]));
				}
				else if (faceNormals[oph[i, 2]] * faceNormals[oph[i, 3]] <= cosAngle)
				{
					lines.Add(new IndexLine(oph[i, 0], oph[i, 1]));
				}
			}
			return lines.ToArray();
		}
		/// <summary>
		/// Reverses each triangle's winding and negates each stored normal in place, so face
		/// normals recomputed later agree with the stored shading normals. A null _normals stays
		/// null.
		/// </summary>
		public void FlipNormal()
		{
			devDept.Geometry.UtilityEx.FlipTriangleWinding(_triangles);
			if (_normals != null)
			{
				for (int i = 0; i < _normals.Length; i++)
				{
					_normals[i].Negate();
				}
			}
		}
		/// <summary>
		/// Copies only the source entries that the triangles reference into the mesh arrays,
		/// numbered in first-use order, and rewrites the indices to match. Example: references 5,
		/// 2, 5, 8 give opa = [p5, p2, p8] and indices 0, 1, 0, 2. Each count argument must be at
		/// least the number of distinct indices used. Slots beyond that stay at their default
		/// values.
		/// </summary>
		internal void ImportVertexData(List<Point3D> points, List<PointF> texCoords, List<Vector3D> normals, int vertexCount, int normalCount, int texCoordCount)
		{
			int next = 0;
			int[] map = CreateIndexMap(points.Count);
			opa = new Point3D[vertexCount];
			for (int i = 0; i < _triangles.Length; i++)
			{
				IndexTriangle tri = _triangles[i];
				tri.V1 = RemapIndex(tri.V1, points, opa, map, ref next);
				tri.V2 = RemapIndex(tri.V2, points, opa, map, ref next);
				tri.V3 = RemapIndex(tri.V3, points, opa, map, ref next);
			}
			if (normals != null)
			{
				map = CreateIndexMap(normals.Count);
				// map and next are reset for each kind of data, because normal and texture indices
				// are numbered independently of vertex indices.
				next = 0;
				_normals = new Vector3D[normalCount];
				for (int i = 0; i < _triangles.Length; i++)
				{
					// When normals is given, every triangle must be a SmoothTriangle. A negative
					// N1 leaves all three normal indices of that triangle unchanged.
					SmoothTriangle smooth = (SmoothTriangle)_triangles[i];
					if (smooth.N1 > -1)
					{
						smooth.N1 = RemapIndex(smooth.N1, normals, _normals, map, ref next);
						smooth.N2 = RemapIndex(smooth.N2, normals, _normals, map, ref next);
						smooth.N3 = RemapIndex(smooth.N3, normals, _normals, map, ref next);
					}
				}
			}
			if (texCoords != null && texCoords.Count > 0)
			{
				// Texture coordinates are remapped only for Rich natures; in other cases
				// _texCoords is not touched.
				if (_meshNature == natureType.RichPlain || _meshNature == natureType.RichSmooth)
				{
					map = CreateIndexMap(texCoords.Count);
					next = 0;
					_texCoords = new PointF[texCoordCount];
					for (int i = 0; i < _triangles.Length; i++)
					{
						ITriangleSupportsTextureCoords rich = (ITriangleSupportsTextureCoords)_triangles[i];
						if (rich.T1 > -1)
						{
							rich.T1 = RemapIndex(rich.T1, texCoords, _texCoords, map, ref next);
							rich.T2 = RemapIndex(rich.T2, texCoords, _texCoords, map, ref next);
							rich.T3 = RemapIndex(rich.T3, texCoords, _texCoords, map, ref next);
						}
					}
				}
			}
		}
		private int[] CreateIndexMap(int count)
		{
			int[] map = new int[count];
			for (int i = 0; i < count; i++)
			{
				map[i] = -1;
			}
			return map;
		}
		/// <summary>
		/// map[oldIndex] stays −1 until the source entry is first used. On first use the entry's
		/// Clone goes into slot next and that slot is recorded; later uses return the recorded
		/// slot.
		/// </summary>
		private int RemapIndex<T>(int oldIndex, List<T> source, T[] target, int[] map, ref int next) where T : ICloneable
		{
			int index = map[oldIndex];
			if (index == -1)
			{
				target[next] = (T)source[oldIndex].Clone();
				index = next;
				map[oldIndex] = next;
				next++;
			}
			return index;
		}
		/// <summary>
		/// PointF is a struct, so plain assignment stores its value and no Clone is needed.
		/// </summary>
		private int RemapIndex(int oldIndex, List<PointF> source, PointF[] target, int[] map, ref int next)
		{
			int index = map[oldIndex];
			if (index == -1)
			{
				target[next] = source[oldIndex];
				index = next;
				map[oldIndex] = next;
				next++;
			}
			return index;
		}
		/// <summary>
		/// A transform for which IsReversed is true gets its winding flipped back after the
		/// vertices move. With normals present, they are transformed in place, only a compile is
		/// requested, the bounding box is updated, and opg and ooy are set to null. Without
		/// normals, a full regeneration is requested. A uniform scale transforms the oriented box
		/// directly; any other scale rebuilds it.
		/// </summary>
		public override void TransformBy(Transformation transform)
		{
			TransformAllVertices(transform, false, true);
			if (transform.IsReversed())
			{
				devDept.Geometry.UtilityEx.FlipTriangleWinding(_triangles);
			}
			if (_normals != null)
			{
				devDept.Geometry.Utility.TransformNormals(transform, _normals);
				if (RegenMode == default(regenType))
				{
					RegenMode = regenType.CompileOnly;
				}
				UpdateBoundingBox(null);
				opg = null;
				ooy = null;
			}
			else
			{
				RegenMode = regenType.RegenAndCompile;
			}
			if (OrientedBounding != null)
			{
				if (transform.IsScaleFactorUniform())
				{
					OrientedBounding.vbd(transform);
					return;
				}
				UpdateOrientedBoundingBox(new TraversalParams((Transformation)null, (Environment)null), false);
				OrientedBounding.vba = true;
			}
		}
		/// <summary>
		/// WeldVertices uses a tolerance derived from the bounding box, while Weld(maxGap) takes an
		/// absolute gap. Both drop triangles that collapse, clear _edges and request full
		/// regeneration.
		/// </summary>
		public void Weld()
		{
			WeldVertices(ref opa, ref _triangles);
			_edges = null;
			RegenMode = regenType.RegenAndCompile;
		}
		public void Weld(double maxGap)
		{
			int[] map;
			WeldVerticesMapped(ref opa, ref _triangles, maxGap, out map);
			_edges = null;
			RegenMode = regenType.RegenAndCompile;
		}
		internal static void WeldVertices(ref Point3D[] vertices, ref IndexTriangle[] triangles)
		{
			Point3D min, max;
			devDept.Geometry.Utility.ComputeBoundingBox<Point3D>(vertices, out min, out max);
			Size3D size = new Size3D(min, max);
			int[] map;
			// The tolerance is one billionth of the box diagonal. For example, a diagonal of 1000
			// gives 1e-6.
			WeldVerticesMapped(ref vertices, ref triangles, size.Diagonal * 1e-09, out map);
		}
		/// <summary>
		/// After remapping, a triangle with any two corners on the same welded vertex has collapsed
		/// and is dropped. Kept triangles are the same objects, now mutated. map gives the new
		/// index for each old vertex index.
		/// </summary>
		internal static void WeldVerticesMapped(ref Point3D[] vertices, ref IndexTriangle[] triangles, double tolerance, out int[] map)
		{
			int count = vertices.Length;
			Point3D[] merged = MergeCoincidentPoints(vertices, ref count, tolerance, out map);
			List<IndexTriangle> kept = new List<IndexTriangle>(triangles.Length);
			for (int i = 0; i < triangles.Length; i++)
			{
				IndexTriangle tri = triangles[i];
				tri.V1 = map[tri.V1];
				tri.V2 = map[tri.V2];
				tri.V3 = map[tri.V3];
				if (tri.V1 != tri.V2 && tri.V2 != tri.V3 && tri.V1 != tri.V3)
				{
					kept.Add(tri);
				}
			}
			triangles = kept.ToArray();
			vertices = new Point3D[count];
			Array.Copy(merged, vertices, count);
		}
		/// <summary>
		/// Unlike WeldVerticesMapped, this keeps every triangle, even one that has collapsed, and
		/// rewrites the indices inside the caller's array.
		/// </summary>
		internal static void WeldVerticesInPlace(ref Point3D[] vertices, IndexTriangle[] triangles, double tolerance)
		{
			int count = vertices.Length;
			int[] map;
			Point3D[] merged = MergeCoincidentPoints(vertices, ref count, tolerance, out map);
			for (int i = 0; i < triangles.Length; i++)
			{
				IndexTriangle tri = triangles[i];
				tri.V1 = map[tri.V1];
				tri.V2 = map[tri.V2];
				tri.V3 = map[tri.V3];
			}
			vertices = new Point3D[count];
			Array.Copy(merged, vertices, count);
		}
		/// <summary>
		/// Edges are remapped with the same map but never removed, even when both ends land on one
		/// vertex.
		/// </summary>
		internal static void WeldVerticesAndEdges(ref Point3D[] vertices, ref IndexTriangle[] triangles, IndexLine[] edges, double tolerance)
		{
			int[] map;
			WeldVerticesMapped(ref vertices, ref triangles, tolerance, out map);
			if (edges != null)
			{
				foreach (IndexLine edge in edges)
				{
					edge.V1 = map[edge.V1];
					edge.V2 = map[edge.V2];
				}
			}
		}
		/// <summary>
		/// Compares each point with the representatives kept so far and joins the first one whose
		/// X, Y and Z each differ by less than tolerance. This is a box test, not a distance test.
		/// Representatives are the first point of each cluster, so with tolerance 0.1 the X values
		/// 0, 0.08 and 0.16 map to 0, 0 and a new point. A tolerance of 0 merges nothing. On
		/// return, count holds the number of distinct points, and only that many leading entries of
		/// merged are meaningful.
		/// </summary>
		internal static Point3D[] MergeCoincidentPoints(Point3D[] points, ref int count, double tolerance, out int[] map)
		{
			Point3D[] merged = new Point3D[count];
			map = new int[points.Length];
			for (int i = 0; i < count; i++)
			{
				merged[i] = (Point3D)points[i].Clone();
			}
			int mergedCount = 0;
			for (int i = 0; i < count; i++)
			{
				int match = -1;
				for (int j = 0; j < mergedCount; j++)
				{
					if (Math.Abs(points[i].X - merged[j].X) < tolerance && Math.Abs(points[i].Y - merged[j].Y) < tolerance && Math.Abs(points[i].Z - merged[j].Z) < tolerance)
					{
						match = j;
						break;
					}
				}
				if (match == -1)
				{
					merged[mergedCount] = (Point3D)points[i].Clone();
					match = mergedCount;
					mergedCount++;
				}
				map[i] = match;
			}
			count = mergedCount;
			return merged;
		}
		/// <summary>
		/// Hits gather in a SortedList keyed by double and come back in ascending key order. When
		/// ooy is set it is searched as an Octree; otherwise every triangle in opa and _triangles
		/// is tested.
		/// </summary>
		public IList<HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg)
		{
			SortedList<double, HitTriangle> hits = new SortedList<double, HitTriangle>();
			if (ooy == null)
			{
				FindClosestTriangle(transf, seg, (IList<Point3D>)opa, (IList<IndexTriangle>)_triangles, 0, -1, -1, hits);
			}
			else
			{
				((Octree)ooy).FindClosestTriangle(seg, transf, hits);
			}
			return hits.Values;
		}
		/// <summary>
		/// v holds three consecutive corners per triangle. Points with exactly equal coordinates
		/// (no tolerance) share one index, numbered in first-appearance order. Example: A,B,C,C,B,D
		/// gives vertices A,B,C,D and triangles (0,1,2) and (2,1,3). Each triangle becomes a
		/// SmoothTriangle with normal indices 0. One or two trailing points beyond a multiple of
		/// three still enter opa but belong to no triangle.
		/// </summary>
		public void FromTriangles(Point3D[] v)
		{
			int count = v.Length;
			int[] map = new int[count];
			for (int i = 0; i < count; i++)
			{
				map[i] = -1;
			}
			int uniqueCount = 0;
			for (int i = 0; i < count; i++)
			{
				if (map[i] == -1)
				{
					map[i] = uniqueCount;
					for (int j = i; j < count; j++)
					{
						if (map[j] == -1 && v[i].X == v[j].X && v[i].Y == v[j].Y && v[i].Z == v[j].Z)
						{
							map[j] = uniqueCount;
						}
					}
					uniqueCount++;
				}
			}
			int triangleCount = v.Length / 3;
			_triangles = new SmoothTriangle[triangleCount];
			for (int i = 0; i < triangleCount; i++)
			{
				_triangles[i] = new SmoothTriangle(map[i * 3], map[i * 3 + 1], map[i * 3 + 2], 0, 0, 0);
			}
			opa = new Point3D[uniqueCount];
			for (int i = 0; i < v.Length; i++)
			{
				// Equal points write the same slot, and since their coordinates match, the final
				// value is the same.
				opa[map[i]] = v[i];
			}
		}
		/// <summary>
		/// Each row holds the X, Y, Z of V1, V2 and V3 of one triangle, nine values in all.
		/// </summary>
		internal override double[,] GetTriangleCoordinates(double chordalError, double angularTolerance, BlockKeyedCollection blocks)
		{
			double[,] coords = new double[_triangles.Length, 9];
			for (int i = 0; i < _triangles.Length; i++)
			{
				IndexTriangle tri = _triangles[i];
				coords[i, 0] = opa[tri.V1].X;
				coords[i, 1] = opa[tri.V1].Y;
				coords[i, 2] = opa[tri.V1].Z;
				coords[i, 3] = opa[tri.V2].X;
				coords[i, 4] = opa[tri.V2].Y;
				coords[i, 5] = opa[tri.V2].Z;
				coords[i, 6] = opa[tri.V3].X;
				coords[i, 7] = opa[tri.V3].Y;
				coords[i, 8] = opa[tri.V3].Z;
			}
			return coords;
		}
		public override EntitySurrogate ConvertToSurrogate()
		{
			return new MeshSurrogate(this);
		}
		/// <summary>
		/// Non-empty normals are always required. Edges are required only when EdgeStyle differs
		/// from its default value.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]internal override bool HasRenderableData()
		{
			return Normals != null && Normals.Length != 0 && (EdgeStyle == default(edgeStyleType) || Edges != null && Edges.Length != 0);
		}
		/// <summary>
		/// Each value is stored under a key obtained from StringResolver.Lookup by number, after
		/// the base entity's data.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			info.AddValue(StringResolver.Lookup(965881315), _meshNature);
			info.AddValue(StringResolver.Lookup(965874608), opa);
			info.AddValue(StringResolver.Lookup(965881333), opc);
			info.AddValue(StringResolver.Lookup(965881284), opd);
			info.AddValue(StringResolver.Lookup(965881299), _triangles);
			info.AddValue(StringResolver.Lookup(965881251), _normalAveraging);
			info.AddValue(StringResolver.Lookup(965881231), _smoothingAngle);
			info.AddValue(StringResolver.Lookup(966190017), _normals);
			info.AddValue(StringResolver.Lookup(965881237), _edgeStyle);
			info.AddValue(StringResolver.Lookup(965871829), _edges);
			info.AddValue(StringResolver.Lookup(965881190), _texCoords);
			info.AddValue(StringResolver.Lookup(965881152), LightWeight);
		}
		public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks,LayerKeyedCollection layers)
		{
			// The estimate comes from a sampling of the vertex array alone.
			return devDept.Geometry.Utility.GetSampling<Point3D>(opa);
		}
		public virtual Mesh[] GetPolygonMeshes()
		{
			return new Mesh[] { this };
		}
		/// <summary>
		/// Fails when either nature field is at its default, or when opa, _triangles or any of
		/// their elements is null. Normals and their elements are checked only when RegenMode is
		/// not RegenAndCompile.
		/// </summary>
		public override bool IsValid()
		{
			if (entityNature == default(entityNatureType))
			{
				return false;
			}
			if (_meshNature == default(natureType))
			{
				return false;
			}
			if (opa == null)
			{
				return false;
			}
			foreach (Point3D point in opa)
			{
				if (point == null)
				{
					return false;
				}
			}
			if (_triangles == null)
			{
				return false;
			}
			foreach (IndexTriangle tri in _triangles)
			{
				if (tri == null)
				{
					return false;
				}
			}
			if (RegenMode != regenType.RegenAndCompile)
			{
				if (_normals == null)
				{
					return false;
				}
				foreach (Vector3D normal in _normals)
				{
					if (normal == null)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Reports true when no row of the edge table has −1 in column 3, meaning every edge is
		/// shared by two triangles. A LightWeight mesh builds the table for this check and then
		/// sets oph back to null.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				int[,] a=oph;
				if(a == null)
				{
					RefreshEdgeCache(true);
					a=oph;
					if(LightWeight)
					{
						oph=null;
					}
				}
				for(int b=0;b < a.GetLength(0);b++)
				{
					if(a[b,3] == -1)
					{
						return false;
					}
				}
				return true;
			}
		}
		internal override void Render2(RenderParams2 renderParams)
		{
			// Vertices, normals, triangles and texture coordinates are passed to the exporter as
			// indexed arrays.
			SceneExporter.ExportIndexedTriangles(renderParams, Vertices, Normals, Triangles, TextureCoords);
		}
	}
}
