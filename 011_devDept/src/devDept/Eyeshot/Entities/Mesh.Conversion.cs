using System;
using devDept.Geometry;
using System.Collections.Generic;
using devDept.Serialization;
using System.Text;
using System.Runtime.Serialization;
using System.Drawing;
using System.Linq;
using static StringResources;

#if (NETFRAMEWORK || NET5_0 || NET6_0 || NET7_0 || NET8_0 || NET9_0)
using Point_2D = devDept.Geometry.Point2D;
using Point_3D = devDept.Geometry.Point3D;
#else
using Point_2D = System.Drawing.PointF;
using Point_3D = devDept.Geometry.Vector3D;
#endif


namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Discretized version of a 3D volume object as a triangular facet mesh. It can be shown in wireframe, flat shaded and edges can be explicitly drawn
	/// </summary>
	/// <remarks>
	/// <para>Not to be confused with <see cref="Entities.Face">Face</see>, which are planar and could include holes.</para>
	/// </remarks>
	/// <seealso cref="Entities.Brep" />
	public partial class Mesh : Entity, IFace, ICloneable, IFaceSelectable, ISelectableSubItems
	{
        #region Triangles


        private double GetReferenceCenter() => boxMin == null ? Utility.ComputeTolerance(_vertices) : Utility.ComputeTolerance(BoxSize.Diagonal);

        internal void WeldAtReferenceCenter(bool keepEdges, bool mergeVertices, bool keepTopology)
            => WeldWithGap(GetReferenceCenter(), keepEdges, mergeVertices, keepTopology);


		internal void WeldWithGap(double maxGap, bool keepEdges, bool mergeVertices, bool keepTopology)
		{
			Utility.Weld(TriangleIndices, keepEdges ? edgeLines : null, _vertices, out var outTri, out var outVert, maxGap, mergeVertices, keepTopology);

			_vertices = outVert;
			TriangleIndices = outTri;

			if (!keepEdges)
				edgeLines = null;

			RegenMode = regenType.RegenAndCompile;
		}


		#endregion


        #region Methods       
       
		/// <summary>
		/// Welds the mesh vertices merging close vertices.
		/// </summary>
		/// <param name="maxGap"></param>
		public void WeldQuadratic(double maxGap) => WeldWithGap(maxGap, false, true, true);


		/// <summary>
		/// Merges close vertices.
		/// </summary>
		/// <param name="maxGap"></param>
		[Obsolete("Does not actually skip any vertices anymore. Please use WeldQuadratic instead.")]
		public void WeldFreeEdgesQuadratic(double maxGap) => WeldQuadratic(maxGap);

        /// <summary>
        /// Finds the closest triangle to the ray.
        /// </summary>
        /// <param name="transf"></param>
        /// <param name="seg"></param>
        public IList<HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg)
		{
			if (octree == null)
				return Utility.FindClosestTriangle(transf, seg, _vertices, TriangleIndices).Values;
			else
			{
				var triangles2 = new SortedList<double, HitTriangle>();

				((Octree)octree).FindClosestTriangle(seg, transf, triangles2);

				return triangles2.Values;
			}
		}


		/// <summary>
		/// Creates a new Mesh from the vertices of a triangles vector.
		/// </summary>
		/// <param name="v"></param>
		public void FromTriangles(Point3D[] v)
		{
			int n = v.Length;

			int[] vert = new int[n];
			for (int i = 0; i < n; i++)
				vert[i] = -1;

			int j = 0;
			for (int v1 = 0; v1 < n; v1++)
			{
				if (vert[v1] == -1)
				{
					vert[v1] = j;
					for (int v2 = v1; v2 < n; v2++)
					{
						if (vert[v2] == -1 && v[v1].X == v[v2].X && v[v1].Y == v[v2].Y && v[v1].Z == v[v2].Z)
						{
							vert[v2] = j;
						}
					}
					j++;
				}
			}

			var trianglesCount = v.Length / 3;
			TriangleIndices = new SmoothTriangle[trianglesCount];

			for (int i = 0; i < trianglesCount; i++)
				TriangleIndices[i] = new SmoothTriangle(vert[i * 3], vert[i * 3 + 1], vert[i * 3 + 2], 0, 0, 0);

			_vertices = new Point3D[j];

			for (int ii = 0; ii < v.Length; ii++)
				_vertices[vert[ii]] = v[ii];
		}

		/// <summary>
		/// Converts this mesh to its serialization surrogate.
		/// </summary>
		public override EntitySurrogate ConvertToSurrogate() => new MeshSurrogate(this);

        internal override bool HasCompleteRegenData() => Normals != null && Normals.Length > 0 && (EdgeStyle == edgeStyleType.None || (Edges != null && Edges.Length > 0));

        #endregion


        #region Serialization

		/// <summary>
		/// [For internal use] <see cref="Serialization.ISerializable">ISerializable</see> implementation. Assigns this entity's serialization info.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);

			info.AddValue(GetString(923182822), boxMin);
			info.AddValue(GetString(923182806), boxMax);
			info.AddValue(GetString(923182790), nature);

			info.AddValue(GetString(923179436), _vertices);
			info.AddValue(GetString(923186282), TriangleIndices);
			info.AddValue(GetString(923182772), normalAveraging);
            info.AddValue(GetString(923182744), AngleThreshold);
            info.AddValue(GetString(923186266), cachedNormals);
            info.AddValue(GetString(923182722), edgeStyle);
            info.AddValue(GetString(923200162), edgeLines);
            info.AddValue(GetString(923182705), textureCoords);
            info.AddValue(GetString(923182679), IsCompiled);

        }

        #endregion


        #region Validation and properties

		/// <summary>
		/// Estimates the bounding box of the mesh.
		/// </summary>
		public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			if (RegenMode != regenType.RegenAndCompile)
				return new Point3D[] { BoxMin, BoxMax };

			return Utility.GetSampling(_vertices);
		}

		/// <summary>
		/// Checks whether the mesh data is consistent.
		/// </summary>
		/// <param name="log">Optional log that receives the reason of failure.</param>
		public override bool IsValid(StringBuilder log = null)
		{
			if (nature == default(natureType))
			{
				log?.AppendLine(GetString(923182529));
				return false;
			}

			if (_vertices == null)
			{
				log?.AppendLine(GetString(923177974));
				return false;
			}

			for (int i = 0; i < _vertices.Length; i++)
			{
				if (_vertices[i] == null)
				{
					log?.AppendLine(GetString(923177920) + i + GetString(923163917));
					return false;
				}
			}

			if (TriangleIndices == null)
			{
				log?.AppendLine(GetString(923182500));
				return false;
			}

			for (int i = 0; i < TriangleIndices.Length; i++)
			{
				if (TriangleIndices[i] == null)
				{
					log?.AppendLine(GetString(923182470) + i + GetString(923163917));
					return false;
				}
			}

			return base.IsValid(log);
		}

		/// <summary>
		/// Gets whether every edge of the mesh is shared by two triangles.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				int[,] edges = AdjacencyCounts;

				if (edges == null)
				{
					ComputeUniqueEdges();
					edges = AdjacencyCounts;

					if (LightWeight)
						AdjacencyCounts = null;
				}

				for (int i = 0; i < edges.GetLength(0); i++)
				{
					if (edges[i, 3] == -1)
						return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Tells if all vertices lie within tol of one plane or of one line. The plane is given when
		/// the mesh is flat but not linear, null otherwise.
		/// </summary>
		public bool IsFlatOrLinear(double tol, out Plane plane)
		{
			plane = null;
			if (_vertices == null || _vertices.Length == 0)
				return true;

			Point3D p0 = _vertices[0], p1 = p0, p2 = p0;
			foreach (Point3D v in _vertices)
				if (p0.DistanceTo(v) > p0.DistanceTo(p1))
					p1 = v;

			if (p0.DistanceTo(p1) <= tol)
				return true;

			Vector3D dir = new Vector3D(p0, p1);
			dir.Normalize();
			double farthest = 0;
			foreach (Point3D v in _vertices)
			{
				double d = Vector3D.Cross(new Vector3D(p0, v), dir).Length;
				if (d > farthest)
				{
					farthest = d;
					p2 = v;
				}
			}

			if (farthest <= tol)
				return true;

			Plane candidate = new Plane(p0, p1, p2);
			foreach (Point3D v in _vertices)
				if (Math.Abs(candidate.DistanceTo(v)) > tol)
					return false;

			plane = candidate;
			return true;
		}

		/// <summary>
		/// Computes the mesh area.
		/// </summary>
		/// <param name="centroid">The area centroid.</param>
		/// <returns>The area.</returns>
		public double GetArea(out Point3D centroid)
		{
			var areaProps = new AreaProperties(null);
			((AreaAndVolume)areaProps).Add(this);
			centroid = areaProps.Centroid;
			return areaProps.Area;
		}

		/// <summary>
		/// Computes the mesh volume.
		/// </summary>
		/// <param name="centroid">The volume centroid.</param>
		/// <returns>The volume.</returns>
		public double GetVolume(out Point3D centroid)
		{
			var volumeProps = new VolumeProperties(null);
			volumeProps.Add(this);
			centroid = volumeProps.Centroid;
			return volumeProps.Volume;
		}

		/// <summary>
		/// Computes the principal axes and moments of inertia of the mesh volume.
		/// </summary>
		public void GetPrincipalAxes(out Vector3D axisX, out Vector3D axisY, out Vector3D axisZ, out double ix, out double iy, out double iz)
		{
			var volumeProps = new VolumeProperties(null);
			volumeProps.Add(this);
			volumeProps.GetPrincipalAxes(volumeProps.Volume, volumeProps.Centroid, out axisX, out axisY, out axisZ, out ix, out iy, out iz);
		}

		/// <summary>
		/// Computes the principal axes of the mesh volume.
		/// </summary>
		public void GetPrincipalAxes(out Vector3D axisX, out Vector3D axisY, out Vector3D axisZ)
		{
			GetPrincipalAxes(out axisX, out axisY, out axisZ, out _, out _, out _);
		}

		/// <summary>
		/// When true, edge data is not kept in memory.
		/// </summary>
		public bool LightWeight
		{
			get => IsCompiled;
			set
			{
				if (value != IsCompiled && !value)
					RegenMode = regenType.RegenAndCompile;

				IsCompiled = value;

				if (value)
				{
					edgeLines = null;
					drawEdgesData?.Dispose();
					AdjacencyCounts = null;
					cachedEdgeData = null;
				}
			}
		}

        #endregion


        #region Face triangles

		/// <summary>
		/// Gets the indices of the triangles forming the face that contains the given triangle.
		/// </summary>
		/// <param name="triangleIndex">The starting triangle.</param>
		/// <param name="adjacentNormalAngle">Maximum angle between the normals of adjacent triangles of the same face.</param>
		public List<int> GetFaceTriangles(int triangleIndex, double adjacentNormalAngle) => CollectFaceTriangles(triangleIndex, adjacentNormalAngle);

		internal List<int> CollectFaceTriangles(int triangleIndex, double maxAngle)
		{
			bool[] visited = new bool[Triangles.Length];
			var result = new List<int>();

			Utility.GetEdgesWithoutDuplicates(Triangles, Vertices.Length, out var edges);

			FloodFillTriangles(triangleIndex, visited, edges, maxAngle, result);

			return result;
		}

		private void FloodFillTriangles(int start, bool[] visited, LinkedList<SharedEdge>[] edges, double maxAngle, List<int> result)
		{
			var pending = new LinkedList<int>();
			pending.AddFirst(start);

			while (pending.First != null)
			{
				int current = pending.First.Value;
				pending.RemoveFirst();

				IndexTriangle tri = Triangles[current];
				Vector3D normal = GetTriangleNormal(current);

				var sorted = new List<int> { tri.V1, tri.V2, tri.V3 };
				sorted.Sort();
				int low = sorted[0];
				int mid = sorted[1];
				int high = sorted[2];

				if (visited[current])
					continue;

				visited[current] = true;
				result.Add(current);

				foreach (SharedEdge edge in edges[low])
				{
					if (edge.V2 == mid || edge.V2 == high)
						TryAddNeighbor(current, visited, normal, maxAngle, edge, pending);
				}

				foreach (SharedEdge edge in edges[mid])
				{
					if (edge.V2 == high)
					{
						TryAddNeighbor(current, visited, normal, maxAngle, edge, pending);
						break;
					}
				}
			}
		}

		private void TryAddNeighbor(int triangle, bool[] visited, Vector3D normal, double maxAngle, SharedEdge edge, LinkedList<int> pending)
		{
			if (edge.Mum == triangle)
			{
				int other = edge.Dad;

				if (other >= 0 && !visited[other] && Vector3D.AngleBetween(normal, GetTriangleNormal(other)) < maxAngle)
					pending.AddFirst(other);
			}
			else if (!visited[edge.Mum])
			{
				int other = edge.Mum;

				if (Vector3D.AngleBetween(normal, GetTriangleNormal(other)) < maxAngle)
					pending.AddFirst(other);
			}
		}

		private Vector3D GetTriangleNormal(int index)
		{
			IndexTriangle tri = Triangles[index];

			if (tri is ITriangleSupportsNormals smooth)
			{
				Vector3D normal = Normals[smooth.N1] + Normals[smooth.N2] + Normals[smooth.N3];
				normal.Normalize();
				return normal;
			}

			return Normals[index];
		}

        #endregion


        #region Conversion

		/// <summary>
		/// Converts the mesh to a new mesh of the given nature.
		/// </summary>
		/// <param name="deviation"></param>
		/// <param name="angle"></param>
		/// <param name="nature">The nature of the resulting mesh.</param>
		/// <param name="weld"></param>
		/// <returns>Mesh</returns>
		public Mesh ConvertToMesh(double deviation = 0, double angle = 0, natureType nature = natureType.Smooth, bool weld = true)
		{
			Mesh mesh = new Mesh(0, 0, nature);
			bool multicolor = nature == natureType.MulticolorPlain || nature == natureType.MulticolorSmooth;

			mesh._vertices = new Point3D[_vertices.Length];

			for (int i = 0; i < _vertices.Length; i++)
			{
				Point3D p = _vertices[i];

				if (multicolor)
					mesh.Vertices[i] = new PointRGB(p.X, p.Y, p.Z, Color.R, Color.G, Color.B);
				else
					mesh.Vertices[i] = new Point3D(p.X, p.Y, p.Z);
			}

			mesh.Triangles = new IndexTriangle[TriangleIndices.Length];

			for (int i = 0; i < TriangleIndices.Length; i++)
			{
				IndexTriangle t = TriangleIndices[i];

				switch (nature)
				{
					case natureType.Plain:
						mesh.Triangles[i] = new IndexTriangle(t.V1, t.V2, t.V3);
						break;
					case natureType.ColorPlain:
					case natureType.MulticolorPlain:
						mesh.Triangles[i] = new ColorTriangle(t.V1, t.V2, t.V3, Color);
						break;
					case natureType.RichPlain:
						mesh.Triangles[i] = new RichTriangle(t.V1, t.V2, t.V3, t.V1, t.V2, t.V3);
						break;
					case natureType.Smooth:
						mesh.Triangles[i] = new SmoothTriangle(t.V1, t.V2, t.V3);
						break;
					case natureType.ColorSmooth:
					case natureType.MulticolorSmooth:
						mesh.Triangles[i] = new ColorSmoothTriangle(t.V1, t.V2, t.V3, Color);
						break;
					case natureType.RichSmooth:
						mesh.Triangles[i] = new RichSmoothTriangle(t.V1, t.V2, t.V3, t.V1, t.V2, t.V3, t.V1, t.V2, t.V3);
						break;
				}
			}

			mesh.CopyAttributes(this);
			return mesh;
		}

        /// <summary>
        /// Converts the mesh to a nurbs brep.
        /// </summary>
        /// <returns>Brep</returns>
        public Brep ConvertToBrep()
		{
			Brep.Vertex[] vertices = new Brep.Vertex[_vertices.Length];
			for (int i = 0; i < _vertices.Length; ++i)
				vertices[i] = new Brep.Vertex(_vertices[i].X, _vertices[i].Y, _vertices[i].Z);

			if (AdjacencyCounts == null)
				ComputeUniqueEdges();

			Brep.Edge[] edges = new Brep.Edge[AdjacencyCounts.GetLength(0)];

			EdgeIndexMap edgeMap;
			edgeMap.edgeIndices = new Dictionary<(int, int), int>();

			for (int i = 0; i < AdjacencyCounts.GetLength(0); ++i)
			{
				edges[i] = new Brep.Edge(new Line((Point3D)_vertices[AdjacencyCounts[i, 0]].Clone(), (Point3D)_vertices[AdjacencyCounts[i, 1]].Clone()), AdjacencyCounts[i, 0], AdjacencyCounts[i, 1]);
				edgeMap.edgeIndices[(AdjacencyCounts[i, 0], AdjacencyCounts[i, 1])] = i;
			}

			Brep.Face[] faces = new Brep.Face[TriangleIndices.Length];
			for (int i = 0; i < TriangleIndices.Length; ++i)
			{
				var tri = TriangleIndices[i];

				var surface = new PlanarSurf(new Plane(_vertices[tri.V1], _vertices[tri.V2], _vertices[tri.V3]), 0);

				int edge0 = FindEdgeIndex(tri.V1, tri.V2, out bool edge0Flip, ref edgeMap);
				int edge1 = FindEdgeIndex(tri.V2, tri.V3, out bool edge1Flip, ref edgeMap);
				int edge2 = FindEdgeIndex(tri.V3, tri.V1, out bool edge2Flip, ref edgeMap);

				var orientedEdges = new Brep.OrientedEdge[] { new Brep.OrientedEdge(edge0, edge0Flip), new Brep.OrientedEdge(edge1, edge1Flip), new Brep.OrientedEdge(edge2, edge2Flip) };
				var face = new Brep.Face(surface, new Brep.Loop(orientedEdges), true);
				faces[i] = face;
			}
            Brep brep = new Brep(vertices, edges, faces);
			brep.CopyAttributes(this);
			return brep;

		}

		/// <summary>
		/// Converts the mesh to a Surface.
		/// </summary>
		/// <returns></returns>
		public Surface[] ConvertToSurfaces()
		{
			Surface[] surfaces = new Surface[TriangleIndices.Length];

			for (int i = 0; i < TriangleIndices.Length; ++i)
			{
				var tri = TriangleIndices[i];
				var plane = new Plane(_vertices[tri.V1], _vertices[tri.V2], _vertices[tri.V3]);

				Region region = new Region(new CompositeCurve(new Line[] { new Line(plane, plane.Project(_vertices[tri.V1]), plane.Project(_vertices[tri.V2])),
                                                                           new Line(plane, plane.Project(_vertices[tri.V2]), plane.Project(_vertices[tri.V3])),
                                                                           new Line(plane, plane.Project(_vertices[tri.V3]), plane.Project(_vertices[tri.V1])) }),
                                           plane);

                region.CopyAttributes(this);
				surfaces[i] = region.ConvertToSurface();
            }
			return surfaces;
		}

		/// <summary>
		/// Converts the mesh to a FemMesh.
		/// </summary>
		/// <param name="mat">Material of the FemMesh.</param>
		/// <param name="t6">True to convert to a FemMesh with cuadratic (6 nodded) triangles.</param>
		/// <returns>FemMesh</returns>
		public FemMesh ConvertToFemMesh(Material mat, bool t6)
		{
			FemMesh femMesh = new FemMesh(0, 0);

			if (t6)
			{
				if (Triangles.Length > 0 && Triangles[0] is QuadraticTriangle)
				{
					int n = Vertices.Length;
					femMesh.Vertices = new Point3D[Vertices.Length];

					for (int i = 0; i < n; i++)
					{
						Point3D v = Vertices[i];
						femMesh.Vertices[i] = new Fem.Node(v.X, v.Y, v.Z);
					}

					n = Triangles.Length;
					femMesh.Elements = new Fem.Element[n];

					for (int i = 0; i < n; i++)
					{
						var tri = (QuadraticTriangle)Triangles[i];
						femMesh.Elements[i] = new Fem.Tria6(tri.V1, tri.V6, tri.V3, tri.V5, tri.V2, tri.V4, mat);
					}
				}
				else
				{
					int numEdges = Utility.GetEdgesWithoutDuplicates(Triangles, Vertices.Length, out var edges);

					femMesh.Vertices = new Point3D[Vertices.Length + numEdges];
					for (int i = 0; i < Vertices.Length; i++)
					{
						Point3D v = Vertices[i];
						femMesh.Vertices[i] = new Fem.Node(v.X, v.Y, v.Z);
					}

					numEdges = Vertices.Length;

					var edgeMidpoints = new LinkedList<int>[edges.Length];
					for (int i = 0; i < edges.Length; i++)
						edgeMidpoints[i] = new LinkedList<int>();

					for (int vertIndex = 0; vertIndex < edges.Length; vertIndex++)
					{
						var edgeNode = edges[vertIndex].First;
						if (edgeNode == null)
							continue;

						do
						{
							var edge = edgeNode.Value;
							var p = Vertices[vertIndex];
							var p2 = Vertices[edge.V2];
							var seg = new Segment3D(p, p2);
							Point3D midPoint = seg.MidPoint;
							femMesh.Vertices[numEdges] = new Fem.Node(midPoint.X, midPoint.Y, midPoint.Z);
							edgeMidpoints[vertIndex].AddLast(numEdges);
							numEdges++;

							edgeNode = edgeNode.Next;
						}
						while (edgeNode != null);
					}

					femMesh.Elements = new Fem.Element[Triangles.Length];

					for (int i = 0; i < Triangles.Length; i++)
					{
						IndexTriangle t = Triangles[i];

						int edge1 = FindEdgeMidpointIndex(t.V1, t.V2, edges, edgeMidpoints);
						int edge2 = FindEdgeMidpointIndex(t.V2, t.V3, edges, edgeMidpoints);
						int edge3 = FindEdgeMidpointIndex(t.V3, t.V1, edges, edgeMidpoints);

						femMesh.Elements[i] = new Fem.Tria6(t.V1, edge1, t.V2, edge2, t.V3, edge3, mat);
					}
				}
			}
			else
			{
				femMesh.Vertices = new Point3D[Vertices.Length];

				for (int i = 0; i < Vertices.Length; i++)
				{
					Point3D v = Vertices[i];
					femMesh.Vertices[i] = new Fem.Node(v.X, v.Y, v.Z);
				}

				femMesh.Elements = new Fem.Element[Triangles.Length];

				for (int i = 0; i < Triangles.Length; i++)
				{
					IndexTriangle t = Triangles[i];
					femMesh.Elements[i] = new Fem.Tria3(t.V1, t.V2, t.V3, mat);
				}
			}


			return femMesh;
		}


		private int FindEdgeMidpointIndex(int n1, int n2, LinkedList<SharedEdge>[] edges, LinkedList<int>[] edgeMidPoints)
		{
			//edges[] are first node oriented, but n1 and n2 are not in a specific order. We need to swap if n2 < n1
			if (n2 < n1)
			{
				int tmp = n1;
				n1 = n2;
				n2 = tmp;
			}

			var edgeNode = edges[n1].First;
			var mpNode = edgeMidPoints[n1].First;

			do
			{
				if (edgeNode.Value.V2 == n2)
					return mpNode.Value;

				edgeNode = edgeNode.Next;
				mpNode = mpNode.Next;
			}
			while (edgeNode != null);

			return -1;
		}


		#endregion


		/// <summary>
		/// Gets the bounding box of the mesh using its triangles' geometry.
		/// </summary>
		/// <param name="boxMin">The resulting bounding box minimum.</param>
		/// <param name="boxMax">The resulting bounding box maximum.</param>
		public void GetTightBBox(out Point3D boxMin, out Point3D boxMax) => this.ComputeBoundingBox((TraversalParams)null, out boxMin, out boxMax);

        #region Static Methods

        /// <summary>
        /// Creates a mesh in the shape of a cylinder.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        /// <param name="slices"></param>
        /// <returns></returns>
        public static Mesh CreateCylinder(double radius, double height, int slices) => CreateCylinder<Mesh>(radius, height, slices);


        /// <summary>
        /// Creates a mesh in the shape of a cylinder.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        /// <param name="slices"></param>
        /// <returns></returns>
        public static T CreateCylinder<T>(double radius, double height, int slices) where T : Mesh, new() => CreateCone<T>(radius, radius, height, slices);


        /// <summary>
        /// Creates a mesh in the shape of a cylinder.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        /// <param name="slices"></param>
        /// <param name="meshNature"></param>
        /// <returns></returns>
        public static Mesh CreateCylinder(double radius, double height, int slices, natureType meshNature) => CreateCylinder<Mesh>(radius, height, slices, meshNature);

        /// <summary>
        /// Creates a mesh in the shape of a cylinder.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        /// <param name="slices"></param>
        /// <param name="meshNature"></param>
        /// <returns></returns>
        public static T CreateCylinder<T>(double radius, double height, int slices, natureType meshNature) where T : Mesh, new() => CreateCone<T>(radius, radius, height, slices, meshNature, edgeStyleType.Sharp);


        /// <summary>
        /// Creates a mesh in the shape of a cylinder.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        /// <param name="slices"></param>
        /// <param name="meshNature"></param>
        /// <param name="edgeStyle"></param>
        /// <returns></returns>
        public static Mesh CreateCylinder(double radius, double height, int slices, natureType meshNature, edgeStyleType edgeStyle) => CreateCylinder<Mesh>(radius, height, slices, meshNature, edgeStyle);

		/// <summary>
		/// Creates a mesh in the shape of a cylinder.
		/// </summary>
		/// <param name="radius"></param>
		/// <param name="height"></param>
		/// <param name="slices"></param>
		/// <param name="meshNature"></param>
		/// <param name="edgeStyle"></param>
		/// <returns></returns>
		public static T CreateCylinder<T>(double radius, double height, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new() => CreateCone<T>(radius, radius, height, slices, meshNature, edgeStyle);


        /// <summary>
        /// Creates a mesh in the shape of a cylinder.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="slices"></param>
        /// <returns></returns>
        public static Mesh CreateCylinder(double radius, Point3D point1, Point3D point2, int slices) => CreateCylinder<Mesh>(radius, point1, point2, slices);

		/// <summary>
		/// Creates a mesh in the shape of a cylinder.
		/// </summary>
		/// <param name="radius"></param>
		/// <param name="point1"></param>
		/// <param name="point2"></param>
		/// <param name="slices"></param>
		/// <returns></returns>
		public static T CreateCylinder<T>(double radius, Point3D point1, Point3D point2, int slices) where T : Mesh, new() => CreateCone<T>(radius, radius, point1, point2, slices, natureType.Plain);


        /// <summary>
        /// Creates a mesh in the shape of a cylinder.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="slices"></param>
        /// <param name="meshNature"></param>
        /// <returns></returns>
        public static Mesh CreateCylinder(double radius, Point3D point1, Point3D point2, int slices, natureType meshNature) => CreateCylinder<Mesh>(radius, point1, point2, slices, meshNature);

		/// <summary>
		/// Creates a mesh in the shape of a cylinder.
		/// </summary>
		/// <param name="radius"></param>
		/// <param name="point1"></param>
		/// <param name="point2"></param>
		/// <param name="slices"></param>
		/// <param name="meshNature"></param>
		/// <returns></returns>
		public static T CreateCylinder<T>(double radius, Point3D point1, Point3D point2, int slices, natureType meshNature) where T : Mesh, new() => CreateCone<T>(radius, radius, point1, point2, slices, meshNature, edgeStyleType.Sharp);


        /// <summary>
        /// Creates a mesh in the shape of a cylinder.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="slices"></param>
        /// <param name="meshNature"></param>
        /// <param name="edgeStyle"></param>
        /// <returns></returns>
        public static Mesh CreateCylinder(double radius, Point3D point1, Point3D point2, int slices, natureType meshNature, edgeStyleType edgeStyle) => CreateCylinder<Mesh>(radius, point1, point2, slices, meshNature, edgeStyle);

		/// <summary>
		/// Creates a mesh in the shape of a cylinder.
		/// </summary>
		/// <param name="radius"></param>
		/// <param name="point1"></param>
		/// <param name="point2"></param>
		/// <param name="slices"></param>
		/// <param name="meshNature"></param>
		/// <param name="edgeStyle"></param>
		/// <returns></returns>
		public static T CreateCylinder<T>(double radius, Point3D point1, Point3D point2, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new() => CreateCone<T>(radius, radius, point1, point2, slices, meshNature, edgeStyle);

        #endregion

        #region New construction methods

        internal static void ProjectToPlane(IList<Point3D> points, IList<IList<Point3D>> holes, Plane plane, out IList<Point_2D> output, out IList<IList<Point_2D>> holes2)
		{
			var transf = new Transformation();
			transf.Rotation(plane, Plane.XY);

			output = new Point_2D[points.Count];
			for (int i = 0; i < points.Count; i++)
				output[i] = (Point_2D)(transf * points[i]);

			holes2 = null;
			if(holes != null)
			{
				holes2 = new Point_2D[holes.Count][];
				for (int i = 0; i < holes.Count; i++)
				{
					holes2[i] = new Point_2D[holes[i].Count];
					for (int j = 0; j < holes[i].Count; j++)
						holes2[i][j] = (Point_2D)(transf * holes[i][j]);
				}
			}
		}


        private void SetFlatGeometry(Point_2D[] outputVertices, IndexTriangle[] outputTriangles)
        {
            _vertices = new Point3D[outputVertices.Length];
            for (int k = 0; k < _vertices.Length; k++)
                _vertices[k] = Utility.CreateVertex(nature, outputVertices[k].X, outputVertices[k].Y);

            TriangleIndices = new IndexTriangle[outputTriangles.Length];
            for (int k = 0; k < outputTriangles.Length; k++)
            {
                IndexTriangle t = outputTriangles[k];
                TriangleIndices[k] = Utility.CreateTriangle(nature, t.V1, t.V2, t.V3);
                ApplyDefaultColor(nature, TriangleIndices[k]);
            }

            RegenMode = regenType.RegenAndCompile;
        }

        internal static void TransformPoints(Plane plane, IList<Point3D> points, int overlap)
        {
            var transf = new Transformation(plane.Origin, plane.AxisX, plane.AxisY, plane.AxisZ);

            if (overlap > 0)
            {
                if(points[0] is PointRGB)
                {
                    for (int i = 0; i < overlap; i++)
                        points[i] = transf * (PointRGB)points[i];
                }
                else
                {
                    for (int i = 0; i < overlap; i++)
                        points[i] = transf * points[i];
                }
            }
        }
        #endregion
    }
}
