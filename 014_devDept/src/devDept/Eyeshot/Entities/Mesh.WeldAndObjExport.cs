using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Drawing;

using devDept.Graphics;

using devDept.Serialization;
using devDept.Geometry;
using System.Runtime.Serialization;

namespace devDept.Eyeshot.Entities
{
	/// <summary>Polygon Mesh</summary>
    public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshSource
    {
		/// <summary>Internal method that retrieves the index data of the edges</summary>
        internal IndexLine[] GetFeatureEdges(double angle, IList<IndexTriangle> triangles, Point3D[] points)
		{
			// The edge table is built lazily on first request and then reused, so later angle
			// queries do not rebuild it.
			if (jwj == null) // if edges are not calculated
			{
				kdu(true);
			}

			return FilterEdgesByAngle(angle, triangles, points);
		}

		/// <summary>Internal method that retrieves the index data of the edges at a certain angle</summary>
        /// <remarks>Assumes the edge table is not null</remarks>
        private IndexLine[] FilterEdgesByAngle(double angle, IList<IndexTriangle> triangles, Point3D[] points)
		{
			// The capacity is sized for the worst case, where every edge passes the filter.
			List<IndexLine> result = new List<IndexLine>(jwj.GetLength(0));
			double cosAngle = Math.Cos(angle);

			Vector3D[] triangleNormals = kdy(triangles, points);

			// Each row of the edge table holds the two vertex indices in columns 0 and 1 and the
			// two adjacent triangle indices in columns 2 and 3. A value of -1 in column 3 marks an
			// edge used by only one triangle.
			for (int i = 0; i < jwj.GetLength(0); i++)
			{
				// Boundary edges are always returned, whatever the angle, so open borders stay
				// visible.
				if (jwj[i, 3] == -1) // if second triangle is missing
				{
					result.Add(new IndexLine(jwj[i, 0], jwj[i, 1]));
				}
				else
				{
					// The dot product is compared with the cosine, so a larger angle between face
					// normals gives a smaller value. For unit normals and angle = PI/6, cosAngle
					// is about 0.866, and an edge is kept when its faces meet at 30 degrees or
					// more.
					if (triangleNormals[jwj[i, 2]] * triangleNormals[jwj[i, 3]] <= cosAngle)
						result.Add(new IndexLine(jwj[i, 0], jwj[i, 1]));
				}
			}

			return result.ToArray();
		}

		/// <summary>Flips the normal of this mesh passed as a parameter. Basically swaps the 2nd and 3rd vertexes of each triangle of the mesh.</summary>
        public void FlipNormal()
		{
			// Swapping winding alone would leave shading normals pointing the old way, so both are
			// flipped together.
			UtilityEx.FlipTriangleWinding(_triangles);

			if (_normals != null)
			{
				for (int i = 0; i < _normals.Length; i++)
				{
					_normals[i].Negate();
				}
			}
		}

		/// <summary>Corrects the mesh so that the indexes of vertices, normals, etc. aren't in random order.</summary>
        internal void CompactVertexData(List<Point3D> points, List<PointF> texCoords, List<Vector3D> normals, int vertexCount, int normalCount, int texCoordCount)
		{
			int k, l, m;
			int next = 0;

			int[] indexMap;

			// Vertices
			indexMap = CreateIndexMap(points.Count);

			// Slots are filled in the order triangles first reference them. Points that no
			// triangle references are dropped, and vertexCount must be at least the number of
			// distinct referenced points.
			jwc = new Point3D[vertexCount];

			// Handle Vertices
			for (k = 0; k < _triangles.Length; k++)
			{
				IndexTriangle triangle = _triangles[k];
				// V1, V2 and V3 are remapped in place on the triangle objects, so _triangles ends
				// up pointing into the new compact array.
				triangle.V1 = ReindexItem(triangle.V1, points, jwc, indexMap, ref next);
				triangle.V2 = ReindexItem(triangle.V2, points, jwc, indexMap, ref next);
				triangle.V3 = ReindexItem(triangle.V3, points, jwc, indexMap, ref next);
			}

			// Normals
			if (normals != null)
			{
				indexMap = CreateIndexMap(normals.Count);
				next = 0;
				_normals = new Vector3D[normalCount];

				for (l = 0; l < _triangles.Length; l++)
				{
					// This branch requires every triangle to be a SmoothTriangle, or the cast
					// throws. Triangles with N1 at -1 keep their normal indices unchanged.
					SmoothTriangle smoothTriangle = (SmoothTriangle)_triangles[l];
					if (smoothTriangle.N1 > -1)
					{
						smoothTriangle.N1 = ReindexItem(smoothTriangle.N1, normals, _normals, indexMap, ref next);
						smoothTriangle.N2 = ReindexItem(smoothTriangle.N2, normals, _normals, indexMap, ref next);
						smoothTriangle.N3 = ReindexItem(smoothTriangle.N3, normals, _normals, indexMap, ref next);
					}
				}
			}

			// _texCoords
			if (texCoords != null && texCoords.Count > 0)
			{
				// Texture indices exist only on Rich triangle types, so other natures skip this
				// block even when coordinates are supplied.
				if (_meshNature == natureType.RichPlain || _meshNature == natureType.RichSmooth)
				{
					indexMap = CreateIndexMap(texCoords.Count);
					next = 0;
					_texCoords = new PointF[texCoordCount];

					for (m = 0; m < _triangles.Length; m++)
					{
						ITriangleSupportsTextureCoords richTriangle = (ITriangleSupportsTextureCoords)_triangles[m];
						if (richTriangle.T1 > -1)
						{
							richTriangle.T1 = ReindexTexCoord(richTriangle.T1, texCoords, _texCoords, indexMap, ref next);
							richTriangle.T2 = ReindexTexCoord(richTriangle.T2, texCoords, _texCoords, indexMap, ref next);
							richTriangle.T3 = ReindexTexCoord(richTriangle.T3, texCoords, _texCoords, indexMap, ref next);
						}
					}
				}
			}
		}

		/// <summary>Creates an index array of the given size with every entry set to -1.</summary>
        private int[] CreateIndexMap(int size)
		{
			int[] map = new int[size];
			for (int i = 0; i < size; i++)
			{
				map[i] = -1;
			}

			return map;
		}

		/// <summary>Calculates new values given the current value and the index value.</summary>
		private int ReindexItem<T>(int index, List<T> source, T[] target, int[] indexMap, ref int next) where T : ICloneable
		{
			// The map holds -1 until a source index is first seen. After that, every later
			// reference reuses the same compact slot.
			int newIndex = indexMap[index];
			if (newIndex == -1)
			{
				// Items are cloned so the compact arrays share no instances with the caller's
				// lists.
				target[next] = (T)source[index].Clone();
				indexMap[index] = newIndex = next++;
			}

			return newIndex;
		}

		/// <summary>Calculates new values given the current value and the index value.</summary>
		private int ReindexTexCoord(int index, List<PointF> source, PointF[] target, int[] indexMap, ref int next)
		{
			int newIndex = indexMap[index];
			if (newIndex == -1)
			{
				// PointF is a struct, so plain assignment copies it.
				target[next] = source[index];
				indexMap[index] = newIndex = next++;
			}

			return newIndex;
		}

		/// <summary>Transforms the entity by the supplied transformation matrix.</summary>
		/// <param name="transform">Transformation matrix</param>
        public override void TransformBy(Transformation transform)
		{
			TransformAllVertices(transform, false, true);

			// A mirroring transform reverses orientation, so winding is flipped to keep front
			// faces consistent with the transformed geometry.
			if (transform.IsReversed())
			{
				UtilityEx.FlipTriangleWinding(_triangles);
			}

			// vertex normals
			if (_normals != null)
			{
				Utility.TransformNormals(transform, _normals);

				// When vertex normals are already present, the mesh only needs recompiling and not
				// a full regeneration, unless a stronger mode is already pending.
				if (RegenMode == regenType.None)
				{
					RegenMode = regenType.CompileOnly;
				}

				UpdateBoundingBox(null);
				// Cached data derived from the old positions is discarded so it is rebuilt for the
				// new geometry.
				jwi = null;
				jvz = null;
			}
			else
			{
				// Without stored normals, a full regeneration is requested so they get computed.
				RegenMode = regenType.RegenAndCompile;
			}

			// Transformation of the Oriented Bounding Box (OBB)
			if (OrientedBounding != null)
			{
				if (transform.IsScaleFactorUniform())
				{
					//independent of translation or rotation, a uniform scalefactor just stretches the x,y and z direction of the OBB by the scalefactor
					OrientedBounding.qhr(transform);
				}
				else
				{
					//in the case of a dependent scalefactor or mirroring, we have to recalculate the OBB.
					//the recalculated OBB may, or may not, be equal to the transformation of the old OBB.
					UpdateOrientedBoundingBox(new TraversalParams((Transformation)null, (Environment)null), false);
					// This flag is set only on the recomputed path, not when the existing box is
					// transformed.
					OrientedBounding.qho = true;
				}
			}
		}

		///<summary>Weld vertices that are coincident.</summary>
        public void Weld()
		{
			WeldVertices(ref jwc, ref _triangles);
			// Welding changes vertex indices, so previously computed edges would point to the
			// wrong vertices.
			_edges = null;

			RegenMode = regenType.RegenAndCompile;
		}

		///<summary>Weld vertices that are at a certain distance less than maxGap from each other.</summary>
        public void Weld(double maxGap)
		{
			int[] indexMap;
			WeldVerticesWithMap(ref jwc, ref _triangles, maxGap, out indexMap); // No edges to handle in this case.

			_edges = null;

			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>Weld vertices that are coincident, using a tolerance relative to the size of the bounding box.</summary>
        /// <remarks>Updates the arrays of vertices and triangles.</remarks>
        internal static void WeldVertices(ref Point3D[] points, ref IndexTriangle[] triangles)
		{
			Point3D min, max;
			Utility.ComputeBoundingBox(points, out min, out max);

			Size3D size = new Size3D(min, max);

			int[] indexMap;
			// The tolerance scales with model size. For example, a bounding box diagonal of 10
			// gives a gap of 1e-8.
			WeldVerticesWithMap(ref points, ref triangles, size.Diagonal * 1e-9, out indexMap); // No edges to handle in this case.
		}

		/// <summary>Weld vertices that are at a certain distance less than maxGap from each other.</summary>
        internal static void WeldVerticesWithMap(ref Point3D[] points, ref IndexTriangle[] triangles, double maxGap, out int[] indexMap)
		{
			int i;
			int count = points.Length;

			// count goes in as the number of input points and comes back as the number of distinct
			// points.
			Point3D[] merged = MergeCoincidentPoints(points, ref count, maxGap, out indexMap);

			List<IndexTriangle> kept = new List<IndexTriangle>(triangles.Length);
			for (i = 0; i < triangles.Length; i++)
			{
				IndexTriangle triangle = triangles[i];
				triangle.V1 = indexMap[triangle.V1];
				triangle.V2 = indexMap[triangle.V2];
				triangle.V3 = indexMap[triangle.V3];

				// Removes degenerate triangles
				if (triangle.V1 != triangle.V2 && triangle.V2 != triangle.V3 && triangle.V1 != triangle.V3)
				{
					kept.Add(triangle);
				}
			}
			triangles = kept.ToArray();

			// The merged buffer has room for every input point, so it is trimmed to the distinct
			// count.
			points = new Point3D[count];
			Array.Copy(merged, points, count);
		}

		/// <summary>Weld vertices that are at a certain distance less than maxGap from each other.</summary>
        /// <remarks>Updates the arrays of vertices and triangles</remarks>
        internal static void WeldVerticesInPlace(ref Point3D[] points, IndexTriangle[] triangles, double maxGap)
		{
			int count = points.Length;

			int[] indexMap;
			Point3D[] merged = MergeCoincidentPoints(points, ref count, maxGap, out indexMap);

			// Unlike WeldVerticesWithMap, degenerate triangles are kept here, so the array length
			// and triangle indices do not change.
			for (int i = 0; i < triangles.Length; i++)
			{
				IndexTriangle triangle = triangles[i];
				triangle.V1 = indexMap[triangle.V1];
				triangle.V2 = indexMap[triangle.V2];
				triangle.V3 = indexMap[triangle.V3];
			}

			points = new Point3D[count];
			Array.Copy(merged, points, count);
		}

		/// <summary>Weld vertices that are at a certain distance less than maxGap from each other.</summary>
        /// <remarks>Updates arrays of vertices, triangles and edges</remarks>
        internal static void WeldVerticesAndLines(ref Point3D[] points, ref IndexTriangle[] triangles, IndexLine[] lines, double maxGap)
		{
			int[] indexMap;

			// Mesh
			WeldVerticesWithMap(ref points, ref triangles, maxGap, out indexMap);

			// Wired 
			if (lines != null)
			{
				foreach (IndexLine line in lines)
				{
					// Lines are remapped with the same map as the triangles, but degenerate lines
					// are not removed.
					line.V1 = indexMap[line.V1];
					line.V2 = indexMap[line.V2];
				}
			}
		}

		/// <summary>Weld vertices that are at a certain distance less than maxGap from each other.</summary>
        private static Point3D[] MergeCoincidentPoints(Point3D[] points, ref int count, double maxGap, out int[] indexMap)
		{
			indexMap = new int[points.Length];
			Point3D[] merged = new Point3D[count];

			for (int k = 0; k < count; k++)
			{
				merged[k] = (Point3D)points[k].Clone();
			}

			int j;
			int mergedCount = 0;
			for (int i = 0; i < count; i++)
			{
				for (j = 0; j < mergedCount; j++)
				{
					// The test is per axis, so two points count as coincident inside a cube of
					// half-side maxGap, not a sphere. The gap is strict, so a maxGap of 0 never
					// merges anything.
					if (Math.Abs(points[i].X - merged[j].X) < maxGap && Math.Abs(points[i].Y - merged[j].Y) < maxGap && Math.Abs(points[i].Z - merged[j].Z) < maxGap)
					{
						break;
					}
				}

				// Reaching mergedCount means no earlier representative matched. The point then
				// becomes a new representative, and the first point of a cluster is the one kept.
				if (j == mergedCount)
				{
					merged[mergedCount] = (Point3D)points[i].Clone();
					mergedCount++;
				}

				// Every input index maps to the representative's slot. Each point is compared with
				// every representative, so the cost grows with points times distinct points.
				indexMap[i] = j;
			}
			count = mergedCount;

			return merged;
		}

		/// <summary>Search ray intersecting with triangle.</summary>
        /// <param name="transf">Transformation matrix of meshes (rigid transformation)</param>
        /// <param name="seg">Segment in local coordinate system</param>
        public IList<HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg)
		{
			// Hits are keyed by distance, so the returned values are ordered nearest first. Two
			// hits at exactly the same distance cannot both be stored in a SortedList.
			SortedList<double, HitTriangle> hits = new SortedList<double, HitTriangle>();

			// When no spatial index exists, every triangle is tested. Otherwise the octree narrows
			// the search.
			if (jvz == null)
			{
				FindClosestTriangle(transf, seg, jwc, _triangles, 0, -1, -1, hits);
			}
			else
			{
				((Octree)jvz).FindClosestTriangle(seg, transf, hits);
			}

			return hits.Values;
		}

		/// <summary>Sets the _triangles array from an array of vertices. Creates the vertices array as a consequence.
		/// Vertices are taken three at a time ( v[0], v[1], v[2] form the first triangle, v[3], v[4], v[5] form the second ).
		/// Normals are not set.</summary>
        /// <param name="v">Array of vertices.</param>
        public void FromTriangles(Point3D[] v)
		{
			// Handling coincident vertices
			int[] indexMap = new int[v.Length];
			for (int i = 0; i < indexMap.Length; i++)
			{
				indexMap[i] = -1;
			}

			int count = 0;

			int j;
			int m;
			for (int k = 0; k < v.Length; k++)
			{
				if (indexMap[k] == -1)
				{
					indexMap[k] = count;

					// Matching is by exact coordinate equality, with no tolerance. Scanning starts
					// at k because earlier entries are already assigned.
					for (j = k; j < v.Length; j++)
					{
						if (indexMap[j] == -1)
							if (v[k].X == v[j].X && v[k].Y == v[j].Y && v[k].Z == v[j].Z)
								indexMap[j] = count;
					}
					count++;
				}
			}

			// Triangles
			int triangleCount = v.Length / 3;
			_triangles = new SmoothTriangle[triangleCount];

			for (m = 0; m < triangleCount; m++)
			{
				// Normal indices are set to 0 for every triangle, because normals are not built
				// here.
				_triangles[m] = new SmoothTriangle(indexMap[m * 3], indexMap[m * 3 + 1], indexMap[m * 3 + 2], 0, 0, 0);
			}

			// Vertices
			jwc = new Point3D[count];
			for (int n = 0; n < v.Length; n++)
			{
				// Coincident inputs write to the same slot. The instance from the last occurrence
				// is stored by reference, not copied.
				jwc[indexMap[n]] = v[n];
			}
		}

		/// <summary>Converts the mesh triangles to an array of vertex coordinates, nine values per triangle.</summary>
		internal override double[,] GetTriangleCoordinates(double chordalError, double angularTolerance, BlockKeyedCollection blocks)
		{
			// Each row has nine values: the X, Y, Z coordinates of V1, then V2, then V3.
			double[,] coordinates = new double[_triangles.Length, 9];

			for (int i = 0; i < _triangles.Length; i++)
			{
				IndexTriangle triangle = _triangles[i];
				coordinates[i, 0] = jwc[triangle.V1].X;
				coordinates[i, 1] = jwc[triangle.V1].Y;
				coordinates[i, 2] = jwc[triangle.V1].Z;
				coordinates[i, 3] = jwc[triangle.V2].X;
				coordinates[i, 4] = jwc[triangle.V2].Y;
				coordinates[i, 5] = jwc[triangle.V2].Z;
				coordinates[i, 6] = jwc[triangle.V3].X;
				coordinates[i, 7] = jwc[triangle.V3].Y;
				coordinates[i, 8] = jwc[triangle.V3].Z;
			}

			return coordinates;
		}

		/// <summary>Convert the mesh to its corresponding Surrogate class in order to accomplish the serialization process.</summary>
        public override EntitySurrogate ConvertToSurrogate()
		{
			return new MeshSurrogate(this);
		}

        [System.Runtime.CompilerServices.SpecialName]
        internal override bool __nbce437069037ec3158239c10()
        {
            // This is true only when normals exist and edges are either not needed or already
            // present.
            return Normals != null && Normals.Length > 0 && (EdgeStyle == edgeStyleType.Simple || Edges != null && Edges.Length > 0);
        }

		/// <summary>Populates a System.Runtime.Serialization.SerializationInfo with the data needed to serialize the target object.</summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
        /// <param name="ctxt">The destination (see System.Runtime.Serialization.StreamingContext) for this serialization.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);

			info.AddValue(ErrorMessages.cyu(1541975178), _meshNature);
			info.AddValue(ErrorMessages.cyu(1541975789), jwc);
			info.AddValue(ErrorMessages.cyu(1541975224), jwe);
			info.AddValue(ErrorMessages.cyu(1541975211), jwf);
			info.AddValue(ErrorMessages.cyu(1541975386), _triangles);

			info.AddValue(ErrorMessages.cyu(1541975370), _normalAveraging);
			info.AddValue(ErrorMessages.cyu(1541975414), _smoothingAngle);

			info.AddValue(ErrorMessages.cyu(1542164411), _normals);
			info.AddValue(ErrorMessages.cyu(1541975320), _edgeStyle);
			info.AddValue(ErrorMessages.cyu(1541985717), _edges);
			info.AddValue(ErrorMessages.cyu(1541975305), _texCoords);

			info.AddValue(ErrorMessages.cyu(1541975351), LightWeight);
		}

		/// <summary>Sampling of the entity vertexes used to create a bounding box of the entity.</summary>
		public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			return Utility.GetSampling(jwc);
		}

		/// <summary>The purpose of this method is to host code that is insensitive to the different meshes that can be traversed.</summary>
		public virtual Mesh[] GetPolygonMeshes()
		{
			return new Mesh[]{ this };
		}

		/// <summary>Checks if the entity has valid data.</summary>
        public override bool IsValid()
		{
			if (entityNature == natureType.Unspecified)
			{
				return false;
			}

			if (_meshNature == natureType.Unspecified)
			{
				return false;
			}

			if (jwc == null)
			{
				return false;
			}

			for (int i = 0; i < jwc.Length; i++)
			{
				if (jwc[i] == null)
				{
					return false;
				}
			}

			if (_triangles == null)
			{
				return false;
			}

			for (int i = 0; i < _triangles.Length; i++)
			{
				if (_triangles[i] == null)
				{
					return false;
				}
			}

			// Normals are required only when no full regeneration is pending, because a
			// regeneration would produce them.
			if (RegenMode != regenType.RegenAndCompile)
			{
				if (_normals == null)
				{
					return false;
				}

				for (int i = 0; i < _normals.Length; i++)
				{
					if (_normals[i] == null)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>Checks if the mesh has a hole.</summary>
        public bool IsClosed
		{
			get
			{
				int[,] edgeTable = jwj;
				if (edgeTable == null)
				{
					kdu(true);

					edgeTable = jwj;
					// In lightweight mode the table is used once and not cached, which trades
					// memory for recomputation on each call.
					if (LightWeight)
					{
						jwj = null;
					}
				}

				// A mesh with no edges, such as one with no triangles, is reported as closed.
				for (int i = 0; i < edgeTable.GetLength(0); i++)
				{
					if (edgeTable[i, 3] == -1)
						return false;
				}

				return true;
			}
		}


		internal override void RenderTo(RenderTraversal traversal)
		{
			Defaults.dae(traversal, this.Vertices, this.Normals, this.Triangles, this.TextureCoords);
		}

		/// <summary>Writes the mesh geometry in OBJ Wavefront format.</summary>
        internal override void WriteObjGeometry(ref int index, TextWriter objWriter, ref int vertexOffset, ref int texCoordOffset, ref int normalOffset, TextWriter mtlWriter, LayerKeyedCollection layers, string path, MaterialKeyedCollection materials, double chordalError, double angularTolerance, BlockKeyedCollection blocks)
		{
			// A usemtl line is written only for meshes that carry neither texture coordinates nor
			// per-triangle colors. Those cases write their own materials further down.
			if (!(_meshNature == natureType.RichPlain || _meshNature == natureType.RichSmooth) || TextureCoords == null)
			{
				if (!(_meshNature == natureType.ColorPlain || _meshNature == natureType.ColorSmooth))
				{
					WriteUsemtl(index, objWriter, mtlWriter, layers);
				}
			}

			// The invariant culture forces '.' as the decimal separator, whatever the user's
			// locale.
			NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;
			string format = ErrorMessages.cyu(1542154555);
			string separator = ErrorMessages.cyu(1542142306);
			string facePrefix = ErrorMessages.cyu(1541987938);
			string pairSeparator = ErrorMessages.cyu(1541976915);
			string tripleSeparator = ErrorMessages.cyu(1542188025);

			// Only the first vertex is checked, so the color output assumes all vertices share one
			// type.
			bool hasColor = jwc.Length > 0 && jwc[0] is PointRGB;

			// Handling vertices
			foreach (Point3D vertex in jwc)
			{
				string line = ErrorMessages.cyu(1541987957) + vertex.X.ToString(format, numberFormat) + separator + vertex.Y.ToString(format, numberFormat) + separator + vertex.Z.ToString(format, numberFormat);

				if (hasColor)
				{
					PointRGB coloredVertex = (PointRGB)vertex;
					// Color bytes are scaled to the 0 to 1 range. For example, 255 becomes 1.0 and
					// 128 becomes about 0.502.
					double red = (coloredVertex.R) / 255.0f;
					double green = (coloredVertex.G) / 255.0f;
					double blue = (coloredVertex.B) / 255.0f;

					line = line +
					separator + red.ToString(format, numberFormat) +
					separator + green.ToString(format, numberFormat) +
					separator + blue.ToString(format, numberFormat);
				}

				objWriter.WriteLine(line);
			}

			if (_normals != null)
			{
				foreach (Vector3D normal in _normals)
				{
					objWriter.WriteLine(ErrorMessages.cyu(1541976766) + normal.X.ToString(format, numberFormat) + separator + normal.Y.ToString(format, numberFormat) + separator + normal.Z.ToString(format, numberFormat));
				}
			}

			if (_texCoords != null)
			{
				foreach (PointF texCoord in _texCoords)
				{
					objWriter.WriteLine(ErrorMessages.cyu(1541976756) + texCoord.X.ToString(format, numberFormat) + separator + texCoord.Y.ToString(format, numberFormat));
				}
			}

			switch (_meshNature)
			{
				case natureType.ColorPlain:

					List<Color> colors = new List<Color>();
					Color lastColor = Color.Empty;

					// One triangle for plain shaded
					for (int i = 0; i < _triangles.Length; i++)
					{
						ColorTriangle triangle = (ColorTriangle)_triangles[i];

						Color color = Color.FromArgb(triangle.R, triangle.G, triangle.B);
						// A material switch is written only when the color changes from the
						// previous triangle. Each distinct color is defined in the material file
						// only once.
						if (color != lastColor)
						{
							if (colors.Contains(color) == false)
							{
								new devDept.Eyeshot.Material("", color).WriteObj(ErrorMessages.cyu(1541974189) + index + ErrorMessages.cyu(1541976738) + color.Name, mtlWriter, null);
								colors.Add(color);
							}
							objWriter.WriteLine(ErrorMessages.cyu(1541974367) + index + ErrorMessages.cyu(1541976738) + color.Name);
							lastColor = color;
						}

						// OBJ indices are 1-based and global across the whole file, hence the
						// running offset plus one. For example, with vertexOffset at 100, V1 = 0
						// is written as 101. Plain natures use the triangle index as the normal
						// index, one normal per face.
						objWriter.WriteLine(facePrefix + (triangle.V1 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1) + separator + (triangle.V2 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1) + separator + (triangle.V3 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1));
					}
					break;
				case natureType.Plain:
				case natureType.MulticolorPlain:

					// One triangle for plain shaded
					for (int i = 0; i < _triangles.Length; i++)
					{
						IndexTriangle triangle = _triangles[i];

						objWriter.WriteLine(facePrefix + (triangle.V1 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1) + separator + (triangle.V2 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1) + separator + (triangle.V3 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1));
					}
					break;
				case natureType.ColorSmooth:

					List<Color> smoothColors = new List<Color>();
					Color lastSmoothColor = Color.Empty;

					for (int i = 0; i < _triangles.Length; i++)
					{
						ColorSmoothTriangle triangle = (ColorSmoothTriangle)_triangles[i];

						Color color = Color.FromArgb(triangle.R, triangle.G, triangle.B);
						if (color != lastSmoothColor)
						{
							if (smoothColors.Contains(color) == false)
							{
								new devDept.Eyeshot.Material("", color).WriteObj(ErrorMessages.cyu(1541974189) + index + ErrorMessages.cyu(1541976738) + color.Name, mtlWriter, null);
								smoothColors.Add(color);
							}
							objWriter.WriteLine(ErrorMessages.cyu(1541974367) + index + ErrorMessages.cyu(1541976738) + color.Name);
							lastSmoothColor = color;
						}

						objWriter.WriteLine(facePrefix + (triangle.V1 + vertexOffset + 1) + pairSeparator + (triangle.N1 + normalOffset + 1) + separator + (triangle.V2 + vertexOffset + 1) + pairSeparator + (triangle.N2 + normalOffset + 1) + separator + (triangle.V3 + vertexOffset + 1) + pairSeparator + (triangle.N3 + normalOffset + 1));
					}
					break;
				case natureType.Smooth:
				case natureType.MulticolorSmooth:

					foreach (IndexTriangle item in _triangles)
					{
						SmoothTriangle triangle = (SmoothTriangle)item;
						objWriter.WriteLine(facePrefix + (triangle.V1 + vertexOffset + 1) + pairSeparator + (triangle.N1 + normalOffset + 1) + separator + (triangle.V2 + vertexOffset + 1) + pairSeparator + (triangle.N2 + normalOffset + 1) + separator + (triangle.V3 + vertexOffset + 1) + pairSeparator + (triangle.N3 + normalOffset + 1));
					}
					break;
				case natureType.RichPlain:
					if (_texCoords != null)
					{
						WriteUsemtl(MaterialName, objWriter);

						// One triangle for plain shaded
						for (int i = 0; i < _triangles.Length; i++)
						{
							RichTriangle triangle = (RichTriangle)_triangles[i];

							objWriter.WriteLine(facePrefix + (triangle.V1 + vertexOffset + 1) + tripleSeparator + (triangle.T1 + texCoordOffset + 1) + tripleSeparator + (i + normalOffset + 1) + separator + (triangle.V2 + vertexOffset + 1) + tripleSeparator + (triangle.T2 + texCoordOffset + 1) + tripleSeparator + (i + normalOffset + 1) + separator + (triangle.V3 + vertexOffset + 1) + tripleSeparator + (triangle.T3 + texCoordOffset + 1) + tripleSeparator + (i + normalOffset + 1));
						}
					}
					else
					{
						// One triangle for plain shaded
						for (int i = 0; i < _triangles.Length; i++)
						{
							IndexTriangle triangle = _triangles[i];

							objWriter.WriteLine(facePrefix + (triangle.V1 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1) + separator + (triangle.V2 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1) + separator + (triangle.V3 + vertexOffset + 1) + pairSeparator + (i + normalOffset + 1));
						}
					}

					break;

				case natureType.RichSmooth:
					if (_texCoords != null)
					{
						WriteUsemtl(MaterialName, objWriter);

						for (int i = 0; i < _triangles.Length; i++)
						{
							RichSmoothTriangle triangle = (RichSmoothTriangle)_triangles[i];
							objWriter.WriteLine(facePrefix + (triangle.V1 + vertexOffset + 1) + tripleSeparator + (triangle.T1 + texCoordOffset + 1) + tripleSeparator + (triangle.N1 + normalOffset + 1) + separator + (triangle.V2 + vertexOffset + 1) + tripleSeparator + (triangle.T2 + texCoordOffset + 1) + tripleSeparator + (triangle.N2 + normalOffset + 1) + separator + (triangle.V3 + vertexOffset + 1) + tripleSeparator + (triangle.T3 + texCoordOffset + 1) + tripleSeparator + (triangle.N3 + normalOffset + 1));
						}
					}
					else
					{
						foreach (IndexTriangle item in _triangles)
						{
							SmoothTriangle triangle = (SmoothTriangle)item;
							objWriter.WriteLine(facePrefix + (triangle.V1 + vertexOffset + 1) + pairSeparator + (triangle.N1 + normalOffset + 1) + separator + (triangle.V2 + vertexOffset + 1) + pairSeparator + (triangle.N2 + normalOffset + 1) + separator + (triangle.V3 + vertexOffset + 1) + pairSeparator + (triangle.N3 + normalOffset + 1));
						}
					}
					break;
			}

			// The offsets advance by this mesh's counts, so the next entity's indices continue
			// after these in the same file.
			vertexOffset = vertexOffset + jwc.Length;
			if (_texCoords != null)
				texCoordOffset = texCoordOffset + _texCoords.Length;
			if (_normals != null)
				normalOffset = normalOffset + _normals.Length;
		}

		/// <summary>Writes the triangles of the mesh in STL text format.</summary>
        /// <param name="writer">TextWriter to be written to.</param>
        internal override void WriteFaceNormals(TextWriter writer, int id, double chordalError, double angularTolerance, BlockKeyedCollection blocks)
		{
			jxf(writer, id);

			// Triangles
			for (int i = 0; i < _triangles.Length; i++)
			{
				IndexTriangle triangle = _triangles[i];

				Vector3D normal;
				switch (_meshNature)
				{
					case natureType.Plain:
					case natureType.MulticolorPlain:
						// These natures index normals by triangle, so _normals is expected to hold
						// at least one entry per triangle.
						normal = _normals[i];
						break;
					default:
						// Other natures build the facet normal from the triangle's three corners.
						normal = new Vector3D(jwc[triangle.V1], jwc[triangle.V2], jwc[triangle.V3]);
						break;
				}

				jxh(jwc[triangle.V1], jwc[triangle.V2], jwc[triangle.V3], normal, writer);
			}

			jxg(writer);
		}

		/// <summary>Makes preliminary operations to speed up the silhouettes regeneration within [[SilhouettesManager]].</summary>
		internal override SilhoWireData __n7d50cd0556745cedeb671286(PreProcessSilhouettesParams data)
		{
			// In lightweight mode no silhouette data is prepared, and null is returned.
			return LightWeight ? null : HiddenLinesView.msv(this, data.Parents, Vertices, Triangles, Edges, IsClosed);
		}
	}
}
