using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using devDept.Geometry;
using devDept.Graphics;


namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Mesh entity of indexed type.
	/// </summary>
	[Serializable]
	public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshData
	{
		# region Fields

		#region TextureMapping
		private TextureMappingData textureMapping;
		#endregion

		#region natureType
		/// <summary>Type of triangles.</summary>
		internal natureType _meshNature;
		#endregion

		#region triangles
		/// <summary>Vertex and normal indices for each triangle.</summary>
		internal devDept.Geometry.IndexTriangle[] _triangles;
		#endregion

		#region normals
		/// <summary>Normal vector indexed according to Triangles.</summary>
		private devDept.Geometry.Vector3D[] _normals;
		#endregion

		#region texCoords
		/// <summary>Texture Coordinate vector indexed according to Triangles.</summary>
		private PointF[] _texCoords;
		#endregion

		#region Edges
		/// <summary>Edges of the Mesh entity. Can be used for the edges to be displayed in a different color.</summary>
		internal IndexLine[] _edges;
		#endregion

		#region Faces
		private FaceCollection _faces;
		#endregion

		#region lightweight
		private bool _lightWeight; // Default false
		#endregion

		protected internal EntityGraphicsData drawEdgesData = new EntityGraphicsData();

		protected internal EntityGraphicsData drawSelectedData = new EntityGraphicsData();

		private normalAveragingType _normalAveraging = normalAveragingType.AveragedByAngle;

		private double _smoothingAngle = Math.PI / 6;

		private edgeStyleType _edgeStyle = edgeStyleType.Sharp;

		private readonly List<Environment.SelectionInfoSubItems> selectionSubItems = new List<Environment.SelectionInfoSubItems>();

		private selectionFilterType _selectionMode = selectionFilterType.Entity;

		internal static string LookupKey = ResourceStrings.Lookup(965881170);

		#endregion

		#region Methods

		#region Constructors

		/// <summary>Constructor.</summary>
		public Mesh() : base(entityNatureType.Mesh)
		{
			this._meshNature = natureType.Plain;
		}

		/// <summary>Constructor.</summary>
		/// <param name="numVertices">Number of vertices.</param>
		/// <param name="numTriangles">Number of triangles.</param>
		/// <param name="meshNature">Nature of the mesh (plain, random, smooth,...).</param>
		public Mesh(int numVertices, int numTriangles, natureType meshNature)
			: base(entityNatureType.Explicit)
		{
			// Vertex and triangle arrays are allocated with default entries only; the caller has
			// to fill them before the mesh is used.
			this.Vertices = new Point3D[numVertices];
			this._triangles = new IndexTriangle[numTriangles];

			this._meshNature = meshNature;
			// Plain and Smooth natures map to Polygon; every other nature, including the
			// ordered-vertices and NonSmooth kinds, maps to RichPolygon.
			switch (this._meshNature)
			{
				case natureType.Plain:
				case natureType.Smooth:
					this.entityNature = entityNatureType.Polygon;
					break;
				default:
					this.entityNature = entityNatureType.RichPolygon;
					break;
			}
		}

		/// <summary>Constructor.</summary>
		/// <param name="meshNature">Nature of the mesh (plain, random, smooth,...).</param>
		public Mesh(natureType meshNature)
			: base(entityNatureType.Explicit)
		{
			this._meshNature = meshNature;
			switch (this._meshNature)
			{
				case natureType.Plain:
				case natureType.Smooth:
					this.entityNature = entityNatureType.Polygon;
					break;
				default:
					this.entityNature = entityNatureType.RichPolygon;
					break;
			}
		}

		/// <summary>Constructor.</summary>
		/// <param name="meshNature">Nature of the mesh (plain, random, smooth,...).</param>
		/// <param name="edgeStyle">Edge style of the mesh.</param>
		public Mesh(natureType meshNature, edgeStyleType edgeStyle)
			: base(entityNatureType.Explicit)
		{
			SetNature(meshNature, edgeStyle);
		}

		/// <summary>
		/// Creates a mesh from collections of vertices and triangles provided.
		/// </summary>
		/// <param name="vertices">List of vertices</param>
		/// <param name="triangles">List of triangles</param>
		/// <remarks>
		/// The mesh is defined by a structured mesh with points (vertex array) and triangles (index triangle array). <br/>
		/// <seealso cref="devDept.Geometry.IndexTriangle"/>
		/// </remarks>
		/// <example>
		///		Creates a tetrahedron
		///		<code lang="C#">
		///		List&lt;Point3D&gt; points = new List&lt;Point3D&gt;(new Point3D[]{new Point3D(5, -2, -3), new Point3D(1, -2, -3), new Point3D(3, 2, 1), new Point3D(5, -2, 9)});
		///		List&lt;IndexTriangle&gt; triangles = new List&lt;IndexTriangle&gt;(new IndexTriangle[]{new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3), new IndexTriangle(2, 1, 3), new IndexTriangle(0, 3, 1)});
		///		Mesh mesh1 = new Mesh(points, triangles);
		///		</code>
		///	</example>
		public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles)
			: base(entityNatureType.Explicit)
		{
			// The input lists are copied into new arrays, so later changes to the caller's lists
			// do not affect this mesh.
			this.Vertices = new Point3D[vertices.Count];
			vertices.CopyTo(this.Vertices, 0);
			this._triangles = new IndexTriangle[triangles.Count];
			triangles.CopyTo(this._triangles, 0);
			// The nature is derived from the copied data rather than passed in.
			this.UpdateMeshNature();
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="another"></param>
		protected Mesh(Mesh another)
			: base(another)
		{
			this._meshNature = another._meshNature;

			// Vertices
			this.Vertices = new Point3D[another.Vertices.Length];
			for (int i = 0; i < another.Vertices.Length; i++)
				this.Vertices[i] = (Point3D)another.Vertices[i].Clone();

			// Triangles
			this._triangles = new IndexTriangle[another._triangles.Length];
			for (int i = 0; i < another._triangles.Length; i++)
				this._triangles[i] = (IndexTriangle)another._triangles[i].Clone();

			this._normalAveraging = another._normalAveraging;
			this._smoothingAngle = another._smoothingAngle;

			// Normals, texture coordinates and edges are optional and stay null in the copy when
			// the source has none.
			if (another._normals != null)
			{
				this._normals = new Vector3D[another._normals.Length];
				for (int i = 0; i < another._normals.Length; i++)
					this._normals[i] = (Vector3D)another._normals[i].Clone();
			}
			if (another._texCoords != null)
			{
				this._texCoords = new PointF[another._texCoords.Length];
				for (int i = 0; i < another._texCoords.Length; i++)
					_texCoords[i] = another._texCoords[i];
			}
			this._edgeStyle = another._edgeStyle;
			if (another._edges != null)
			{
				this._edges = new IndexLine[another._edges.Length];
				for (int i = 0; i < another._edges.Length; i++)
					this._edges[i] = (IndexLine)another._edges[i].Clone();
			}

			this.LightWeight = another.LightWeight;

			// The texture mapping is cloned, not shared, so changing it on one mesh leaves the
			// other unchanged.
			if (another.GetTextureMappingData() != null)
			{
				this.SetTextureMappingData((TextureMappingData)another.GetTextureMappingData().Clone());
			}
		}

		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		public Mesh(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			this._meshNature = (natureType)info.GetValue("_meshNature", typeof(natureType));

			this.Vertices = (Point3D[])info.GetValue("Vertices", typeof(Point3D[]));
			this.boundingBoxMin = (Point3D)info.GetValue("boundingBoxMin", typeof(Point3D));
			this.boundingBoxMax = (Point3D)info.GetValue("boundingBoxMax", typeof(Point3D));

			// When both saved bounding box corners are present, the bounding sphere is rebuilt
			// from them and the mesh needs only compiling, not a full regeneration.
			if (this.boundingBoxMin != null && this.boundingBoxMax != null)
			{
				this.UpdateBoundingBoxSphere();
				this.RegenMode = regenType.CompileOnly;
			}

			this._triangles = (IndexTriangle[])info.GetValue("_triangles", typeof(IndexTriangle[]));
			this._normalAveraging = (normalAveragingType)info.GetValue("_normalAveraging", typeof(normalAveragingType));
			this._smoothingAngle = info.GetDouble("_smoothingAngle");

			this._normals = (Vector3D[])info.GetValue("_normals", typeof(Vector3D[]));
			this._edgeStyle = (edgeStyleType)info.GetValue("_edgeStyle", typeof(edgeStyleType));
			this._edges = (IndexLine[])info.GetValue("_edges", typeof(IndexLine[]));

			this._texCoords = (PointF[])info.GetValue("_texCoords", typeof(PointF[]));

			// This key must be present in the stored data; GetBoolean throws if it is missing.
			this.LightWeight = info.GetBoolean("LightWeight");
		}

		#endregion

		#region Create (Box/Cone/Cylinder)

		/// <summary>
		/// Box primitive with edges while the sides are poly facelists
		/// </summary>
		/// <param name="width"></param>
		/// <param name="depth"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		public static Mesh CreateBox(double width, double depth, double height)
		{
			return CreateBox<devDept.Eyeshot.Entities.Mesh>(width, depth, height);
		}

		public static T CreateBox<T>(double width, double depth, double height) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			// The shorter box overloads default to PlainWithOrderedVertices with Sharp edges.
			return CreateBox<T>(width, depth, height, natureType.PlainWithOrderedVertices);
		}

		/// <summary>
		/// Box Primitive
		/// </summary>
		/// <param name="width"></param>
		/// <param name="depth"></param>
		/// <param name="height"></param>
		/// <param name="meshNature"></param>
		/// <returns></returns>
		public static Mesh CreateBox(double width, double depth, double height, natureType meshNature)
		{
			return CreateBox<devDept.Eyeshot.Entities.Mesh>(width, depth, height, meshNature);
		}

		public static T CreateBox<T>(double width, double depth, double height, natureType meshNature) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateBox<T>(width, depth, height, meshNature, edgeStyleType.Sharp);
		}

		public static Mesh CreateBox(double width, double depth, double height, natureType meshNature, edgeStyleType edgeStyle)
		{
			return CreateBox<devDept.Eyeshot.Entities.Mesh>(width, depth, height, meshNature, edgeStyle);
		}
		/// <summary>
		/// </summary>
		/// <param name="width">Size in x direction.</param>
		/// <param name="depth">Size in y direction.</param>
		/// <param name="height">Size in z direction.</param>
		/// <param name="meshNature">PLAIN = Polymesh of triangles, emulation of quads</param>
		/// <param name="edgeStyle">Style of the mesh's edges (sharp, hidden...).</param>
		public static T CreateBox<T>(double width, double depth, double height, natureType meshNature, edgeStyleType edgeStyle) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			// The mesh is created through the parameterless constructor and its nature and edge
			// style are set before building, because BuildBox reads both.
			T tmp = new T();
			tmp.SetNature(meshNature, edgeStyle);
			if (!tmp.BuildBox(width, depth, height))
				throw new Exception("Invalid parametrization of Mesh.Box");
			else
				return tmp;
		}

		/// <summary>Creates a Box mesh object.</summary>
		/// <param name="width">Size in x direction.</param>
		/// <param name="depth">Size in y direction.</param>
		/// <param name="height">Size in z direction.</param>
		/// <returns>True if the box mesh is successfully created, false otherwise.</returns>
		private bool BuildBox(double width, double depth, double height)
		{
			// Any size below 1e-9, including zero and negative values, makes the box invalid; the
			// public CreateBox overloads turn this false into an exception.
			if (width < 1e-9 ||
				depth < 1e-9 ||
				height < 1e-9)
				return false;

			// Vertices 0-3 are the bottom corners at z = 0 counterclockwise from the origin, and
			// 4-7 are the same corners at z = height; the triangle and edge indices below depend
			// on this order.
			this.Vertices = new Point3D[8];
			this.Vertices[0] = UtilityEx.CreateMeshPoint(_meshNature, 0, 0, 0);
			this.Vertices[1] = UtilityEx.CreateMeshPoint(_meshNature, width, 0, 0);
			this.Vertices[2] = UtilityEx.CreateMeshPoint(_meshNature, width, depth, 0);
			this.Vertices[3] = UtilityEx.CreateMeshPoint(_meshNature, 0, depth, 0);
			this.Vertices[4] = UtilityEx.CreateMeshPoint(_meshNature, 0, 0, height);
			this.Vertices[5] = UtilityEx.CreateMeshPoint(_meshNature, width, 0, height);
			this.Vertices[6] = UtilityEx.CreateMeshPoint(_meshNature, width, depth, height);
			this.Vertices[7] = UtilityEx.CreateMeshPoint(_meshNature, 0, depth, height);

			switch (this._meshNature)
			{
				case natureType.NonSmoothByRandom:
				case natureType.NonSmoothBySide:
				case natureType.NonSmoothConcentric:
				case natureType.NonSmoothWithOrderedVertices:
					{
						// The NonSmooth natures store one normal per triangle, so each face's
						// normal appears twice, in the same order as the triangles that follow.
						this._normals = new Vector3D[6 * 2];
						this._normals[0] = new Vector3D(0, 0, -1);
						this._normals[1] = new Vector3D(0, 0, -1);
						this._normals[2] = new Vector3D(0, -1, 0);
						this._normals[3] = new Vector3D(0, -1, 0);
						this._normals[4] = new Vector3D(1, 0, 0);
						this._normals[5] = new Vector3D(1, 0, 0);
						this._normals[6] = new Vector3D(0, 1, 0);
						this._normals[7] = new Vector3D(0, 1, 0);
						this._normals[8] = new Vector3D(-1, 0, 0);
						this._normals[9] = new Vector3D(-1, 0, 0);
						this._normals[10] = new Vector3D(0, 0, 1);
						this._normals[11] = new Vector3D(0, 0, 1);

						this._triangles = new IndexTriangle[12];
						// Each pair of triangles covers one face in the order bottom, front (y =
						// 0), right (x = width), back (y = depth), left (x = 0), top, matching the
						// normal order above.
						this._triangles[0] = UtilityEx.InstantiateTriangle(_meshNature, 3, 2, 1);
						this._triangles[1] = UtilityEx.InstantiateTriangle(_meshNature, 3, 1, 0);
						this._triangles[2] = UtilityEx.InstantiateTriangle(_meshNature, 0, 1, 5);
						this._triangles[3] = UtilityEx.InstantiateTriangle(_meshNature, 0, 5, 4);
						this._triangles[4] = UtilityEx.InstantiateTriangle(_meshNature, 1, 2, 6);
						this._triangles[5] = UtilityEx.InstantiateTriangle(_meshNature, 1, 6, 5);
						this._triangles[6] = UtilityEx.InstantiateTriangle(_meshNature, 2, 3, 7);
						this._triangles[7] = UtilityEx.InstantiateTriangle(_meshNature, 2, 7, 6);
						this._triangles[8] = UtilityEx.InstantiateTriangle(_meshNature, 3, 0, 4);
						this._triangles[9] = UtilityEx.InstantiateTriangle(_meshNature, 3, 4, 7);
						this._triangles[10] = UtilityEx.InstantiateTriangle(_meshNature, 4, 5, 6);
						this._triangles[11] = UtilityEx.InstantiateTriangle(_meshNature, 4, 6, 7);
					}
					break;

				default:
					{   // one normal per face
						this._normals = new Vector3D[6];
						this._normals[0] = new Vector3D(0, 0, -1);
						this._normals[1] = new Vector3D(0, -1, 0);
						this._normals[2] = new Vector3D(1, 0, 0);
						this._normals[3] = new Vector3D(0, 1, 0);
						this._normals[4] = new Vector3D(-1, 0, 0);
						this._normals[5] = new Vector3D(0, 0, 1);

						this._triangles = new IndexTriangle[12];
						this._triangles[0] = UtilityEx.CreateTriangle(_meshNature, 3, 2, 1, 0, 0, 0);
						this._triangles[1] = UtilityEx.CreateTriangle(_meshNature, 3, 1, 0, 0, 0, 0);
						this._triangles[2] = UtilityEx.CreateTriangle(_meshNature, 0, 1, 5, 1, 1, 1);
						this._triangles[3] = UtilityEx.CreateTriangle(_meshNature, 0, 5, 4, 1, 1, 1);
						this._triangles[4] = UtilityEx.CreateTriangle(_meshNature, 1, 2, 6, 2, 2, 2);
						this._triangles[5] = UtilityEx.CreateTriangle(_meshNature, 1, 6, 5, 2, 2, 2);
						this._triangles[6] = UtilityEx.CreateTriangle(_meshNature, 2, 3, 7, 3, 3, 3);
						this._triangles[7] = UtilityEx.CreateTriangle(_meshNature, 2, 7, 6, 3, 3, 3);
						this._triangles[8] = UtilityEx.CreateTriangle(_meshNature, 3, 0, 4, 4, 4, 4);
						this._triangles[9] = UtilityEx.CreateTriangle(_meshNature, 3, 4, 7, 4, 4, 4);
						this._triangles[10] = UtilityEx.CreateTriangle(_meshNature, 4, 5, 6, 5, 5, 5);
						this._triangles[11] = UtilityEx.CreateTriangle(_meshNature, 4, 6, 7, 5, 5, 5);
					}
					break;
			}

			// Edges are built only for the Sharp style; other styles keep whatever _edges held
			// before.
			if (this._edgeStyle == edgeStyleType.Sharp)
			{
				// edges of a Box
				this._edges = new IndexLine[12];
				this._edges[0] = new IndexLine(0, 1); // bottom
				this._edges[1] = new IndexLine(1, 2); // bottom
				this._edges[2] = new IndexLine(2, 3); // bottom
				this._edges[3] = new IndexLine(3, 0); // bottom
				this._edges[4] = new IndexLine(4, 5); // top
				this._edges[5] = new IndexLine(5, 6); // top
				this._edges[6] = new IndexLine(6, 7); // top
				this._edges[7] = new IndexLine(7, 4); // top
				// These four are the vertical edges joining each bottom corner to the corner above
				// it.
				this._edges[8] = new IndexLine(0, 4);
				this._edges[9] = new IndexLine(1, 5);
				this._edges[10] = new IndexLine(2, 6);
				this._edges[11] = new IndexLine(3, 7);
			}

			// The bounding box is recomputed from the new vertices before the mesh is marked for
			// compile only.
			this.UpdateBoundingBox(null);

			this.RegenMode = regenType.CompileOnly;

			return true;
		}

		/// <summary>
		/// Creates a cone mesh depending on given input.
		/// </summary>
		/// <param name="baseRadius">Radius of the cone's base.</param>
		/// <param name="topRadius">Radius of the cone's top.</param>
		/// <param name="height">Height of the cone.</param>
		/// <param name="slices">Number of slices, i.e. circular subdivisions.</param>
		/// <returns>The cone mesh</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, double height, int slices)
		{
			return CreateCone<devDept.Eyeshot.Entities.Mesh>(baseRadius, topRadius, height, slices);
		}

		public static T CreateCone<T>(double baseRadius, double topRadius, double height, int slices) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			// The height-based cone overloads default to SmoothWithOrderedVertices, while the
			// point-based ones below default to PlainWithOrderedVertices; both default to Sharp
			// edges.
			return CreateCone<T>(baseRadius, topRadius, height, slices, natureType.SmoothWithOrderedVertices);
		}

		/// <summary>
		/// Creates a cone mesh depending on given input.
		/// </summary>
		/// <param name="baseRadius">Radius of the cone's base.</param>
		/// <param name="topRadius">Radius of the cone's top.</param>
		/// <param name="height">Height of the cone.</param>
		/// <param name="slices">Number of slices, i.e. circular subdivisions.</param>
		/// <param name="meshNature">Nature of the mesh.</param>
		/// <returns>The cone mesh.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, double height, int slices, natureType meshNature)
		{
			return CreateCone<devDept.Eyeshot.Entities.Mesh>(baseRadius, topRadius, height, slices, meshNature);
		}

		public static T CreateCone<T>(double baseRadius, double topRadius, double height, int slices, natureType meshNature) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateCone<T>(baseRadius, topRadius, height, slices, meshNature, edgeStyleType.Sharp);
		}


		/// <summary>
		/// Creates a cone mesh depending on given input.
		/// </summary>
		/// <param name="baseRadius">Radius of the cone's base.</param>
		/// <param name="topRadius">Radius of the cone's top.</param>
		/// <param name="height">Height of the cone.</param>
		/// <param name="slices">Number of slices, i.e. circular subdivisions.</param>
		/// <param name="meshNature">Nature of the mesh.</param>
		/// <param name="edgeStyle">Edge style of the mesh.</param>
		/// <returns>The cone mesh.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, double height, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			return CreateCone<devDept.Eyeshot.Entities.Mesh>(baseRadius, topRadius, height, slices, meshNature, edgeStyle);
		}


		public static T CreateCone<T>(double baseRadius, double topRadius, double height, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			T tmp = new T();
			tmp.SetNature(meshNature, edgeStyle);

			if (!tmp.BuildCone(baseRadius, topRadius, height, slices))
				throw new Exception("Invalid parametrization of Mesh.Cone");
			else
				return tmp;
		}


		/// <summary>
		/// Creates a cone mesh depending on given input.
		/// </summary>
		/// <param name="baseRadius">Radius of the cone's base.</param>
		/// <param name="topRadius">Radius of the cone's top.</param>
		/// <param name="point1">The center point of the base.</param>
		/// <param name="point2">The center point of the top.</param>
		/// <param name="slices">Number of slices, i.e. circular subdivisions.</param>
		/// <returns>The cone mesh.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices)
		{
			return CreateCone<devDept.Eyeshot.Entities.Mesh>(baseRadius, topRadius, point1, point2, slices);
		}

		public static T CreateCone<T>(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateCone<T>(baseRadius, topRadius, point1, point2, slices, natureType.PlainWithOrderedVertices);
		}

		/// <summary>
		/// Creates a cone mesh depending on given input.
		/// </summary>
		/// <param name="baseRadius">Radius of the cone's base.</param>
		/// <param name="topRadius">Radius of the cone's top.</param>
		/// <param name="point1">The center point of the base.</param>
		/// <param name="point2">The center point of the top.</param>
		/// <param name="slices">Number of slices, i.e. circular subdivisions.</param>
		/// <param name="meshNature">Nature of the mesh.</param>
		/// <returns>The cone mesh.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices, natureType meshNature)
		{
			return CreateCone<devDept.Eyeshot.Entities.Mesh>(baseRadius, topRadius, point1, point2, slices, meshNature);
		}

		public static T CreateCone<T>(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices, natureType meshNature) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateCone<T>(baseRadius, topRadius, point1, point2, slices, meshNature, edgeStyleType.Sharp);
		}

		/// <summary>
		/// Creates a cone mesh depending on given input.
		/// </summary>
		/// <param name="baseRadius">Radius of the cone's base.</param>
		/// <param name="topRadius">Radius of the cone's top.</param>
		/// <param name="point1">The center point of the base.</param>
		/// <param name="point2">The center point of the top.</param>
		/// <param name="slices">Number of slices, i.e. circular subdivisions.</param>
		/// <param name="meshNature">Nature of the mesh.</param>
		/// <param name="edgeStyle">Edge style of the mesh.</param>
		/// <returns>The cone mesh.</returns>
		public static Mesh CreateCone(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			return CreateCone<devDept.Eyeshot.Entities.Mesh>(baseRadius, topRadius, point1, point2, slices, meshNature, edgeStyle);
		}


		public static T CreateCone<T>(double baseRadius, double topRadius, Point3D point1, Point3D point2, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			// The axis length becomes the cone height, so coincident points give a zero height and
			// BuildCone rejects it.
			Vector3D axis = Vector3D.Subtract(point2, point1);

			T tmp = new T();
			tmp.SetNature(meshNature, edgeStyle);

			if (!tmp.BuildCone(baseRadius, topRadius, axis.Length, slices))
				throw new Exception("Invalid parametrization of Mesh.Cone");
			else
			{
				// BuildCone works along a fixed local axis; the extra quarter-turn about Y is
				// composed with the orientation from point1 along the axis so the built cone lines
				// up with point1 to point2 before being moved there.
				Transformation t = Geometry.Utility.GetOrientationTransformation(point1, axis) * new Rotation(Math.PI / 2, Vector3D.AxisY);
				tmp.TransformBy(t);
				return tmp;
			}
		}

		/// <summary>
		/// Creates a cone mesh along positive z-axis depending on given input.
		/// </summary>
		/// <param name="baseRadius">Radius of the cone's base.</param>
		/// <param name="topRadius">Radius of the cone's top.</param>
		/// <param name="height">Height of the cone.</param>
		/// <param name="slices">Number of slices, i.e. circular subdivisions.</param>
		/// <returns>True if the cone mesh object is successfully created, false otherwise.</returns>
		private bool BuildCone(double baseRadius, double topRadius, double height, int slices)
		{
			// A cone needs at least one radius above 1e-9, a positive height and at least 3
			// slices; a zero radius on one end alone is accepted and gives a pointed cone.
			if ((baseRadius < 1e-9 && topRadius < 1e-9) ||
				(height < 1e-9 || slices < 3))
				return false;

			int numPts, bottomEdges;
			bool believeNormals = true;

			// Only the four NonSmooth natures turn believeNormals off; every other nature keeps
			// the normals produced by the geometry builder.
			switch (this._meshNature)
			{
				case natureType.NonSmoothByRandom:
				case natureType.NonSmoothBySide:
				case natureType.NonSmoothConcentric:
				case natureType.NonSmoothWithOrderedVertices:
					believeNormals = false;
					break;
			}

			// BuildCylinderGeometry fills Vertices, _triangles and _normals through out
			// parameters, so any arrays set earlier on this instance are replaced here; numPts
			// sizes the edge array below and bottomEdges tells whether a second ring of vertices
			// exists.
			UtilityEx.BuildCylinderGeometry(_meshNature, baseRadius, topRadius, height, slices, believeNormals, out numPts, out bottomEdges, out this.Vertices, out this._triangles, out this._normals);

			if (this._edgeStyle == edgeStyleType.Sharp)
			{
				// The edge array is sized from numPts, not from slices, so slots past the ones
				// filled below stay null, for example when bottomEdges is not 2.
				this._edges = new IndexLine[numPts];
				int k;

				// Store base and top edges in _edges
				for (k = 0; k < slices; k++)
				{
					// The last segment of each ring closes back to the ring's first vertex; with
					// slices = 4 the edges are 0-1, 1-2, 2-3, 3-0.
					if (k + 1 < slices)
						this._edges[k] = new IndexLine(k, k + 1);
					else
						this._edges[k] = new IndexLine(k, 0);
				}

				// Only when the geometry reports two edge rings is the second ring added, using
				// vertex indices slices to 2*slices-1; with slices = 4 that gives 4-5, 5-6, 6-7,
				// 7-4.
				if (bottomEdges == 2)
				{
					for (int j = slices; j < (2 * slices); j++)
					{
						// k carries on from the first loop, so second-ring edges are stored after
						// the first ring's edges.
						if (j + 1 < 2 * slices)
							this._edges[k++] = new IndexLine(j, j + 1);
						else
							this._edges[k++] = new IndexLine(j, slices);
					}
				}
			}

			// For the NonSmooth natures the normals from the cylinder geometry are not used and
			// are recomputed from the triangles instead.
			if (!believeNormals)
				this.UpdateNormals();

			this.UpdateBoundingBox(null);

			this.RegenMode = regenType.CompileOnly;

			return true;
		}

		#endregion

		#region Create Planar

		/// <summary>Creates a planar mesh.</summary>
		/// <param name="sketchPlane">Plane where contours outer and inners lie in.</param>
		/// <param name="outer">Outer boundaries defined at the sketch plane.</param>
		/// <param name="meshNature">Type of triangles of the mesh.</param>
		public static Mesh CreatePlanar(Plane sketchPlane, IList<Point2D> outer, natureType meshNature)
		{
			return CreatePlanar<Mesh>(sketchPlane, outer, null, meshNature);
		}

		public static T CreatePlanar<T>(Plane sketchPlane, IList<Point2D> outer, natureType meshNature) where T : Mesh, new()
		{
			return CreatePlanar<T>(sketchPlane, outer, null, meshNature);
		}

		/// <summary>Creates a planar mesh at the plane that would demand a minimal rotation to align with the xy plane.</summary>
		/// <param name="outer">Outer boundary points.</param>
		/// <param name="meshNature">Type of triangles of the mesh.</param>
		public static Mesh CreatePlanar(IList<Point3D> outer, natureType meshNature)
		{
			return CreatePlanar<Mesh>(outer, null, meshNature);
		}

		public static T CreatePlanar<T>(IList<Point3D> outer, natureType meshNature) where T : Mesh, new()
		{
			return CreatePlanar<T>(outer, null, meshNature);
		}

		/// <summary>Creates a planar mesh.</summary>
		/// <param name="outer">Outer boundaries defined at the sketch plane.</param>
		/// <param name="tolerance">Control parameter to linearize the contour.</param>
		/// <param name="meshNature">Type of triangles of the mesh.</param>
		[Obsolete("Use Region.ConvertToMesh() instead.")]
		public static Mesh CreatePlanar(ICurve outer, double tolerance, natureType meshNature)
		{
			return CreatePlanar<Mesh>(outer, null, tolerance, meshNature);
		}

		[Obsolete("Use Region.ConvertToMesh() instead.")]
		public static T CreatePlanar<T>(ICurve outer, double tolerance, natureType meshNature) where T : Mesh, new()
		{
			return CreatePlanar<T>(outer, null, tolerance, meshNature);
		}

		[Obsolete("Use Region.ConvertToMesh() instead.")]
		public static Mesh CreatePlanar(ICurve outer, IList<ICurve> inners, double tolerance, natureType meshNature)
		{
			IList<Point3D> outerPoints;
			IList<IList<Point3D>> innerPointsCollection;
			// The curves are turned into point lists within the given tolerance, and the result
			// goes through the point-based CreatePlanar.
			UtilityEx.RegenerateCurveProfile(outer, inners, tolerance, out outerPoints, out innerPointsCollection, true);
			return CreatePlanar(outerPoints, innerPointsCollection, meshNature);
		}

		[Obsolete("Use Region.ConvertToMesh() instead.")]
		public static T CreatePlanar<T>(ICurve outer, IList<ICurve> inners, double tolerance, natureType meshNature) where T : Mesh, new()
		{
			IList<Point3D> outerPoints;
			IList<IList<Point3D>> innerPointsCollection;
			UtilityEx.RegenerateCurveProfile(outer, inners, tolerance, out outerPoints, out innerPointsCollection, true);
			return CreatePlanar<T>(outerPoints, innerPointsCollection, meshNature);
		}

		/// <summary>
		/// Returns null when no contour plane can be found; otherwise it triangulates in 2D and
		/// then maps the vertices back onto the plane.
		/// </summary>
		internal static M CreateTriangulated<T, M>(devDept.Geometry.Plane sketchPlane, IList<T> outer, IList<IList<T>> inners, natureType meshNature)
			where T : Point2D
			where M : Mesh, new()
		{
			devDept.Geometry.Plane plane = PrepareContour(sketchPlane, outer, inners, out var otherPlaneOuter, out var otherPlanInners);

			if (plane is null)
				return null;

			M tmp = new M();
			tmp.SetNature(meshNature, edgeStyleType.Sharp);

			tmp.RegenMode = regenType.RegenAndCompile;

			devDept.Geometry.Point2D[] otherTessVertices;
			devDept.Geometry.IndexTriangle[] triangles;
			devDept.Geometry.UtilityEx.Triangulate(otherPlaneOuter, otherPlanInners, false, out otherTessVertices, out triangles);

			tmp.LoadPlanarMesh(otherTessVertices, triangles);
			TransformToPlane(plane, tmp.Vertices, tmp.Vertices.Length);

			return tmp;
		}

		internal static devDept.Geometry.Plane PrepareContour<T>(devDept.Geometry.Plane sketchPlane, IList<T> outer, IList<IList<T>> inners,
			out IList<devDept.Geometry.Point2D> otherPlaneOuter, out IList<IList<devDept.Geometry.Point2D>> otherPlanInners) where T : Point2D
		{
			otherPlaneOuter = null;
			otherPlanInners = null;

			bool inputWasPoint3D = typeof(T) == typeof(Point3D);
			devDept.Geometry.Plane usedSketchPlane;

			// With 3D points and no plane given, the plane is derived from the outer contour; with
			// 2D input and no plane, the result is null.
			if (inputWasPoint3D && sketchPlane == null)
			{   // Point3D based boundaries need a contour plane
				usedSketchPlane = Geometry.Utility.GetContourPlane(outer as IList<Point3D>);
			}
			else
				usedSketchPlane = sketchPlane;

			// Duplicate points are removed from the outer contour and from each inner contour in
			// place, so the caller's inners list is modified.
			outer = Geometry.Utility.RemoveDuplicates<T>(outer);
			if (inners != null)
			{
				for (int i = 0; i < inners.Count; i++)
					inners[i] = Geometry.Utility.RemoveDuplicates<T>(inners[i]);
			}

			if (usedSketchPlane != null)
			{

				// 3D contours are projected into plane coordinates; 2D contours are assumed to lie
				// in the plane already and are passed through.
				if (inputWasPoint3D)
				{
					ProjectToPlane(outer as IList<Point3D>, inners as IList<IList<Point3D>>, usedSketchPlane, out otherPlaneOuter, out otherPlanInners);
				}
				else
				{
					otherPlaneOuter = outer as IList<Point2D>;
					otherPlanInners = inners as IList<IList<Point2D>>;
				}

			}

			return usedSketchPlane;
		}
		#endregion

		#region Create Cylinder
		public static Mesh CreateCylinder(double radius, double height, int slices)
		{
			return CreateCylinder<devDept.Eyeshot.Entities.Mesh>(radius, height, slices);
		}
		public static T CreateCylinder<T>(double radius, double height, int slices) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			// A cylinder is a cone with equal base and top radius, so it follows the same
			// validation and defaults as CreateCone.
			return CreateCone<T>(radius, radius, height, slices);
		}

		public static Mesh CreateCylinder(double radius, double height, int slices, natureType meshNature)
		{
			return CreateCylinder<devDept.Eyeshot.Entities.Mesh>(radius, height, slices, meshNature);
		}
		public static T CreateCylinder<T>(double radius, double height, int slices, natureType meshNature) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateCone<T>(radius, radius, height, slices, meshNature);
		}

		public static Mesh CreateCylinder(double radius, double height, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			return CreateCylinder<devDept.Eyeshot.Entities.Mesh>(radius, height, slices, meshNature, edgeStyle);
		}
		public static T CreateCylinder<T>(double radius, double height, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateCone<T>(radius, radius, height, slices, meshNature, edgeStyle);
		}

		public static Mesh CreateCylinder(double radius, Point3D point1, Point3D point2, int slices)
		{
			return CreateCylinder<devDept.Eyeshot.Entities.Mesh>(radius, point1, point2, slices);
		}
		public static T CreateCylinder<T>(double radius, Point3D point1, Point3D point2, int slices) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateCone<T>(radius, radius, point1, point2, slices);
		}

		public static Mesh CreateCylinder(double radius, Point3D point1, Point3D point2, int slices, natureType meshNature)
		{
			return CreateCylinder<devDept.Eyeshot.Entities.Mesh>(radius, point1, point2, slices, meshNature);
		}
		public static T CreateCylinder<T>(double radius, Point3D point1, Point3D point2, int slices, natureType meshNature) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateCone<T>(radius, radius, point1, point2, slices, meshNature);
		}

		public static Mesh CreateCylinder(double radius, Point3D point1, Point3D point2, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			return CreateCylinder<devDept.Eyeshot.Entities.Mesh>(radius, point1, point2, slices, meshNature, edgeStyle);
		}
		public static T CreateCylinder<T>(double radius, Point3D point1, Point3D point2, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : devDept.Eyeshot.Entities.Mesh, new()
		{
			return CreateCone<T>(radius, radius, point1, point2, slices, meshNature, edgeStyle);
		}
		#endregion

		#endregion
	}
}
