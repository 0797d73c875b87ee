using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Serialization;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
// ReSharper disable RedundantNameQualifier
// ReSharper disable RedundantTypeArgumentsOfMethod
// ReSharper disable once CheckNamespace
namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Represents a tessellated entity, created with triangles rather than lines in order to represent a surface (planar or not).
    /// </summary>
    [Serializable]
    public partial class Mesh : Entity, IFace, ICloneable, IFaceSelectable, ISelectableSubItems
	{
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]private TextureMappingData textureMapping;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private normalAveragingType normalAveraging = normalAveragingType.AveragedByAngle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double AngleThreshold = Math.PI / 6;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal natureType nature;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private edgeStyleType edgeStyle = Mesh.edgeStyleType.Sharp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IndexTriangle[] TriangleIndices;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Vector3D[] cachedNormals;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PointF[] textureCoords;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IndexLine[] edgeLines;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int[,] AdjacencyCounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool IsCompiled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EdgeData2 cachedEdgeData;
        /// <summary>Length the normals are drawn with, taken from the bounding box; null until worked out.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? helperSize;

        protected internal EntityGraphicsData drawEdgesData;
        protected internal EntityGraphicsData drawSelectedData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]private readonly List<SelectionInfoSubItems> SubItemSelections = new List<SelectionInfoSubItems>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private selectionFilterType selectionFilter = selectionFilterType.Entity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FaceCollection Faces3;

        /// <summary>
        /// Creates a new, empty <see cref="Mesh"/> entity of <see cref="natureType.Plain">Plain</see> nature.
        /// </summary>
        public Mesh() : base(entityNatureType.Polygon)
        {
            // The base entity nature stays Polygon, which matches the rule for Plain in the other
            // constructors.
            this.nature = natureType.Plain;
        }

        /// <summary>
        /// Creates a new <see cref="Mesh"/> entity of the specified size and <see cref="natureType">nature type</see>.
        /// </summary>
        /// <param name="numVertices">Number of vertices.</param>
        /// <param name="numTriangles">Number of triangles.</param>
        /// <param name="meshNature">Nature of the Mesh. It can be <see cref="natureType.Plain">Plain</see>, <see cref="natureType.Smooth">Smooth</see> or <see cref="natureType.TexturedWithNormals">TexturedWithNormals</see></param>
        public Mesh(int numVertices, int numTriangles, natureType meshNature) : base(entityNatureType.Mesh)
		{
			// The arrays hold null elements until the caller fills them in.
			this._vertices = new Point3D[numVertices];
			this.TriangleIndices = new IndexTriangle[numTriangles];
			this.nature = meshNature;

			// Plain and Smooth natures carry no per-vertex extras and are drawn as Polygon. Every
			// other nature is drawn as RichPolygon.
			switch (this.nature)
			{
				case natureType.Plain:
				case natureType.Smooth:
					entityNature = entityNatureType.Polygon;
					break;
				default:
                    entityNature = entityNatureType.RichPolygon;
                    break;
			}
		}

        /// <summary>
        /// Creates a new <see cref="Mesh"/> entity of the specified <see cref="natureType">nature type</see>.
        /// </summary>
        /// <param name="meshNature">Nature of the Mesh. It can be <see cref="natureType.Plain">Plain</see>, <see cref="natureType.Smooth">Smooth</see> or <see cref="natureType.TexturedWithNormals">TexturedWithNormals</see></param>
        public Mesh(natureType meshNature) : base(entityNatureType.Mesh)
        {
            this.nature = meshNature;

            switch (this.nature)
            {
                case natureType.Plain:
                case natureType.Smooth:
                    entityNature = entityNatureType.Polygon;
                    break;

                default:
                    entityNature = entityNatureType.RichPolygon;
                    break;
            }
        }

        /// <summary>
        /// Creates a new <see cref="Mesh"/> entity of the specified <see cref="natureType">nature type</see> in which the tessellation is rendered in the specified <see cref="edgeStyleType">style type</see>.
        /// </summary>
        /// <param name="meshNature">Nature of the Mesh. It can be <see cref="natureType.Plain">Plain</see>, <see cref="natureType.Smooth">Smooth</see> or <see cref="natureType.TexturedWithNormals">TexturedWithNormals</see></param>
        /// <param name="edgeStyle">Edge style</param>
        public Mesh(natureType meshNature, edgeStyleType edgeStyle) : base(entityNatureType.Mesh)
        {
            SetNature(meshNature, edgeStyle);
        }

        /// <summary>
        /// Creates a new <see cref="Mesh"/> entity and intialize vertices and triangles.
        /// </summary>
        /// <param name="vertices">An array of vertices.</param>
        /// <param name="triangles">An array of triangles.</param>
        public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles) : base(entityNatureType.Mesh)
        {
            // The vertices and triangles are copied into new arrays, so later changes to the
            // caller's lists do not affect the mesh. The elements themselves are not cloned.
            this._vertices = new Point3D[vertices.Count];
            vertices.CopyTo(_vertices, 0);
            this.TriangleIndices = new IndexTriangle[triangles.Count];
            triangles.CopyTo(this.TriangleIndices, 0);
            // The nature is worked out from the data that was passed in, not given by the caller.
            InferNature();
        }

        protected Mesh(Mesh another, bool keepTessellation = false) : base(another, keepTessellation)
        {
            nature = another.nature;

            // Entity copy constructor can be called during Serialization so check for Solid.Portion is needed to avoid useless copies.
            if (!(another is Solid.Portion))
            {
                _vertices = new Point3D[another._vertices.Length];
                for (int v = 0; v < another._vertices.Length; v++)
                    _vertices[v] = (Point3D) another._vertices[v].Clone();
            }

            // Normals, texture coordinates, edge lines, the averaging mode and the angle threshold
            // are copied only when the source has triangles. Without triangles they keep their
            // defaults.
            if (another.TriangleIndices != null)
            {
                this.TriangleIndices = new IndexTriangle[another.TriangleIndices.Length];
                for (int v = 0; v < another.TriangleIndices.Length; v++)
                    this.TriangleIndices[v] = (IndexTriangle) another.TriangleIndices[v].Clone();

                this.normalAveraging = another.normalAveraging;
                this.AngleThreshold = another.AngleThreshold;

                if (another.cachedNormals != null)
                {
                    this.cachedNormals = new Vector3D[another.cachedNormals.Length];
                    for (int v = 0; v < another.cachedNormals.Length; v++)
                        this.cachedNormals[v] = (Vector3D) another.cachedNormals[v].Clone();
                }
                if (another.textureCoords != null)
                {
                    this.textureCoords = new PointF[another.textureCoords.Length];
                    for (int v = 0; v < another.textureCoords.Length; v++)
                        this.textureCoords[v] = another.textureCoords[v];
                }
            
                this.edgeStyle = another.edgeStyle;

                if (another.edgeLines != null)
                {
                    this.edgeLines = new IndexLine[another.edgeLines.Length];
                    for (int v = 0; v < another.edgeLines.Length; v++)
                        this.edgeLines[v] = (IndexLine)another.edgeLines[v].Clone();
                }
            }

            LightWeight = another.LightWeight;
            
            if(another.GetTextureMapping() != null)
                SetTextureMapping((TextureMappingData) another.GetTextureMapping().Clone());
        }

        /// <summary>
        /// Only the nature and the edge style come from the surrogate. The vertices and triangles
        /// are filled in by other code.
        /// </summary>
        protected internal Mesh(MeshSurrogate surrogate) : this(surrogate.GetMeshNature(), surrogate.GetEdgeStyle()) { }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]internal static string serializationKey = StringResources.GetString(923182660);
        /// <summary>Message of the error raised for an open profile (a hidden string, read on use).</summary>
        internal static string LookupKey => StringResolver.Lookup(965881170);
        public Mesh(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            boxMin = (Point3D)info.GetValue(StringResources.GetString(923182822), typeof(Point3D));
            boxMax = (Point3D)info.GetValue(StringResources.GetString(923182806), typeof(Point3D));

            // When both bounds were stored, the bounding data is restored directly, and the regen
            // mode is set so that only compilation runs and no new tessellation is made.
            if (boxMin != (Point3D)null && boxMax != (Point3D)null)
            {
                UpdateBoundingBoxSphere();
                this.RegenMode = regenType.CompileOnly;
            }

            nature = (natureType)info.GetValue(StringResources.GetString(923182790), typeof(natureType));

            _vertices = (Point3D[])info.GetValue(StringResources.GetString(923179436), typeof(Point3D[]));
            TriangleIndices = (IndexTriangle[])info.GetValue(StringResources.GetString(923186282), typeof(IndexTriangle[]));

            normalAveraging = (normalAveragingType)info.GetValue(StringResources.GetString(923182772), typeof(normalAveragingType));
            AngleThreshold = info.GetDouble(StringResources.GetString(923182744));

            cachedNormals = (Vector3D[])info.GetValue(StringResources.GetString(923186266), typeof(Vector3D[]));
            edgeStyle = (edgeStyleType)info.GetValue(StringResources.GetString(923182722), typeof(edgeStyleType));
            edgeLines = (IndexLine[])info.GetValue(StringResources.GetString(923200162), typeof(IndexLine[]));
            textureCoords = (PointF[])info.GetValue(StringResources.GetString(923182705), typeof(PointF[]));
            IsCompiled = info.GetBoolean(StringResources.GetString(923182679));
        }

        /// <summary>
        /// Builds the open boundary loops as lists of vertex indices. An edge counts as open when
        /// its shared-edge record has Dad not greater than zero, that is, when no second triangle
        /// is recorded on it. Each open edge is stored once, directed the way its owning triangle
        /// runs it, and the loops are then found by walking those directed edges.
        /// </summary>
        public List<List<int>> GetOpenBoundaries()
		{
            int startVertex;
            LinkedList<PairSelector>[] edges;
            List<int> vertices;

            // The edge table is sized from Vertices.Length, so every triangle index must lie below
            // it. namesakes is read as one list per start vertex.
            Geometry.Utility.GetEdgesWithoutDuplicates(Triangles, Vertices.Length, out var namesakes);

            edges = new LinkedList<PairSelector>[namesakes.Length];

            #region Add all edges comprised between begin and end vertices
            for (int start = 0; start < namesakes.Length; start++)
            {
                if (edges[start] == null)
                    edges[start] = new LinkedList<PairSelector>();

                foreach (SharedEdge sd in namesakes[start])
                {
                    // Edges with a positive Dad are shared by a second triangle, so they lie
                    // inside the mesh and can never be part of a boundary.
                    if (sd.Dad > 0)
                        continue;

                    // The list for V2 is created here because the edge may be stored under V2
                    // while the outer loop has not reached that index yet.
                    if (edges[sd.V2] == null)
                        edges[sd.V2] = new LinkedList<PairSelector>();

                    // The edge is oriented to follow its owning triangle (Mum), which keeps every
                    // edge of a loop pointing the same way. The walk below follows only these
                    // directions, so flipping one edge would break its loop.
                    int start2 = TriangleTopology.AdjacentVertex(Triangles[sd.Mum], start) == sd.V2 ? start : sd.V2;
                    int end2 = start2 == start ? sd.V2 : start;

                    PairSelector newBse = new PairSelector();
                    newBse.first = start2;
                    newBse.second = end2;
                    edges[start2].AddLast(newBse);
                }
            }
            #endregion

            #region Search for open contours
            List<List<int>> retList = new List<List<int>>();

            vertices = new List<int>();

            // Each start vertex with an unused outgoing edge begins a walk. The vertices list is
            // not cleared between walks, so a path that never closes carries over into the next
            // one.
            for (int pos = 0; pos < edges.Length; pos++)
            {
                startVertex = -1;
                foreach (PairSelector be in edges[pos])
                {
                    if (be.isSelected)
					    continue;

                    startVertex = pos;
                    break;
                }

                // The walk stops when the current vertex has no unused outgoing edge left, and
                // nextVert then stays at -1.
                while (startVertex >= 0)
                {
                    vertices.Add(startVertex);

                    int nextVert = -1;
                    foreach (PairSelector be in edges[startVertex])
                    {
                        if (be.isSelected)
                            continue;

                        // The edge is marked before the next vertex is chosen, so no edge is
                        // walked twice even when loops touch at a shared vertex.
                        be.isSelected = true;

                        nextVert = be.SelectOther(startVertex);
                        int duplicateVertex = vertices.IndexOf(nextVert);
                        // When the walk comes back to a vertex already on the path, that tail of
                        // the path is a closed loop. It is cut off and returned, and the walk goes
                        // on from the vertex where the loop closed. For example, with the path
                        // [5,8,9,12], coming back to 8 gives index = 4 - 1 = 3, so [8,9,12] is
                        // returned and [5] stays on the path.
                        if (duplicateVertex != -1)
                        {
                            //A loop is formed...
                            int index = vertices.Count - duplicateVertex;
                            List<int> range = vertices.GetRange(duplicateVertex, index);
                            vertices.RemoveRange(duplicateVertex, index);
                            retList.Add(range);
                        }

                        break;
                    }

                    startVertex = nextVert;
                }
            }
            // An empty list is returned for a closed mesh. Vertices left on the path because their
            // walk never closed are not returned.
            return retList;
			#endregion
		}

		/// <summary>
		/// Gets the mesh open boundaries (contours).
		/// </summary>
		/// <param name="contours"></param>
		public void GetOpenBoundaries(out Point3D[][] contours)
		{
			List<List<int>> contoursList = GetOpenBoundaries();
			contours = new Point3D[contoursList.Count][];

			for(int i = 0; i < contours.Length; i++)
			{
				int numVertices = contoursList[i].Count;
				// The + 1 leaves room for the closing point, so a loop of 4 indices gives 5
				// points.
				contours[i] = new Point3D[numVertices + 1];

				for(int j = 0; j < numVertices; j++)
					contours[i][j] = Vertices[contoursList[i][j]];

				contours[i][numVertices] = (Point3D)contours[i][0].Clone();
			}
		}
		/// <summary>
		/// Gets a value indicating whether every edge of this <see cref="Mesh"/> is shared by at most two triangles.
		/// </summary>
		/// <returns></returns>
		public bool Is2Manifold()
		{
			// The graph is indexed by vertex, so every triangle index must lie below
			// Vertices.Length.
			Dictionary<int,int>[] graph = new Dictionary<int,int>[Vertices.Length];

			for(int i = 0; i < Vertices.Length; i++)
				graph[i] = new Dictionary<int,int>();

			foreach(IndexTriangle tr in Triangles)
			{
				if(CountEdgeUse(graph,tr.V1, tr.V2) > 2)
					return false;

				if(CountEdgeUse(graph,tr.V2, tr.V3) > 2)
					return false;

				if(CountEdgeUse(graph,tr.V3, tr.V1) > 2)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Adds one use of the directed edge a→b and returns the total uses of the undirected edge
		/// {a,b}. For example, after a→b once and b→a once the total is 2, and one more a→b makes
		/// it 3, so the check fails.
		/// </summary>
		private int CountEdgeUse(Dictionary<int, int>[] graph, int a, int b)
		{
			if(graph[a].ContainsKey(b))
				graph[a][b]++;
			else
				graph[a][b] = 1;

			// The reverse entry is set to zero when it is missing, so the sum below can read it
			// without a KeyNotFoundException.
			if(!graph[b].ContainsKey(a))
				graph[b][a] = 0;

			return graph[b][a] + graph[a][b];
		}

		/// <summary>
		/// Generates a box <see cref="Mesh"/> of specified dimensions.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="depth">Depth.</param>
		/// <param name="height">Height.</param>
		/// <returns>The generated box.</returns>
		/// <remarks>
		/// The generated <see cref="Mesh"/> will have the bottom lower-left corner at world origin.
		/// The box generated will be <see cref="natureType">Plain</see> with triangles outlines also shown as <see cref="edgeStyleType">Sharp</see>.
		/// </remarks>
		public static Mesh CreateBox(double width, double depth, double height)
		{
			return (CreateBox<Mesh>(width, depth, height, natureType.Plain));
		}

        /// <summary>
        /// Generates a box <see cref="Mesh"/> of specified dimensions.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="width">Width.</param>
        /// <param name="depth">Depth.</param>
        /// <param name="height">Height.</param>
        /// <returns>The generated box.</returns>
        /// <remarks>
        /// The generated <see cref="Mesh"/> will have the bottom lower-left corner at world origin.
        /// The box generated will be <see cref="natureType">Plain</see> with triangles outlines also shown as <see cref="edgeStyleType">Sharp</see>.
        /// </remarks>
        public static T CreateBox<T>(double width, double depth, double height) where T : Mesh, new()
        {
            // This calls the four-argument CreateBox<T>, which has already updated the bounding
            // box and set the regen mode, so these two lines repeat that work.
            T result = CreateBox<T>(width, depth, height, natureType.Plain);

            result.UpdateBoundingBox();
            result.RegenMode = regenType.CompileOnly;

            return result;
        }

		/// <summary>
		/// Generates a box <see cref="Mesh"/> of specified dimensions and nature type.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="depth">Depth.</param>
		/// <param name="height">Height.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <returns>The generated box.</returns>
		/// <remarks>
		/// The generated <see cref="Mesh"/> will have the bottom lower-left corner at world origin.
		/// The box generated will has triangles outlines shown as <see cref="edgeStyleType">Sharp</see>.
		/// </remarks>
		public static Mesh CreateBox(double width, double depth, double height, natureType meshNature)
		{
			return (CreateBox<Mesh>(width, depth, height, meshNature, edgeStyleType.Sharp));
		}

		/// <summary>
		/// Generates a box <see cref="Mesh"/> of specified dimensions and nature type.
		/// </summary>
		/// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
		/// <param name="width">Width.</param>
		/// <param name="depth">Depth.</param>
		/// <param name="height">Height.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <returns>The generated box.</returns>
		/// <remarks>
		/// The generated <see cref="Mesh"/> will have the bottom lower-left corner at world origin.
		/// The box generated will has triangles outlines shown as <see cref="edgeStyleType">Sharp</see>.
		/// </remarks>
		public static T CreateBox<T>(double width, double depth, double height, natureType meshNature) where T : Mesh, new()
		{
			return (CreateBox<T>(width, depth, height, meshNature, edgeStyleType.Sharp));
		}

		/// <summary>
		/// Generates a box <see cref="Mesh"/> of specified dimensions, nature type and edges visualization.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="depth">Depth.</param>
		/// <param name="height">Height.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <param name="edgeStyle">Edge style</param>
		/// <returns>The generated box.</returns>
		/// <remarks>
		/// The generated <see cref="Mesh"/> will have the bottom lower-left corner at world origin.
		/// </remarks>
		public static Mesh CreateBox(double width, double depth, double height, natureType meshNature, edgeStyleType edgeStyle)
		{
			return (CreateBox<Mesh>(width, depth, height, meshNature, edgeStyle));
		}

		/// <summary>
		/// Generates a box <see cref="Mesh"/> of specified dimensions, nature type and edges visualization.
		/// </summary>
		/// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
		/// <param name="width">Width.</param>
		/// <param name="depth">Depth.</param>
		/// <param name="height">Height.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <param name="edgeStyle">Edge style</param>
		/// <returns>The generated box.</returns>
		/// <remarks>
		/// The generated <see cref="Mesh"/> will have the bottom lower-left corner at world origin.
		/// </remarks>
		/// <exception cref="Exception">The mesh was not created.</exception>
		public static T CreateBox<T>(double width, double depth, double height, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
		{
            // SetNature must run before BuildBox because BuildBox chooses its vertex, normal and
            // triangle layout from nature and decides whether to add edge lines from edgeStyle.
            T result = new T();

			result.SetNature(meshNature, edgeStyle);


            if (!result.BuildBox(width, depth, height))
				throw new Exception(StringResources.GetString(923182558));

			result.UpdateBoundingBox();
			result.RegenMode = regenType.CompileOnly;

			return (result);
		}

		/// <summary>
		/// Fills an 8-vertex box that runs from the origin to (width, depth, height). It returns
		/// false, and changes nothing, when any dimension is below Utility.ZeroTolerance, so the generic
		/// factory then throws.
		/// </summary>
		private bool BuildBox(double width, double depth, double height)
		{
			if(width < Utility.ZeroTolerance || depth < Utility.ZeroTolerance || height < Utility.ZeroTolerance)
				return false;

			// defining vertices
			_vertices = new Point3D[8];
			_vertices[0] = Utility.CreateVertex(nature, 0, 0, 0);
			_vertices[1] = Utility.CreateVertex(nature, width, 0, 0);
			_vertices[2] = Utility.CreateVertex(nature, width, depth, 0);
			_vertices[3] = Utility.CreateVertex(nature, 0, depth, 0);
			_vertices[4] = Utility.CreateVertex(nature, 0, 0, height);
			_vertices[5] = Utility.CreateVertex(nature, width, 0, height);
			_vertices[6] = Utility.CreateVertex(nature, width, depth, height);
			_vertices[7] = Utility.CreateVertex(nature, 0, depth, height);


			// Natures in this case get one normal per triangle, 12 in all. Any other nature gets
			// one normal per side, 6 in all, and its triangles index those normals directly
			// through the last three arguments.
			switch (nature)
			{
				case natureType.Plain: case natureType.ColorPlain: case natureType.MulticolorPlain: case natureType.RichPlain:

                    // defining normals
                    cachedNormals = new Vector3D[12];

                    // Triangle i uses normal i. Each side is two triangles with the same outward
                    // normal: bottom, front (-Y), right, back, left, then top.
                    cachedNormals[0] = new Vector3D(0, 0, -1);
					cachedNormals[1] = new Vector3D(0, 0, -1);
					cachedNormals[2] = new Vector3D(0, -1, 0);
					cachedNormals[3] = new Vector3D(0, -1, 0);
					cachedNormals[4] = new Vector3D(1, 0, 0);
					cachedNormals[5] = new Vector3D(1, 0, 0);
					cachedNormals[6] = new Vector3D(0, 1, 0);
					cachedNormals[7] = new Vector3D(0, 1, 0);
					cachedNormals[8] = new Vector3D(-1, 0, 0);
					cachedNormals[9] = new Vector3D(-1, 0, 0);
					cachedNormals[10] = new Vector3D(0, 0, 1);
					cachedNormals[11] = new Vector3D(0, 0, 1);

					// defining triangles
					TriangleIndices = new IndexTriangle[12];
					// Triangles wind counter-clockwise when seen from outside, so the winding
					// agrees with the outward normals above.
					TriangleIndices[0] = Utility.CreateTriangle(nature, 3, 2, 1);
					TriangleIndices[1] = Utility.CreateTriangle(nature, 3, 1, 0);
					TriangleIndices[2] = Utility.CreateTriangle(nature, 0, 1, 5);
					TriangleIndices[3] = Utility.CreateTriangle(nature, 0, 5, 4);
					TriangleIndices[4] = Utility.CreateTriangle(nature, 1, 2, 6);
					TriangleIndices[5] = Utility.CreateTriangle(nature, 1, 6, 5);
					TriangleIndices[6] = Utility.CreateTriangle(nature, 2, 3, 7);
					TriangleIndices[7] = Utility.CreateTriangle(nature, 2, 7, 6);
					TriangleIndices[8] = Utility.CreateTriangle(nature, 3, 0, 4);
					TriangleIndices[9] = Utility.CreateTriangle(nature, 3, 4, 7);
					TriangleIndices[10] = Utility.CreateTriangle(nature, 4, 5, 6);
					TriangleIndices[11] = Utility.CreateTriangle(nature, 4, 6, 7);
					break;

				default:


					// defining normals
					cachedNormals = new Vector3D [6];

					cachedNormals[0] = new Vector3D(0, 0, -1);
					cachedNormals[1] = new Vector3D(0, -1, 0);
					cachedNormals[2] = new Vector3D(1, 0, 0);
					cachedNormals[3] = new Vector3D(0, 1, 0);
					cachedNormals[4] = new Vector3D(-1, 0, 0);
					cachedNormals[5] = new Vector3D(0, 0, 1);

					// defining triangles
					TriangleIndices = new IndexTriangle[12];
					// The last three arguments are normal indices. Both triangles of a side point
					// at the same side normal, from 0 for the bottom to 5 for the top.
					TriangleIndices[0] = Utility.CreateTriangle(nature, 3, 2, 1, 0, 0, 0);
					TriangleIndices[1] = Utility.CreateTriangle(nature, 3, 1, 0, 0, 0, 0);
					TriangleIndices[2] = Utility.CreateTriangle(nature, 0, 1, 5, 1, 1, 1);
					TriangleIndices[3] = Utility.CreateTriangle(nature, 0, 5, 4, 1, 1, 1);
					TriangleIndices[4] = Utility.CreateTriangle(nature, 1, 2, 6, 2, 2, 2);
					TriangleIndices[5] = Utility.CreateTriangle(nature, 1, 6, 5, 2, 2, 2);
					TriangleIndices[6] = Utility.CreateTriangle(nature, 2, 3, 7, 3, 3, 3);
					TriangleIndices[7] = Utility.CreateTriangle(nature, 2, 7, 6, 3, 3, 3);
					TriangleIndices[8] = Utility.CreateTriangle(nature, 3, 0, 4, 4, 4, 4);
					TriangleIndices[9] = Utility.CreateTriangle(nature, 3, 4, 7, 4, 4, 4);
					TriangleIndices[10] = Utility.CreateTriangle(nature, 4, 5, 6, 5, 5, 5);
					TriangleIndices[11] = Utility.CreateTriangle(nature, 4, 6, 7, 5, 5, 5);
					break;
			}

			// adding sharp edges (to the triangles edges)
			if (edgeStyle == edgeStyleType.Sharp)
			{
				// These are only the 12 box edges: the bottom ring, the top ring and 4 uprights.
				// The diagonals inside each side are left out.
				edgeLines = new IndexLine[12]; // 4 + 4 + 4
				edgeLines[0] =  new IndexLine(0, 1);
				edgeLines[1] =  new IndexLine(1, 2);
				edgeLines[2] =  new IndexLine(2, 3);
				edgeLines[3] =  new IndexLine(3, 0);
				edgeLines[4] =  new IndexLine(4, 5);
				edgeLines[5] =  new IndexLine(5, 6);
				edgeLines[6] =  new IndexLine(6, 7);
				edgeLines[7] =  new IndexLine(7, 4);
				edgeLines[8] =  new IndexLine(0, 4);
				edgeLines[9] =  new IndexLine(1, 5);
				edgeLines[10] = new IndexLine(2, 6);
				edgeLines[11] = new IndexLine(3, 7);
			}

			return (true);
		}


		/// <summary>                                               
		/// Generates a <see cref="Mesh"/> cone with a  <i>circular</i> profile.
		/// </summary>
		/// <param name="baseRadius">Radius of the circle at the bottom of the cone.  If 0, the cone will have a single vertex at the origin.</param>
		/// <param name="topRadius">Radius of the circle at the top of the cone.  If 0, the cone will have a single vertex at the origin.</param>
		/// <param name="height">Height of cone. The origin is in the center of the base.</param>
		/// <param name="slices">Number of vertices for circular profile.</param>
		/// <returns>The generated cone.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, double height, int slices)
		{
			return (CreateCone<Mesh>(baseRadius, topRadius, height, slices));
		}

        /// <summary>                                               
        /// Generates a <see cref="Entities.Mesh"/> cone with a  <i>circular</i> profile.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="baseRadius">Radius of the circle at the bottom of the cone.  If 0, the cone will have a single vertex at the origin.</param>
        /// <param name="topRadius">Radius of the circle at the top of the cone.  If 0, the cone will have a single vertex at the origin.</param>
        /// <param name="height">Height of cone. The origin is in the center of the base.</param>
        /// <param name="slices">Number of vertices for circular profile.</param>
        /// <returns>The generated cone.</returns>
        public static T CreateCone<T>(double baseRadius, double topRadius, double height, int slices) where T : Mesh, new()
        {
            return(CreateCone<T>(baseRadius, topRadius, height, slices, natureType.Smooth));
        }

		/// <summary>                                               
		/// Generates a <see cref="Mesh"/> cone with a  <i>circular</i> profile and nature type.
		/// </summary>
		/// <param name="baseRadius">Radius of the circle at the bottom of the cone.  If 0, the cone will have a single vertex at the origin.</param>
		/// <param name="topRadius">Radius of the circle at the top of the cone.  If 0, the cone will have a single vertex at the origin.</param>
		/// <param name="height">Height of cone. The origin is in the center of the base.</param>
		/// <param name="slices">Number of vertices for circular profile.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <returns>The generated cone.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, double height, int slices, natureType meshNature)
		{
			return (CreateCone<Mesh>(baseRadius, topRadius, height, slices, meshNature));
		}

        /// <summary>                                               
        /// Generates a <see cref="Entities.Mesh"/> cone with a  <i>circular</i> profile and nature type.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="baseRadius">Radius of the circle at the bottom of the cone.  If 0, the cone will have a single vertex at the origin.</param>
        /// <param name="topRadius">Radius of the circle at the top of the cone.  If 0, the cone will have a single vertex at the origin.</param>
        /// <param name="height">Height of cone. The origin is in the center of the base.</param>
        /// <param name="slices">Number of vertices for circular profile.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated cone.</returns>
        public static T CreateCone<T>(double baseRadius, double topRadius, double height, int slices, natureType meshNature) where T : Mesh, new()
        {
            return(CreateCone<T>(baseRadius, topRadius, height, slices, meshNature, edgeStyleType.Sharp));
        }

		/// <summary>                                               
		/// Generates a <see cref="Mesh"/> cone with a <i>circular</i> profile, nature type and edges visualization.
		/// </summary>
		/// <param name="baseRadius">Radius of the circle at the bottom of the cone.  If 0, the cone will have a single vertex at the origin.</param>
		/// <param name="topRadius">Radius of the circle at the top of the cone.  If 0, the cone will have a single vertex at the origin.</param>
		/// <param name="height">Height of cone. The origin is in the center of the base.</param>
		/// <param name="slices">Number of vertices for circular profile.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <param name="edgeStyle">Edge style</param>
		/// <returns>The generated cone.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, double height, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			return(CreateCone<Mesh>(baseRadius, topRadius, height, slices, meshNature, edgeStyle));
		}

        /// <summary>                                               
        /// Generates a <see cref="Entities.Mesh"/> cone with a <i>circular</i> profile, nature type and edges visualization.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="baseRadius">Radius of the circle at the bottom of the cone.  If 0, the cone will have a single vertex at the origin.</param>
        /// <param name="topRadius">Radius of the circle at the top of the cone.  If 0, the cone will have a single vertex at the origin.</param>
        /// <param name="height">Height of cone. The origin is in the center of the base.</param>
        /// <param name="slices">Number of vertices for circular profile.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <param name="edgeStyle">Edge style</param>
        /// <returns>The generated cone.</returns>
        /// <exception cref="Exception">The mesh was not created.</exception>
        public static T CreateCone<T>(double baseRadius, double topRadius, double height, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
		{
            // SetNature must run first because BuildCone reads nature and edgeStyle.
            T result = new T();
            
            result.SetNature(meshNature, edgeStyle);

            if (!result.BuildCone(baseRadius, topRadius, height, slices))
				throw new Exception(StringResources.GetString(923183261));

			result.UpdateBoundingBox();
			result.RegenMode = regenType.CompileOnly;

			return (result);
		}

		/// <summary>
		/// Generates a <see cref="Mesh"/> cone with a  <i>circular</i> profile, going from point1 to point2.
		/// </summary>
		/// <param name="baseRadius">Radius of the circle at point1.</param>
		/// <param name="topRadius">Radius of the circle at point2.</param>
		/// <param name="point1">Center of the first circle.</param>
		/// <param name="point2">Center of the second circle.</param>
		/// <param name="slices">Number of vertices for circular profile.</param>
		/// <returns>The generated cone.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices)
		{
			return(CreateCone<Mesh>(baseRadius, topRadius, point1, point2, slices));
		}

        /// <summary>
        /// Generates a <see cref="Mesh"/> cone with a  <i>circular</i> profile, going from point1 to point2.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="baseRadius">Radius of the circle at point1.</param>
        /// <param name="topRadius">Radius of the circle at point2.</param>
        /// <param name="point1">Center of the first circle.</param>
        /// <param name="point2">Center of the second circle.</param>
        /// <param name="slices">Number of vertices for circular profile.</param>
        /// <returns>The generated cone.</returns>
        public static T CreateCone<T>(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices) where T : Mesh, new()
        {
            return (CreateCone<T>(baseRadius, topRadius, point1, point2, slices, natureType.Plain));
        }
        
        /// <summary>                                               
		/// Generates a <see cref="Mesh"/> cone with a  <i>circular</i> profile, nature type and direction.
		/// </summary>
		/// <param name="baseRadius">Radius of the circle at point1.</param>
		/// <param name="topRadius">Radius of the circle at point2.</param>
        /// <param name="point1">Center of the first circle.</param>
        /// <param name="point2">Center of the second circle.</param>
        /// <param name="slices">Number of vertices for circular profile.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <returns>The generated cone.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices, natureType meshNature)
		{
			return(CreateCone<Mesh>(baseRadius, topRadius, point1, point2, slices, meshNature));
		}

        /// <summary>                                               
        /// Generates a <see cref="Mesh"/> cone with a  <i>circular</i> profile and nature type going from point1 to point2.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="baseRadius">Radius of the circle at point1.</param>
        /// <param name="topRadius">Radius of the circle at point2.</param>
        /// <param name="point1">Center of the first circle.</param>
        /// <param name="point2">Center of the second circle.</param>
        /// <param name="slices">Number of vertices for circular profile.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated cone.</returns>
        public static T CreateCone<T>(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices, natureType meshNature) where T : Mesh, new()
        {
            return(CreateCone<T>(baseRadius, topRadius, point1, point2, slices, meshNature, edgeStyleType.Sharp));
        }

        /// <summary>                                               
		/// Generates a <see cref="Mesh"/> cone a <i>circular</i> profile, nature type and edges visualization going from point1 to point2.
		/// </summary>
		/// <param name="baseRadius">Radius of the circle at point1.</param>
		/// <param name="topRadius">Radius of the circle at point2.</param>
		/// <param name="point1">Center of the first circle.</param>
		/// <param name="point2">Center of the second circle.</param>
		/// <param name="slices">Number of vertices for circular profile.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <param name="edgeStyle">Edge style</param>
		/// <returns>The generated cone.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			return(CreateCone<Mesh>(baseRadius, topRadius, point1, point2, slices, meshNature, edgeStyle));
		}

        /// <summary>                                               
        /// Generates a <see cref="Mesh"/> cone a <i>circular</i> profile, nature type and edges visualization going from point1 to point2.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="baseRadius">Radius of the circle at point1.</param>
        /// <param name="topRadius">Radius of the circle at point2.</param>
        /// <param name="point1">Center of the first circle.</param>
        /// <param name="point2">Center of the second circle.</param>
        /// <param name="slices">Number of vertices for circular profile.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <param name="edgeStyle">Edge style</param>
        /// <returns>The generated cone.</returns>
        /// <exception cref="Exception">The mesh was not created.</exception>
        public static T CreateCone<T>(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
        {
			// The cone is built along +Z with height equal to the distance between the points. It
			// is then moved so that point1 is its base centre and it points along point1→point2.
			// Points that coincide give a height of zero, so BuildCone fails and this method
			// throws.
			Vector3D direction = Vector3D.Subtract(point2, point1);

            T result = new T();

            result.SetNature(meshNature, edgeStyle);

			if (!result.BuildCone(baseRadius, topRadius, direction.Length, slices))
				throw new Exception(StringResources.GetString(923183261));

			//Transforms mesh into cone's new position
			result.TransformBy(Utility.GetOrientationTransformation(point1, direction) * new Rotation(Math.PI / 2, Vector3D.AxisY));
			result.UpdateBoundingBox();
			result.RegenMode = regenType.CompileOnly;

			return (result);
		}

		/// <summary>
		/// It fails when both radii are below Utility.ZeroTolerance, when the height is below it, or when
		/// slices is less than 3. Only one radius may be zero, which gives a pointed cone.
		/// </summary>
		private bool BuildCone(double baseRadius, double topRadius, double height, int slices)
		{
			if((baseRadius < Utility.ZeroTolerance && topRadius < Utility.ZeroTolerance) || height < Utility.ZeroTolerance || slices < 3)
				return false;

			// For per-facet natures the generator makes no base or top normals, and normals are
			// computed afterwards by UpdateNormals. Smooth natures get their normals from the
			// generator.
			bool includeBaseUpperNormals = true;
			switch (this.nature)
			{
				case natureType.Plain: case natureType.ColorPlain: case natureType.MulticolorPlain: case natureType.RichPlain:
                    includeBaseUpperNormals = false;
					break;
			}

			UtilityEx.BuildCylinderGeometry(nature, baseRadius , topRadius, height, slices, includeBaseUpperNormals, out int numVertices, out int nt, out _vertices, out this.TriangleIndices, out this.cachedNormals);


            // adding sharp edges (to the triangles edges)
            if (edgeStyle == edgeStyleType.Sharp)
            {
                // The array is sized by numVertices, which is taken to be at least as large as the
                // ring edges written below. When there is one ring only, the remaining entries
                // stay null.
                edgeLines = new IndexLine[numVertices];
                int il = 0;

                // The first ring uses vertices 0 to slices-1, and its last edge closes back to 0.
                // For example, with slices = 4 the edges are 0-1, 1-2, 2-3 and 3-0.
                for (int i = 0; i < slices; i++)
                {
                    if (i + 1 < slices)
                        edgeLines[il++] = new IndexLine(i, i + 1);
                    else
                        edgeLines[il++] = new IndexLine(i, 0);
                }

                // nt == 2 is taken as the sign that a second ring exists at indices slices to
                // 2*slices-1. Its last edge closes back to slices.
                if (nt == 2)
                {
                    for (int i = slices; i < slices * 2; i++)
                    {
                        if (i + 1 < slices * 2)
                            edgeLines[il++] = new IndexLine(i, i + 1);
                        else
                            edgeLines[il++] = new IndexLine(i, slices);
                    }
                }
            }

            // This must run after _vertices and TriangleIndices are set, because the normals are
            // computed from them.
            if (!includeBaseUpperNormals)
				UpdateNormals();

			return (true);
		}


        /// <summary>                                               
        /// Generates a <see cref="Mesh"/> lying on a sketch plane and closed by the <see cref="Point2D">sequence of points</see> passed as argument.
        /// </summary>
        /// <param name="sketchPlane">Plane upon which the mesh is generated.</param>
        /// <param name="outer">Vertices of the outer contour expressed in Plane's coordinate system.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated mesh.</returns>
		public static Mesh CreatePlanar(Plane sketchPlane, IList<Point2D> outer, natureType meshNature)
		{
			return CreatePlanar<Mesh>(sketchPlane, outer, null, meshNature);
		}

        /// <summary>                                               
        /// Generates a <see cref="Mesh"/> lying on a sketch plane, and closed by the <see cref="Point2D">sequence of points</see> passed as argument.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="sketchPlane">Plane upon which the mesh is generated.</param>
        /// <param name="outer">Vertices of the outer contour expressed in Plane's coordinate system.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated mesh.</returns>
        public static T CreatePlanar<T>(Plane sketchPlane, IList<Point2D> outer, natureType meshNature) where T : Mesh, new()
        {
            return CreatePlanar<T>(sketchPlane, outer, null, meshNature);
        }

        /// <summary>                                               
		/// Generates a <see cref="Mesh"/> closed by the <see cref="Point3D">sequence of points</see> passed as argument.
		/// </summary>
        /// <param name="outer">Vertices of the outer contour.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <returns>The generated mesh.</returns>
		public static Mesh CreatePlanar(IList<Point3D> outer, natureType meshNature)
		{
			return CreatePlanar<Mesh>(outer, null, meshNature);
		}

        /// <summary>                                               
        /// Generates a <see cref="Mesh"/> on XY plane closed by the <see cref="Point3D">sequence of points</see> passed as argument.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="outer">Vertices of the outer contour.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated mesh.</returns>
        public static T CreatePlanar<T>(IList<Point3D> outer, natureType meshNature) where T : Mesh, new()
        {
            return CreatePlanar<T>(outer, null, meshNature);
        }

        /// <summary>
        /// Generates a <see cref="Mesh"/> lying on a sketch plane, closed by the outer contour and with the inner contours as holes.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="sketchPlane">Plane upon which the mesh is generated.</param>
        /// <param name="outer">Vertices of the outer contour expressed in Plane's coordinate system.</param>
        /// <param name="inners">Vertices of the inner contours expressed in Plane's coordinate system, or null.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated mesh.</returns>
        public static T CreatePlanar<T>(Plane sketchPlane, IList<Point2D> outer, IList<IList<Point2D>> inners, natureType meshNature) where T : Mesh, new()
        {
            return TriangulateContours<Point2D, T>(sketchPlane, outer, inners, meshNature);
        }

        /// <summary>
        /// Generates a <see cref="Mesh"/> closed by the outer contour and with the inner contours as holes.
        /// </summary>
        /// <param name="outer">Vertices of the outer contour.</param>
        /// <param name="inners">Vertices of the inner contours, or null.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated mesh.</returns>
        public static Mesh CreatePlanar(IList<Point3D> outer, IList<IList<Point3D>> inners, natureType meshNature)
        {
            return CreatePlanar<Mesh>(outer, inners, meshNature);
        }

        /// <summary>
        /// Generates a <see cref="Mesh"/> closed by the outer contour and with the inner contours as holes.
        /// </summary>
        /// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
        /// <param name="outer">Vertices of the outer contour.</param>
        /// <param name="inners">Vertices of the inner contours, or null.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated mesh.</returns>
        public static T CreatePlanar<T>(IList<Point3D> outer, IList<IList<Point3D>> inners, natureType meshNature) where T : Mesh, new()
        {
            return TriangulateContours<Point3D, T>(null, outer, inners, meshNature);
        }

        /// <summary>                                               
		/// Generates a <see cref="Mesh"/> on XY plane closed by an outer curve tessellation.
		/// </summary>
		/// <param name="outer">Outer curve.</param>
		/// <param name="tolerance">Curve tessellation tolerance.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <returns>The generated mesh.</returns>
        [Obsolete("Use Region.ConvertToMesh() instead.", false)]
        public static Mesh CreatePlanar(ICurve outer, double tolerance, natureType meshNature)
		{
			return CreatePlanar<Mesh>(outer, null, tolerance, meshNature);
		}

        internal static T CreateRegionMeshWithParams<T>(ICurve outer, IList<ICurve> inners, RegenParams regenParams, natureType meshNature) where T : Mesh, new()
		{
			// The curves are tessellated by using regenParams. points is the outer loop and
			// otherPoints holds the inner loops, which become holes.
			Utility.TessellateContours(outer, inners, regenParams, out IList<Point3D> points, out IList<IList<Point3D>> otherPoints);
            return CreatePlanar<T>(points, otherPoints, meshNature);
        }


        internal static T CreateRegionMesh<T>(ICurve outer, IList<ICurve> inners, double tolerance, natureType meshNature) where T : Mesh, new()
        {
            Utility.TessellateContours(outer, inners, tolerance, out IList<Point3D> points, out IList<IList<Point3D>> otherPoints);
            return CreatePlanar<T>(points, otherPoints, meshNature);
        }


        /// <summary>                                               
        /// Generates a <see cref="Mesh"/> on XY plane closed and filled with curve tessellations.
        /// </summary>
        /// <param name="outer">Outer curve.</param>
        /// <param name="inners">(<see cref="List{T}">List</see> of <see cref="ICurve">curves</see>) Internal contours.</param>
        /// <param name="tolerance">Curve tessellation tolerance.</param>
        /// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
        /// <returns>The generated mesh.</returns>
        /// <remarks>
        /// A <see cref="Mesh"/> <i>outer profile</i> could be derived from external curves. If internal curves are also specified, profile could get <i>holes</i>.
        /// </remarks>
        /// <exception cref="Exception">Null argument (outer) or Tessellated profile is self-intersecting.</exception>
        [Obsolete("Use Region.ConvertToMesh() instead.", false)]
        public static Mesh CreatePlanar(ICurve outer, IList<ICurve> inners, double tolerance, natureType meshNature)
		{
			Utility.TessellateContours(outer, inners, tolerance, out IList<Point3D> points, out IList<IList<Point3D>> otherPoints);
			return CreatePlanar(points, otherPoints, meshNature);
		}
		
		/// <summary>                                               
		/// Generates a <see cref="Mesh"/> on XY plane closed and filled with curve tessellations.
		/// </summary>
		/// <typeparam name="T">A type that inherits the <see cref="Entities.Mesh"/> class.</typeparam>
		/// <param name="outer">Outer curve.</param>
		/// <param name="inners">(<see cref="List{T}">List</see> of <see cref="ICurve">curves</see>) Internal contours.</param>
		/// <param name="tolerance">Curve tessellation tolerance.</param>
		/// <param name="meshNature">Mesh <see cref="natureType">nature</see>.</param>
		/// <returns>The generated mesh.</returns>
		/// <remarks>
		/// A <see cref="Mesh"/> <i>outer profile</i> could be derived from external curves. If internal curves are also specified, profile could get <i>holes</i>.
		/// </remarks>
		/// <exception cref="Exception">Null argument (outer) or Tessellated profile is self-intersecting.</exception>
		[Obsolete("Use Region.ConvertToMesh() instead.", false)]
		public static T CreatePlanar<T>(ICurve outer, IList<ICurve> inners, double tolerance, natureType meshNature) where T : Mesh, new()
		{
			Utility.TessellateContours(outer, inners, tolerance, out IList<Point3D> points, out IList<IList<Point3D>> otherPoints);
			return CreatePlanar<T>(points, otherPoints, meshNature);
		}
	}
}
