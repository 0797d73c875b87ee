using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Creates a boundary representation entity. Brep's supported by Eyeshot can have tolerances between edges and faces. A tolerance of 1e-03 is used by default.
	/// Inherits from <see cref="devDept.Eyeshot.Entities.Entity">Entity</see>
	/// </summary>
	/// <remarks>This class can be exported to file types such as: AC, DWG, DXF, DGN, IGES, STEP, VDAFS, X_T, X_B, 3DS, ASE, FBX, LWO, OBJ, STL and VRML.</remarks>
	[Serializable]
	public partial class Brep : Entity, IFace, IEdgeSelectable, IFaceSelectable
	{
		#region Constructors

		/// <summary>
		/// Creates a new Brep entity from a collection of Vertex, Edges and Faces data.
		/// </summary>
		/// <param name="vertices">An array of Point where loop's segments start</param>
		/// <param name="edges">Array of Edges.</param>
		/// <param name="faces">Array of Faces.</param>
		/// <param name="inners">Faces with exterior loop normal pointing toward (rather than away from) the sorrounding surface of this face.</param>
		/// <param name="splitEdgesOnSeams">Specifies if usage of edges shared by a single face should be split into 2 usages because of the underlying face surface is closed or rolls back on itself.</param>
		/// <param name="tolerance">The tolerance to be used to rebuild the entity.</param>
		/// <remarks>The edge-face topology and the face normals are built at construction time. When splitEdgesOnSeams is true, edges lying on closed surface seams are split as well.</remarks>
		public Brep(Point3D[] vertices, Edge[] edges, Face[] faces, Face[][] inners = null, bool splitEdgesOnSeams = false, double tolerance = 0.001)
			: this(vertices, edges, faces, true, inners, splitEdgesOnSeams, tolerance)
		{
		}


		#region Internal BRep constructors used in Boolean operations

		/// <summary>
		/// Creates a new Brep entity from a collection of Vertex, Edges and Faces data.
		/// </summary>
		/// <param name="vertices">An array of Point where loop's segments start</param>
		/// <param name="edges">Array of Edges.</param>
		/// <param name="faces">Array of Faces.</param>
		/// <param name="buildTopology">Indicates whether the entity topology must be built at construction time.</param>
		/// <param name="inners">Faces with exterior loop normal pointing toward (rather than away from) the sorrounding surface of this face.</param>
		/// <param name="splitEdgesOnSeams">Specifies if usage of edges shared by a single face should be split into 2 usages because of the underlying face surface is closed or rolls back on itself.</param>
		/// <param name="tolerance">The tolerance to be used to rebuild the entity.</param>
		internal Brep(Point3D[] vertices, Edge[] edges, Face[] faces, bool buildTopology, Face[][] inners = null, bool splitEdgesOnSeams = false, double tolerance = 0.001)
			: base(entityNatureType.Solid)
		{
			this.vertices = vertices;
			_edges = edges;
			_faces = faces;
			// A null argument leaves the empty default in place, so _inners is never null after
			// this constructor.
			if (inners != null)
				_inners = inners;
			RebuildTolerance = tolerance;

			// When this is false, no edge-face relationship or normals exist until they are built
			// elsewhere.
			if (buildTopology)
			{
				// Determines edge-face relationship and calculate face's Normals
				createTopology();
				createNormals();
			}

			// Seam splitting runs even when buildTopology is false.
			if (splitEdgesOnSeams)
				UtilityEx.SplitEdgeOnSurfaceSeams(this);
		}

		/// <summary>
		/// Only faces and inners are set here. Vertices and edges stay null, the tolerance keeps
		/// its 0.001 field default, and no topology is built.
		/// </summary>
		protected internal Brep(Face[] faces, Face[][] inners)
			: base(entityNatureType.Solid)
		{
			_faces = faces;

			if (inners != null)
				_inners = inners;
		}

		#endregion


		/// <summary>
		/// Copy constructor.
		/// </summary>
		protected Brep(Brep another)
			: base(another)
		{
			_rebuildTol = another._rebuildTol;
			// Vertices and edges are cloned one by one, so moving the copy leaves the source
			// untouched. The pattern builders translate and rotate clones and rely on this.
			vertices = new Point3D[another.vertices.Length];
			for (int i = 0; i < another.vertices.Length; i++)
				vertices[i] = (Point3D)another.vertices[i].Clone();

			_edges = new Edge[another._edges.Length];
			for (int i = 0; i < another._edges.Length; i++)
				_edges[i] = (Edge)another._edges[i].Clone();

			_faces = cloneFaces(another._faces);

			// This reads another._inners.Length, so the source's _inners must be non-null. It is
			// at least empty whenever it was set through the non-serialization constructors.
			_inners = new Face[another._inners.Length][];
			for (int i = 0; i < another._inners.Length; i++)
				_inners[i] = cloneFaces(another._inners[i]);

			SilhouettesDrawingMode = another.SilhouettesDrawingMode;
		}

		/// <summary>
		/// Serialization constructor used to reconstruct an entity from a serializationInfo
		/// </summary>
		/// <param name="info"></param>
		/// <param name="ctxt"></param>
		public Brep(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
			// These key names must match the names used when the entity was serialized. Renaming
			// one breaks reading of stored data.
			vertices = (Point3D[])info.GetValue("_vertices", typeof(Point3D[]));

			_edges = (Edge[])info.GetValue("_edges", typeof(Edge[]));

			_faces = (Face[])info.GetValue("_faces", typeof(Face[]));
			_inners = (Face[][])info.GetValue("_inners", typeof(Face[][]));

			SilhouettesDrawingMode = (silhouettesDrawingType)info.GetValue("_silhouettesDrawingMode", typeof(silhouettesDrawingType));
		}

		#endregion


		#region Properties

		Edge[] _edges;

		Face[] _faces;

		/// <summary>
		/// The field starts empty rather than null so that code walking inner faces needs no null
		/// check. Constructors replace it only with a non-null array.
		/// </summary>
		Face[][] _inners = new Face[0][];

		/// <summary>
		/// A ConcurrentBag lets several threads add graphics data without a lock.
		/// </summary>
		ConcurrentBag<EntityGraphicsData[]> subEntityGraphicsDataList;

		Mesh _convexHull;

		/// <summary>
		/// This field is static, so one value is shared by every Brep in the process.
		/// </summary>
		static bool _sharedFlag;

		bool suspendFaceColor;

		/// <summary>
		/// This field is static, so one count is shared by every Brep in the process.
		/// </summary>
		static int _sharedCount;

		EntityGraphicsData _drawWireData = new EntityGraphicsData();

		silhouettesDrawingType _silhouettesDrawingMode = silhouettesDrawingType.SkipInwardPrimitives;

		/// <summary>
		/// The default of 0.001 matches the constructors' default tolerance parameter.
		/// </summary>
		double _rebuildTol = 0.001;

		#endregion



		#region Boolean Functions

		private static Brep createRectangularPattern(Region region, Interval amount, double draftAngleInRadians, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY, double tol)
		{
			Vector3D axisX = patternPln.AxisX;
			Vector3D axisY = patternPln.AxisY;

			Brep original = region.ExtrudeAsBrep(amount, draftAngleInRadians, tol);

			// This runs once on the original, before vertexCount and edgeCount are read and before
			// the first clone, so every copy inherits its result.
			RebuildInfinitelyThinSegments(original.Vertices, original.Edges, original.Faces, new Face[0][], true);

			// Capacity is reserved for every block up front. A negative numberX × numberY makes
			// the List constructor throw before any geometry is built.
			List<Point3D> newVertices = new List<Point3D>(original.Vertices.Length * numberX * numberY);
			List<Brep.Edge> newEdges = new List<Brep.Edge>(original.Edges.Length * numberX * numberY);
			List<Brep.Face> newFaces = new List<Brep.Face>(original.Faces.Length * numberX * numberY);

			// The original fills block 0 of every list, so copy offsets start one block in. The
			// result always holds the original, even when no copy is made.
			newVertices.AddRange(original.Vertices);
			newEdges.AddRange(original.Edges);
			newFaces.AddRange(original.Faces);

			int vertexCount = original.Vertices.Length;
			int edgeCount = original.Edges.Length;
			int instance = 0;

			// If numberX or numberY is 0, neither loop body runs and the pattern is the original
			// alone.
			for (int i = 0; i < numberX; i++)
			{
				for (int j = 0; j < numberY; j++)
				{
					// Cell (0,0) is the original, which was appended before the loop. Skipping it
					// keeps instance equal to the block number of each copy, so a grid of numberX
					// × numberY cells adds numberX × numberY − 1 copies.
					if (i == 0 && j == 0)
						continue;

					instance++;

					// Clone before moving, so the original stays at the base position for the next
					// cell. Offsets are measured from the original: with spacingX 10 and i = 2,
					// the copy sits 20 along AxisX.
					Brep copy = (Brep)original.Clone();
					// The two translations together move the copy by spacingX·i·AxisX +
					// spacingY·j·AxisY of the pattern plane, not of the region plane.
					copy.Translate(spacingX * i * axisX);
					copy.Translate(spacingY * j * axisY);

					newVertices.AddRange(copy.Vertices);

					for (int k = 0; k < copy.Edges.Length; k++)
					{
						// Each copy is a clone of the same original, so its vertex indices start
						// again at 0. They must be shifted past every earlier block. With 8
						// vertices per block, instance 2 (the third solid) maps vertex 3 to 3 + 8
						// × 2 = 19.
						copy.Edges[k].StartPointIndex += vertexCount * instance;
						copy.Edges[k].EndPointIndex += vertexCount * instance;
						newEdges.Add(copy.Edges[k]);
					}

					for (int k = 0; k < copy.Faces.Length; k++)
					{
						foreach (Brep.Loop currLoop in copy.Faces[k].Loops)
							for (int l = 0; l < currLoop.Segments.Length; l++)
								currLoop.Segments[l].CurveIndex += edgeCount * instance;

						newFaces.Add(copy.Faces[k]);
					}
				}
			}

			return new Brep(newVertices.ToArray(), newEdges.ToArray(), newFaces.ToArray(), null, false, tol);
		}

		private static Brep createCircularPattern(Region region, Interval amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number, double tol)
		{
			// The check uses number × angle, but the last copy is turned only (number − 1) ×
			// angle. For example, 5 instances at π/2 give 2.5π and throw, while 4 instances at π/2
			// pass. A negative product is never caught here.
			if (angleInRadians * number > 2 * Math.PI)
				throw new EyeshotException("The circular pattern exceeds a full revolution.");

			Brep original = region.ExtrudeAsBrep(amount, draftAngleInRadians, tol);

			RebuildInfinitelyThinSegments(original.Vertices, original.Edges, original.Faces, new Face[0][], true);

			List<Point3D> newVertices = new List<Point3D>(original.Vertices.Length * number);
			List<Brep.Edge> newEdges = new List<Brep.Edge>(original.Edges.Length * number);
			List<Brep.Face> newFaces = new List<Brep.Face>(original.Faces.Length * number);

			newVertices.AddRange(original.Vertices);
			newEdges.AddRange(original.Edges);
			newFaces.AddRange(original.Faces);

			int vertexCount = original.Vertices.Length;
			int edgeCount = original.Edges.Length;
			int instance = 0;

			// Starting at 1 makes the original instance 0. When number is 1 or less, the result is
			// the original alone.
			for (int i = 1; i < number; i++)
			{
				instance++;

				Brep copy = (Brep)original.Clone();
				// Each copy is turned once from the original by the full angle i × angleInRadians,
				// not from the previous copy. For example, copy 3 at π/6 is turned by π/2.
				copy.Rotate(angleInRadians * i, axis, center);

				newVertices.AddRange(copy.Vertices);

				for (int k = 0; k < copy.Edges.Length; k++)
				{
					// These are the same block offsets as in the rectangular pattern. Instance k
					// shifts vertex indices by k × vertexCount and curve indices by k × edgeCount.
					copy.Edges[k].StartPointIndex += vertexCount * instance;
					copy.Edges[k].EndPointIndex += vertexCount * instance;
					newEdges.Add(copy.Edges[k]);
				}

				for (int k = 0; k < copy.Faces.Length; k++)
				{
					foreach (Brep.Loop currLoop in copy.Faces[k].Loops)
						for (int l = 0; l < currLoop.Segments.Length; l++)
							currLoop.Segments[l].CurveIndex += edgeCount * instance;

					newFaces.Add(copy.Faces[k]);
				}
			}

			return new Brep(newVertices.ToArray(), newEdges.ToArray(), newFaces.ToArray(), null, false, tol);
		}

		/// <summary>
		/// Extrudes the input Region reg along the Z-axis of its <see cref="Region.Plane">Plane</see> in a Height of amount and removes it from this solid.
		/// </summary>
		/// <param name="reg">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool ExtrudeRemove(Region reg, double amount)
		{
			Brep brep = reg.ExtrudeAsBrep(amount, 0d, _rebuildTol);
			// This solid is the first operand. If Difference returns null, the geometry stays as
			// it was and the method returns false.
			Brep[] difference = Difference(this, brep);

			if (difference != null)
			{
				// Only the first result becomes this solid, and any further pieces are dropped.
				// The arrays are taken from the result by reference, not copied.
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				// The geometry has changed, so the entity is marked to regenerate and recompile
				// its graphics.
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Extrudes the input Region reg along the Z-axis of its <see cref="Region.Plane">Plane</see> in a Height of amount and removes it from this solid.
		/// </summary>
		/// <param name="reg">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along y-axis.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		/// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value. Providing a negative and a positive value would cut at different heights depending on the draft angle.</remarks>
		public bool ExtrudeRemove(Region reg, Interval amount)
		{
			Brep brep = reg.ExtrudeAsBrep(amount, 0d, _rebuildTol);
			Brep[] difference = Difference(this, brep);
			if (difference != null)
			{
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Extrudes the input Region reg along the Z-axis of its <see cref="Region.Plane">Plane</see> in a Height of amount and removes it from this solid.
		/// </summary>
		/// <param name="reg">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="angleInRadians">Draft angle of extrusion.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		/// <remarks>Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.</remarks>
		public bool ExtrudeRemove(Region reg, double amount, double angleInRadians)
		{
			// The direction is the plane's Z axis scaled by amount, so a negative amount extrudes
			// to the opposite side of the profile.
			Brep brep = reg.ExtrudeAsBrep(reg.Plane.AxisZ * amount, angleInRadians, _rebuildTol);
			Brep[] difference = Difference(this, brep);
			if (difference != null)
			{
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Performs extrude-remove on a rectangular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="spacingX">Spacing between instances along x.</param>
		/// <param name="numberX">Number of instances along x-axis.</param>
		/// <param name="spacingY">Spacing between instances along y.</param>
		/// <param name="numberY">Number of instances along y-axis.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		/// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeRemovePattern(Region region, double amount, double spacingX, int numberX, double spacingY, int numberY)
		{
			// The profile's own plane is used as the pattern plane with zero draft, so the grid
			// axes follow the region's X and Y.
			return ExtrudeRemovePattern(region, amount, 0.0, region.Plane, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
		/// Performs extrude-remove on a rectangular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="spacingX">Spacing between instances along x.</param>
		/// <param name="numberX">Number of instances along x-axis.</param>
		/// <param name="spacingY">Spacing between instances along y.</param>
		/// <param name="numberY">Number of instances along y-axis.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		/// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeRemovePattern(Region region, Interval amount, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeRemovePattern(region, amount, 0.0, region.Plane, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-remove on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="patternPln">Plane used for patterning.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns>True if operation is successful, otherwise False.</returns>
        /// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, double amount, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeRemovePattern(region, amount, 0.0, patternPln, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-remove on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="patternPln">Plane used for patterning.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns>True if operation is successful, otherwise False.</returns>
        /// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, Interval amount, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeRemovePattern(region, amount, 0.0, patternPln, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-remove on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="angleInRadians">Draft angle of extrusion.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns>True if operation is successful, otherwise False.</returns>
        /// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, double amount, double angleInRadians, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeRemovePattern(region, amount, angleInRadians, region.Plane, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-remove on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="angleInRadians">Draft angle of extrusion.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns>True if operation is successful, otherwise False.</returns>
        /// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, Interval amount, double angleInRadians, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeRemovePattern(region, amount, angleInRadians, region.Plane, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-remove on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="angleInRadians">Draft angle of extrusion.</param>
        /// <param name="patternPln">Plane used for patterning.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns>True if operation is successful, otherwise False.</returns>
        /// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, double amount, double angleInRadians, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
		{
			//Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.

			return ExtrudeRemovePattern(region, amount > 0.0 ? new Interval(0.0, amount) : new Interval(amount, 0.0),
				angleInRadians, patternPln, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-remove on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="angleInRadians">Draft angle of extrusion.</param>
        /// <param name="patternPln">Plane used for patterning.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns>True if operation is successful, otherwise False.</returns>
        /// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region,
            Interval amount,
            double angleInRadians,
            Plane patternPln,
            double spacingX, int numberX,
            double spacingY, int numberY)
		{
		    //Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.

			Brep brep = createRectangularPattern(region, amount, angleInRadians, patternPln, spacingX, numberX, spacingY, numberY, _rebuildTol);
			// The whole grid is one Brep, so every cut is removed by a single Difference call.
			Brep[] difference = Difference(this, brep);

			if (difference != null)
			{
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Performs extrude-add on a rectangular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="spacingX">Spacing between instances along x.</param>
		/// <param name="numberX">Number of instances along x-axis.</param>
		/// <param name="spacingY">Spacing between instances along y.</param>
		/// <param name="numberY">Number of instances along y-axis.</param>
		/// <returns></returns>
		/// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeAddPattern(Region region, double amount, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeAddPattern(region, amount, 0.0, region.Plane, spacingX, numberX, spacingY, numberY);
		}


		/// <summary>
		/// Performs extrude-add on a rectangular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="spacingX">Spacing between instances along x.</param>
		/// <param name="numberX">Number of instances along x-axis.</param>
		/// <param name="spacingY">Spacing between instances along y.</param>
		/// <param name="numberY">Number of instances along y-axis.</param>
		/// <returns></returns>
		/// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeAddPattern(Region region, Interval amount, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeAddPattern(region, amount, 0.0, region.Plane, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-add on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="patternPln">Plane used for patterning.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, double amount, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeAddPattern(region, amount, 0.0, patternPln, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-add on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="patternPln">Plane used for patterning.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, Interval amount, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeAddPattern(region, amount, 0.0, patternPln, spacingX, numberX, spacingY, numberY);
		}


		/// <summary>
        /// Performs extrude-add on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, double amount, double draftAngleInRadians, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeAddPattern(region, amount, draftAngleInRadians, region.Plane, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-add on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, Interval amount, double draftAngleInRadians, double spacingX, int numberX, double spacingY, int numberY)
		{
			return ExtrudeAddPattern(region, amount, draftAngleInRadians, region.Plane, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-add on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="patternPln">Plane used for patterning.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, double amount, double draftAngleInRadians, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
		{
			//Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.

			return ExtrudeAddPattern(region, amount > 0.0 ? new Interval(0.0, amount) : new Interval(amount, 0.0),
				draftAngleInRadians, patternPln, spacingX, numberX, spacingY, numberY);
		}

		/// <summary>
        /// Performs extrude-add on a rectangular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="patternPln">Plane used for patterning.</param>
        /// <param name="spacingX">Spacing between instances along x.</param>
        /// <param name="numberX">Number of instances along x-axis.</param>
        /// <param name="spacingY">Spacing between instances along y.</param>
        /// <param name="numberY">Number of instances along y-axis.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, Interval amount, double draftAngleInRadians, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
		{
			//Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.

			Brep brep = createRectangularPattern(region, amount, draftAngleInRadians, patternPln, spacingX, numberX, spacingY, numberY, _rebuildTol);
			// The whole grid is one Brep, so all instances are added by a single Union call.
			Brep[] union = Union(this, brep);

			if (union != null)
			{
				vertices = union[0].vertices;
				_edges = union[0]._edges;
				_faces = union[0]._faces;
				_inners = union[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Performs extrude-remove on a circular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="center">Center of circular pattern.</param>
		/// <param name="angleInRadians">Angle between instances.</param>
		/// <param name="number">Number of instances.</param>
		/// <returns></returns>
		/// <remarks>It is also possible to cut at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeRemovePattern(Region region, double amount, Point3D center, double angleInRadians, int number)
		{
			// The rotation axis defaults to the profile plane's Z axis with zero draft.
			return ExtrudeRemovePattern(region, amount, 0.0, region.Plane.AxisZ, center, angleInRadians, number);
		}

		/// <summary>
		/// Performs extrude-remove on a circular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="center">Center of circular pattern.</param>
		/// <param name="angleInRadians">Angle between instances.</param>
		/// <param name="number">Number of instances.</param>
		/// <returns></returns>
		/// <remarks>It is also possible to cut at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeRemovePattern(Region region, Interval amount, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeRemovePattern(region, amount, 0.0, region.Plane.AxisZ, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-remove on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="axis">Axis of rotation for circular pattern.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to cut at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, double amount, Vector3D axis, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeRemovePattern(region, amount, 0.0, axis, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-remove on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="axis">Axis of rotation for circular pattern.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to cut at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, Interval amount, Vector3D axis, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeRemovePattern(region, amount, 0.0, axis, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-remove on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to cut at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, double amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeRemovePattern(region, amount, draftAngleInRadians, region.Plane.AxisZ, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-remove on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to cut at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, Interval amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeRemovePattern(region, amount, draftAngleInRadians, region.Plane.AxisZ, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-remove on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="axis">Axis of rotation for circular pattern.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to cut at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeRemovePattern(Region region, double amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
		{
			//Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.

			return ExtrudeRemovePattern(region, amount > 0.0 ? new Interval(0.0, amount) : new Interval(amount, 0.0),
				draftAngleInRadians, axis, center, angleInRadians, number);
		}

		/// <summary>
		/// Performs extrude-remove on a circular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
		/// <param name="axis">Axis of rotation for circular pattern.</param>
		/// <param name="center">Center of circular pattern.</param>
		/// <param name="angleInRadians">Angle between instances.</param>
		/// <param name="number">Number of instances.</param>
		/// <returns></returns>
		/// <remarks>It is also possible to cut at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeRemovePattern(Region region, Interval amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
		{
			//Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.
			
			Brep brep = createCircularPattern(region, amount, draftAngleInRadians, axis, center, angleInRadians, number, _rebuildTol);
			
			// All rotated instances form one Brep, so a single Difference removes them together.
			Brep[] difference = Difference(this, brep);

			if (difference != null)
			{
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Performs extrude-add on a circular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="center">Center of circular pattern.</param>
		/// <param name="angleInRadians">Angle between instances.</param>
		/// <param name="number">Number of instances.</param>
		/// <returns></returns>
		/// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeAddPattern(Region region, double amount, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeAddPattern(region, amount, 0.0, region.Plane.AxisZ, center, angleInRadians, number);
		}

		/// <summary>
		/// Performs extrude-add on a circular pattern.
		/// </summary>
		/// <param name="region">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="center">Center of circular pattern.</param>
		/// <param name="angleInRadians">Angle between instances.</param>
		/// <param name="number">Number of instances.</param>
		/// <returns></returns>
		/// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
		public bool ExtrudeAddPattern(Region region, Interval amount, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeAddPattern(region, amount, 0.0, region.Plane.AxisZ, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-add on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="axis">Axis of rotation for circular pattern.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, double amount, Vector3D axis, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeAddPattern(region, amount, 0.0, axis, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-add on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="axis">Axis of rotation for circular pattern.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, Interval amount, Vector3D axis, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeAddPattern(region, amount, 0.0, axis, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-add on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, double amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeAddPattern(region, amount, draftAngleInRadians, region.Plane.AxisZ, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-add on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, Interval amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
		{
			return ExtrudeAddPattern(region, amount, draftAngleInRadians, region.Plane.AxisZ, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-add on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="axis">Axis of rotation for circular pattern.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, double amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
		{
			//Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.

			return ExtrudeAddPattern(region, amount > 0.0 ? new Interval(0.0, amount) : new Interval(amount, 0.0),
				draftAngleInRadians, axis, center, angleInRadians, number);
		}

		/// <summary>
        /// Performs extrude-add on a circular pattern.
        /// </summary>
        /// <param name="region">Profile to extrude and use as cookie cutter.</param>
        /// <param name="amount">Extrusion amount along z-axis.</param>
        /// <param name="draftAngleInRadians">Draft angle of extrusion.</param>
        /// <param name="axis">Axis of rotation for circular pattern.</param>
        /// <param name="center">Center of circular pattern.</param>
        /// <param name="angleInRadians">Angle between instances.</param>
        /// <param name="number">Number of instances.</param>
        /// <returns></returns>
        /// <remarks>It is also possible to add at different heights in adjacent cuts by providing a negative and a positive value.</remarks>
        public bool ExtrudeAddPattern(Region region, Interval amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
		{
			//Positive draft angle amount creates a conical shape with shrinking radius, negative a conical shape with increasing radius. 0 draft angle (default value) creates a cylindrical shape.

			Brep brep = createCircularPattern(region, amount, draftAngleInRadians, axis, center, angleInRadians, number, _rebuildTol);
			// All rotated instances form one Brep, so a single Union adds them together.
			Brep[] union = Union(this, brep);

			if (union != null)
			{
				vertices = union[0].vertices;
				_edges = union[0]._edges;
				_faces = union[0]._faces;
				_inners = union[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Extrudes the input Region reg along the Z-axis of its <see cref="Region.Plane">Plane</see> in a Height of amount and adds it to this solid.
		/// </summary>
		/// <param name="reg">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool ExtrudeAdd(Region reg, double amount)
		{
			Brep brep = reg.ExtrudeAsBrep(amount, 0d, _rebuildTol);
			Brep[] union = Union(this, brep);

			if (union != null)
			{
				vertices = union[0].vertices;
				_edges = union[0]._edges;
				_faces = union[0]._faces;
				_inners = union[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;

			}
			return false;
		}

		/// <summary>
		/// Extrudes the input Region reg along the Z-axis of its <see cref="Region.Plane">Plane</see> in a Height of amount and adds it to this solid.
		/// </summary>
		/// <param name="reg">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along z-axis.</param>
		/// <param name="angleInRadians">Draft angle of extrusion.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool ExtrudeAdd(Region reg, double amount, double angleInRadians)
		{
			Brep brep = reg.ExtrudeAsBrep(reg.Plane.AxisZ * amount, angleInRadians, _rebuildTol);
			Brep[] union = Union(this, brep);

			if (union != null)
			{
				vertices = union[0].vertices;
				_edges = union[0]._edges;
				_faces = union[0]._faces;
				_inners = union[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Extrudes the input Region reg along the Z-axis of its <see cref="Region.Plane">Plane</see> in a Height of amount and adds it to this solid.
		/// </summary>
		/// <param name="reg">Profile to extrude and use as cookie cutter.</param>
		/// <param name="amount">Extrusion amount along y-axis.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		/// <remarks>It is also possible to cut at cuting different heights in adjacent cuts by providing a negative and a positive value. Providing a negative and a positive value would cut at different heights depending on the draft angle.</remarks>
		public bool ExtrudeAdd(Region reg, Interval amount)
		{
			Brep brep = reg.ExtrudeAsBrep(amount, 0d, _rebuildTol);
			Brep[] union = Union(this, brep);

			if (union != null)
			{
				vertices = union[0].vertices;
				_edges = union[0]._edges;
				_faces = union[0]._faces;
				_inners = union[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Removes from this Solid a solid revolution of an initial Region around an arbitrary axis.
		/// </summary>
		/// <param name="reg">Initial profile Region to be revolved.</param>
		/// <param name="angle">Revolution angle in radians.</param>
		/// <param name="axis">Revolution axis.</param>
		/// <param name="center">Point used to determine revolution axis.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool RevolveRemove(Region reg, double angle, Vector3D axis, Point3D center)
		{
			// The start angle is 0, so the sweep begins at the profile's own position.
			Brep brep = reg.RevolveAsBrep(0, angle, axis, center, 0.001);

			Brep[] difference = Difference(this, brep);
			if (difference != null)
			{
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes from this Solid a solid revolution of an initial Region around an arbitrary axis.
		/// </summary>
		/// <param name="reg">Initial profile Region to be revolved.</param>
		/// <param name="startAngle">Start revolution angle in radians.</param>
		/// <param name="deltaAngle">Delta revolution angle in degrees.</param>
		/// <param name="axis">Revolution axis.</param>
		/// <param name="center">Point used to determine revolution axis.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool RevolveRemove(Region reg, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			Brep brep = reg.RevolveAsBrep(startAngle, deltaAngle, axis, center, 0.001);

			Brep[] difference = Difference(this, brep);
			if (difference != null)
			{
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adds to this Solid a solid revolution of an initial Region around an arbitrary axis.
		/// </summary>
		/// <param name="reg">Initial profile Region to be revolved.</param>
		/// <param name="angle">Revolution angle in radians.</param>
		/// <param name="axis">Revolution axis.</param>
		/// <param name="center">Point used to determine revolution axis.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool RevolveAdd(Region reg, double angle, Vector3D axis, Point3D center)
		{
			Brep brep = reg.RevolveAsBrep(0, angle, axis, center, _rebuildTol);

			Brep[] union = Union(this, brep);
			if (union != null)
			{
				vertices = union[0].vertices;
				_edges = union[0]._edges;
				_faces = union[0]._faces;
				_inners = union[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adds to this Solid a solid revolution of an initial Region around an arbitrary axis.
		/// </summary>
		/// <param name="reg">Initial profile Region to be revolved.</param>
		/// <param name="startAngle">Start revolution angle in radians.</param>
		/// <param name="deltaAngle">Delta revolution angle in degrees.</param>
		/// <param name="axis">Revolution axis.</param>
		/// <param name="center">Point used to determine revolution axis.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool RevolveAdd(Region reg, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			Brep brep = reg.RevolveAsBrep(startAngle, deltaAngle, axis, center, _rebuildTol);

			Brep[] union = Union(this, brep);
			if (union != null)
			{
				vertices = union[0].vertices;
				_edges = union[0]._edges;
				_faces = union[0]._faces;
				_inners = union[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes from this Solid a certain number of Brep solids.
		/// </summary>
		/// <param name="solids">Collection Breps to be removed.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool Remove(params Brep[] solids)
		{
			// All tools are merged into one Brep first, so a single Difference removes them all.
			Brep brep = createMulti(solids, _rebuildTol, false);

			Brep[] difference = Difference(this, brep);
			// Unlike the other Boolean methods, this overload also treats an empty result as
			// failure.
			if (difference != null && difference.Length != 0)
			{
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;

		}

		/// <summary>
		/// Removes from this Solid a certain number of Brep solids.
		/// </summary>
		/// <param name="solids">Collection Breps to be removed.</param>
		/// <param name="leftOvers">Other Brep solids created after removal.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool Remove(IList<Brep> solids, out Brep[] leftOvers)
		{
			Brep brep = createMulti(solids, _rebuildTol, false);

			// The value stays null when Difference fails or returns a single piece.
			leftOvers = null;
			Brep[] difference = Difference(this, brep);
			if (difference != null && difference.Length > 1)
			{
				// These are the pieces after the first. For example, 3 results give 2 leftovers,
				// while this solid takes result 0.
				leftOvers = new Brep[difference.Length - 1];
				Array.Copy(difference, 1, leftOvers, 0, leftOvers.Length);
			}

			// This solid is updated whether or not leftovers were produced.
			if (difference != null)
			{
				vertices = difference[0].vertices;
				_edges = difference[0]._edges;
				_faces = difference[0]._faces;
				_inners = difference[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adds to this Solid a certain number of solids.
		/// </summary>
		/// <param name="solids">Collection Breps to be added.</param>
		/// <returns>True if operation is successful, otherwise False.</returns>
		public bool Add(params Brep[] solids)
		{
			// All solids are merged into one Brep first, so a single Union adds them all.
			Brep brep = createMulti(solids, _rebuildTol, false);

			Brep[] union = Union(this, brep);
			if (union != null)
			{
				vertices = union[0].vertices;
				_edges = union[0]._edges;
				_faces = union[0]._faces;
				_inners = union[0]._inners;
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		private static Brep createMulti(IList<Brep> blist, double tol, bool isSurface)
		{
			Brep brep;
			int i, j, k, l;

			List<Point3D> newVertices = new List<Point3D>();
			List<Brep.Edge> newEdges = new List<Brep.Edge>();
			List<Brep.Face> newFaces = new List<Brep.Face>();
			// In surface mode, slot k holds the faces of blist[k + 1], and only the first element
			// contributes outer faces. Otherwise the value is null, so the constructor keeps its
			// empty default.
			Brep.Face[][] newInners = isSurface ? new Brep.Face[blist.Count - 1][] : null;
			int vertexOffset = 0, curveOffset = 0;

			// The Brep is created from the first element of the array
			// The other Breps are appended 
			for (i = 0; i < blist.Count; i++)
			{
				// The input is cloned so that index shifts, sense flips and the Parents reset
				// never alter the caller's solids.
				brep = (Brep)blist[i].Clone();

				RebuildInfinitelyThinSegments(brep.Vertices, brep.Edges, brep.Faces, brep.Inners, true);

				// Vertex creation
				newVertices.AddRange(brep.Vertices);
				// Edge creation
				for (j = 0; j < brep.Edges.Length; j++)
				{
					// Offsets accumulate over all earlier inputs. If the first solid has 8
					// vertices and 12 edges, the second solid's vertex 2 becomes 10 and its curve
					// 4 becomes 16.
					brep.Edges[j].StartPointIndex += vertexOffset;
					brep.Edges[j].EndPointIndex += vertexOffset;
					// Parent links from the source would point at the source's own faces. The
					// merged Brep is built through the constructor that runs createTopology, which
					// determines the edge-face relationships again.
					brep.Edges[j].Parents = null;

					newEdges.Add(brep.Edges[j]);
				}
				// Face creation
				if (i == 0 || !isSurface)  // base components everything flowin
				{
					for (k = 0; k < brep.Faces.Length; k++)
					{
						foreach (Brep.Loop currLoop in brep.Faces[k].Loops)
							for (l = 0; l < currLoop.Segments.Length; l++)
								currLoop.Segments[l].CurveIndex += curveOffset;

						newFaces.Add(brep.Faces[k]);
					}
				}
				else // components countercurrent except base
				{
					newInners[i - 1] = new Brep.Face[brep.Faces.Length];

					for (k = 0; k < brep.Faces.Length; k++)
					{
						foreach (Brep.Loop currLoop in brep.Faces[k].Loops)
						{
							// Inner components have both loop sense and face sense inverted
							// relative to their source. Their edges still join the shared edge
							// list unchanged.
							currLoop.Sense = !currLoop.Sense;

							for (l = 0; l < currLoop.Segments.Length; l++)
								currLoop.Segments[l].CurveIndex += curveOffset;
						}

						brep.Faces[k].Sense = !brep.Faces[k].Sense;
						newInners[i - 1][k] = brep.Faces[k];
					}
				}

				// Both offsets advance for every input, inner ones included, because their
				// vertices and edges are always appended.
				vertexOffset += brep.Vertices.Length; // increment the counter of vertexes
				curveOffset += brep.Edges.Length; // increment the counter of edges
			}

			// The merge goes through the topology-building constructor, so edge-face relationships
			// and normals are computed over the combined arrays.
			return new Brep(newVertices.ToArray(), newEdges.ToArray(), newFaces.ToArray(), newInners, false, tol);
		}


		#region Selection Info Methods (used in editors)

		/// <summary>
		/// Each kind of sub-item keeps its own selection list, and the getters return the live
		/// list, not a copy.
		/// </summary>
		readonly List<Environment.SelectionInfoSubItems> _selectionInfoArrayFaces = new List<Environment.SelectionInfoSubItems>();
		internal List<Environment.SelectionInfoSubItems> GetSelectionInfoFaces() { return _selectionInfoArrayFaces; }

		readonly List<Environment.SelectionInfoSubItemsArray> _selectionInfoArrayInnerFaces = new List<Environment.SelectionInfoSubItemsArray>();
		internal List<Environment.SelectionInfoSubItemsArray> GetSelectionInfoInnerFaces() { return _selectionInfoArrayInnerFaces; }

		readonly List<Environment.SelectionInfoSubItems> _selectionInfoArrayEdges = new List<Environment.SelectionInfoSubItems>();
		internal List<Environment.SelectionInfoSubItems> GetSelectionInfoEdges() { return _selectionInfoArrayEdges; }

		readonly List<Environment.SelectionInfoSubItems> _selectionInfoArrayVertices = new List<Environment.SelectionInfoSubItems>();
		internal List<Environment.SelectionInfoSubItems> GetSelectionInfoVertices() { return _selectionInfoArrayVertices; }

		/// <summary>
		/// Returns an array of selected edges.
		/// </summary>
		/// <param name="parents">Container reference hierarchy related to this entity.</param>
		/// <returns>Array of selected edges, or null if no entity is selected.</returns>
		public Edge[] GetSelectedEdges(Stack<BlockReference> parents = null)
		{
			Environment.SelectionInfoSubItems selInfo = Environment.SelectionInfoItemBase.rcj(parents, this, null, _selectionInfoArrayEdges);

			// A null value means no selection state for this entity under the given parents. The
			// caller then gets null, not an empty array.
			if (selInfo != null)
			{
				List<Edge> selectedEdges = new List<Edge>();

				for (int i = 0; i < selInfo.rcl.Length; i++)
				{
					// Flag i is read as _edges[i], so the flag array must stay aligned with _edges
					// and must not be longer. After a Boolean replaces _edges, flag i refers to
					// whatever edge now sits at position i.
					if (selInfo.rcl[i].qyg())
						selectedEdges.Add(_edges[i]);
				}

				// When selection state exists but no edge is flagged, the result is an empty
				// array.
				return selectedEdges.ToArray();
			}

			return null;
		}


		/// <summary>
		/// Returns an array of selected faces.
		/// </summary>
		/// <param name="parents">Container reference hierarchy related to this entity.</param>
		/// <returns>Array of selected faces, or null if no entity is selected.</returns>
		public Face[] GetSelectedFaces(Stack<BlockReference> parents = null)
		{
			Environment.SelectionInfoSubItems selInfo = Environment.SelectionInfoItemBase.rcj(parents, this, null, _selectionInfoArrayFaces);

			if (selInfo != null)
			{
				List<Face> selectedFaces = new List<Face>();

				for (int i = 0; i < selInfo.rcl.Length; i++)
				{
					// Flag i is read as _faces[i], so the flag array must not be longer than
					// _faces.
					if (selInfo.rcl[i].qyg())
						selectedFaces.Add(_faces[i]);
				}

				return selectedFaces.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Returns an array of selected vertices.
		/// </summary>
		/// <param name="parents">Container reference hierarchy related to this entity.</param>
		/// <returns>Array of selected vertices, or null if no entity is selected.</returns>
		public Point3D[] GetSelectedVertices(Stack<BlockReference> parents = null)
		{
			Environment.SelectionInfoSubItems selInfo = Environment.SelectionInfoItemBase.rcj(parents, this, null, _selectionInfoArrayVertices);

			if (selInfo != null)
			{
				List<Point3D> selectedVertices = new List<Point3D>();

				for (int i = 0; i < selInfo.rcl.Length; i++)
				{
					// Flag i is read as vertices[i], so the flag array must not be longer than the
					// vertex array.
					if (selInfo.rcl[i].qyg())
						selectedVertices.Add(vertices[i]);
				}

				return selectedVertices.ToArray();
			}

			return null;
		}

		public Face[] GetSelectedInnerFaces(Stack<BlockReference> parents = null)
		{
			Environment.SelectionInfoSubItemsArray selInfo = Environment.SelectionInfoItemBase.rcj(parents, this, null, _selectionInfoArrayInnerFaces);

			if (selInfo != null)
			{
				List<Face> selectedInnerFaces = new List<Face>();

				// The outer index matches inner-face group i of _inners, and the inner index
				// matches face j of that group. Both levels must keep the same shape as _inners.
				for (int i = 0; i < selInfo.rcr().GetLength(0); i++)
				{
					for (int j = 0; j < selInfo.rcr()[i].Length; j++)
					{
						if (selInfo.rcr()[i][j].qyg())
							selectedInnerFaces.Add(_inners[i][j]);
					}
				}

				return selectedInnerFaces.ToArray();
			}

			return null;
		}

		#endregion


		/// <summary>
		/// Gets and sets the Entity selection filter mode.
		/// </summary>
		public selectionFilterType SelectionMode { get { return _selectionMode; } set { _selectionMode = value; } }
		/// <summary>
		/// The default is whole-entity selection, so SelectedInternal reports false until the mode
		/// changes.
		/// </summary>
		selectionFilterType _selectionMode = selectionFilterType.Entity;//default

		protected internal override bool SelectedInternal()
		{
			// This returns true for every filter except whole-entity mode, whether or not any
			// sub-item is actually flagged.
			return SelectionMode != selectionFilterType.Entity;
		}

		#endregion
	}
}
