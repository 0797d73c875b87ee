using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using SixLabors.ImageSharp.PixelFormats;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Boundary representation object.
	/// </summary>
	public partial class Brep : Entity, IFace
	{
		#region Nested types

	#region Loop

		/// <summary>
		/// Loops are ordered list of edges and represents the boundary of brep face.
		/// </summary>
		[Serializable]
		public class Loop : ICloneable
		{
			/// <summary>
			/// Sense of the loop. False means inverted.
			/// </summary>
			public bool Sense;

			/// <summary>
			/// Edges forming the loop.
			/// </summary>
			public OrientedEdge[] Segments;

			public Loop(OrientedEdge[] segments)
			{
				Segments = segments;
				Sense = true;
			}

			public Loop(OrientedEdge[] segments, bool sense)
			{
				Segments = segments;
				Sense = sense;
			}

			/// <summary>
			/// Clone constructor
			/// </summary>
			protected Loop(Loop another)
			{
				// The array is copied so the clone can be reversed without changing the source
				// loop; OrientedEdge is a struct, so each element is copied by value.
				Segments = new OrientedEdge[another.Segments.Length];

				for (int i = 0; i < another.Segments.Length; i++)
				{
					Segments[i] = another.Segments[i];
				}

				Sense = another.Sense;
			}


			public Loop(SerializationInfo info, StreamingContext ctxt)
			{
				Segments = (OrientedEdge[])info.GetValue(nameof(Segments), typeof(OrientedEdge[]));
				Sense = info.GetBoolean(nameof(Sense));
			}

			/// <summary>
			/// Returns a deep-copy of the object.
			/// </summary>
			public virtual object Clone()
			{
				return new Loop(this);
			}

			public virtual BrepLoopSurrogate ConvertToSurrogate()
			{
				return new BrepLoopSurrogate(this);
			}

			public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
			{
				info.AddValue(nameof(Segments), Segments);
				info.AddValue(nameof(Sense), Sense);
			}


			public override string ToString()
			{
				StringBuilder segmentsIndexes = new StringBuilder();

				foreach (OrientedEdge segment in Segments)
				{
					OrientedEdge edge = segment;

					segmentsIndexes.Append(edge.CurveIndex + ", ");
				}

				return string.Format("{{Segments:{0} Sense:{1}}}", segmentsIndexes, Sense);
			}

			public XElement GetXElement()
			{
				XElement loop = new XElement("Loop", new XAttribute(nameof(Sense), Convert.ToInt16(Sense)));

				foreach (OrientedEdge edge in Segments)
				{
					loop.Add(new XElement("OrientedEdge", new XAttribute("CurveIndex", edge.CurveIndex), new XAttribute(nameof(edge.Sense), Convert.ToInt16(edge.Sense))));
				}

				return loop;
			}

			/// <summary>
			/// Removes the Sense property by inverting all the loop edges if Sense is false.
			/// </summary>
			internal OrientedEdge[] GetForwardSegments()
			{
				// This changes the loop in place, so after the call Sense is always true and
				// Segments holds the reversed order.
				if (Sense == false)
					Reverse3();

				return Segments;
			}

			/// <summary>
			/// Inverts the order and the sense of all the loop edges and sets Sense to true.
			/// </summary>
			internal void Reverse3()
			{
				// Reversing the traversal order alone is not enough: each edge must also flip its
				// Sense so the start and end vertices still chain, e.g. [(3,true),(7,false)]
				// becomes [(7,true),(3,false)].
				OrientedEdge[] newSegments = Enumerable.Reverse(Segments).ToArray();

				for (int edge = 0; edge < newSegments.Length; edge++)
					// inverse of the oriented edge is not the opposite edge, but the sense is reversed, as below.
				{
					newSegments[edge] = new OrientedEdge(newSegments[edge].CurveIndex, !newSegments[edge].Sense);
				}

				Segments = newSegments;
				Sense = true;
			}

			internal bool IsConnected(Brep parentBrep, StringBuilder multipleFacesIndices)
			{
				int startPointIndex;
				bool[] visitedEdges = new bool[Segments.Length];

				startPointIndex = Segments[0].Sense
					? parentBrep.Edges[Segments[0].CurveIndex].StartPointIndex
					: parentBrep.Edges[Segments[0].CurveIndex].EndPointIndex;

				// The loop must end at the vertex it started from; for a loop of edges A→B, B→C,
				// C→A, walking from A returns to A after three steps.
				int commonIndex = startPointIndex; // for use later in case there's a collapsed curve
				int i;
				for (i = 0; i < Segments.Length; i++)
				{
					bool found = false;
					for (int j = 0; j < Segments.Length; j++)
					{
						OrientedEdge edge = Segments[j];

						// An edge whose start and end vertex are both the current vertex is
						// collapsed; it is marked visited and counted without moving the walk, so
						// a loop made only of collapsed edges reaches the break below.
						if (parentBrep.Edges[edge.CurveIndex].StartPointIndex == startPointIndex
								&& parentBrep.Edges[edge.CurveIndex].EndPointIndex == startPointIndex)
						// curve is collapsed to a point
						{
							visitedEdges[j] = true;
							// Advancing i here also advances the outer counter, so each collapsed
							// edge uses up one of the Segments.Length steps.
							i++;
						}
					}

					if (i >= Segments.Length)
					{
						break;
					}

					for (int j = 0; j < Segments.Length; j++)
					{
						OrientedEdge edge = Segments[j];

						// Only an unvisited edge leaving the current vertex in its own sense can
						// continue the walk; the first such edge found is taken, so with branching
						// the result depends on segment order.
						if (parentBrep.Edges[edge.CurveIndex].StartPointIndex == startPointIndex && edge.Sense
								|| parentBrep.Edges[edge.CurveIndex].EndPointIndex == startPointIndex && !edge.Sense)
						{
							if (!visitedEdges[j])
							{
								if (edge.Sense)
								{
									if (startPointIndex == parentBrep.Edges[edge.CurveIndex].StartPointIndex)
									{
										startPointIndex = parentBrep.Edges[edge.CurveIndex].EndPointIndex;
									}
									else
									{
										return false;
									}
								}
								else
								{
									if (startPointIndex == parentBrep.Edges[edge.CurveIndex].EndPointIndex)
									{
										startPointIndex = parentBrep.Edges[edge.CurveIndex].StartPointIndex;
									}
									else
									{
										return false;
									}
								}

								visitedEdges[j] = true;
								found = true;

								break;
							}
						}
					}

					// No outgoing edge from the current vertex means the loop is broken here.
					if (!found)
					{
						return false;
					}
				}

				// Connected only if every step was taken, the walk closed on its start vertex, and
				// no segment was left unvisited, so a stray duplicate edge makes the loop
				// disconnected.
				if (i == Segments.Length && startPointIndex == commonIndex)
				{
					foreach (bool visitedEdge in visitedEdges)
					{
						if (!visitedEdge)
						{
							return false;
						}
					}

					return true;
				}

				return false;
			}
		}

		#endregion

		#region OrientedEdge

		/// <summary>
		/// Oriented edge is a pair [LoopedEdge,Boolean] used to form a Loop delimiter.
		/// </summary>
		[Serializable]
		public struct OrientedEdge
		{
			public bool Sense;
			public int CurveIndex;

			public OrientedEdge(int curveIndex, bool sense = true)
			{
				CurveIndex = curveIndex;
				Sense = sense;
			}

			public override string ToString()
			{
				return string.Format("{{CurveIndex:{0} Sense:{1}}}", CurveIndex, Sense);
			}

			public BrepOrientedEdgeSurrogate ConvertToSurrogate()
			{
				return new BrepOrientedEdgeSurrogate(this);
			}

			/// <summary>
			/// Returns a copy of the underlying Curve in the same orientation indicated by Sense.<br/>
			/// If Sense is true then the StartPoint of the returned curve is equal to the underlying Curve StartPoint else to the underlying Curve EndPoint.
			/// </summary>
			/// <param name="edges">List of edges of parent brep.</param>
			public ICurve GetOrientedCurve(IList<Edge> edges)
			{
				// The curve is cloned first, so reversing it for a false Sense leaves the curve
				// shared by the parent edge unchanged.
				ICurve curve = (ICurve)edges[CurveIndex].Curve.Clone();
				if (Sense == false) curve.Reverse();
				return curve;
			}

			/// <summary>
			/// Returns oriented edge start vertex.
			/// </summary>
			/// <param name="vertices">List of vertices of parent brep.</param>
			/// <param name="edges">List of edges of parent brep.</param>
			public Point3D GetStartVertex(IList<Point3D> vertices, IList<Edge> edges)
			{
				// With Sense false the edge is walked backwards, so its start vertex is the
				// underlying edge's end vertex.
				return vertices[Sense ? edges[CurveIndex].StartPointIndex : edges[CurveIndex].EndPointIndex];
			}

			/// <summary>
			/// Returns oriented edge start vertex from curve.
			/// </summary>
			/// <param name="edges">List of edges of parent brep.</param>
			public Point3D GetStartPoint(IList<Edge> edges)
			{
				if (!Sense)
					return edges[CurveIndex].Curve.EndPoint;
				return edges[CurveIndex].Curve.StartPoint;
			}

			/// <summary>
			/// Returns oriented edge end vertex.
			/// </summary>
			/// <param name="vertices">List of vertices of parent brep.</param>
			/// <param name="edges">List of edges of parent brep.</param>
			public Point3D GetEndVertex(IList<Point3D> vertices, IList<Edge> edges)
			{
				return vertices[Sense ? edges[CurveIndex].EndPointIndex : edges[CurveIndex].StartPointIndex];
			}

			/// <summary>
			/// Returns oriented edge end vertex.
			/// </summary>
			/// <param name="edges">List of edges of parent brep.</param>
			public Point3D GetEndPoint(IList<Edge> edges)
			{
				if (!Sense)
					return edges[CurveIndex].Curve.StartPoint;
				return edges[CurveIndex].Curve.EndPoint;
			}
		}

		#endregion

		#region Vertex

		/// <summary>
		/// Points representing the start and end of edges.
		/// </summary>
		[Serializable]
		public class Vertex : Point3D
		{
			internal bool Visited;
			/// <summary>
			/// Parents are 0=Start, 1=End.
			/// </summary>
			public int[] Parents;

			public Vertex(double x, double y, double z = 0)
				: base(x, y, z)
			{
				Visited = false;
			}

			public Vertex(double[] coords)
					: base(coords)
			{
				Visited = false;
			}

			protected Vertex(Vertex another)
					: base(another)
			{
				if (another.Parents != null)
				{
					Parents = new int[another.Parents.Length];
					Array.Copy(another.Parents, Parents, another.Parents.Length);
				}

				Visited = false;
			}

			public Vertex(SerializationInfo info, StreamingContext ctxt)
			{
				Parents = (int[])info.GetValue(nameof(Parents), typeof(int[]));
			}

			/// <summary>
			/// Returns a deep-copy of the object.
			/// </summary>
			public override object Clone()
			{
				return new Vertex(this);
			}

			/// <summary>
			/// Provides a string dump of the object.
			/// </summary>
			public string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, massUnitsType massUnits = massUnitsType.Unitless,
					LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("    " + ToString());

				if (Parents != null)
				{
					if (Parents.Length > 1)
					{
						sb.Append("    parents: " + Parents[0]);

						for (int i = 1; i < Parents.Length; i++)
						{
							sb.Append(", " + Parents[i]);
						}
					}
					else
					{
						sb.AppendLine("    parents: " + Parents[0]);
					}
				}

				return sb.ToString();
			}

			public override Point2DSurrogate ConvertToSurrogate()
			{
				return new BrepVertexSurrogate(this);
			}

			public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
			{
				info.AddValue(nameof(Parents), Parents);
			}

			internal void RemoveParent(int oldIndex)
			{
				if (Parents == null || Parents.Length == 0)
					return;

				List<int> parents = new List<int>(Parents.Length);

				for (int i = 0; i < Parents.Length; i++)
				{
					if (Parents[i] != oldIndex)
						parents.Add(Parents[i]);
				}

				Parents = parents.ToArray();
			}

			internal bool ReplaceParent(int oldIndex, int newIndex)
			{
				if (Parents == null) return false;

				for (int i = 0; i < Parents.Length; i++)
				{
					if (Parents[i] == oldIndex)
					{
						Parents[i] = newIndex;
						return true;
					}
				}

				return false;
			}

			internal bool IsRemovableSeamVertex(int edgeIndex, Edge[] edges, Face[] faces)
			{
				// A vertex is removable only when exactly two real edges meet there; -1 marks a
				// missing parent edge.
				if (Parents.Length != 2 || Parents[0] == -1 || Parents[1] == -1) return false;

				int parent0Index = Parents[0];
				int parent1Index = Parents[1];

				if (parent0Index == parent1Index) return false; // need another parent

				Edge parent0 = edges[parent0Index];
				Edge parent1 = edges[parent1Index];

				// Both edges must lie between exactly two faces, since the face checks below read
				// Parents[0] and Parents[1] of each.
				if (parent0 == null || parent1 == null || parent0.Parents.Length != 2 || parent1.Parents.Length != 2) return false; // control just in case

				// Sanity check - each parent should have the parent faces the same
				if ((parent0.Parents[0] != parent1.Parents[0] && parent0.Parents[0] != parent1.Parents[1]) ||
						(parent0.Parents[1] != parent1.Parents[0] && parent0.Parents[1] != parent1.Parents[1]))
					return false;

				// The face-sharing check above ensures parent1 lies between these same two faces.
				Face face0 = faces[parent0.Parents[0]];
				Face face1 = faces[parent0.Parents[1]];

				// A vertex lying on a pole of the surface is not removed.
				if (face0 == null || IsSurfacePole(face0.Surface)) return false;
				if (face1 == null || IsSurfacePole(face1.Surface)) return false;

				ICurve curve0 = parent0.Curve;
				ICurve curve1 = parent1.Curve;

				if (curve0.GetType() != curve1.GetType()) return false; // need the same type of curve

				bool sameIndex0 = parent0.StartPointIndex == edgeIndex;
				// Each tangent is taken at the end of its curve that touches this vertex; parallel
				// tangents mean the two edges continue smoothly and can be merged.
				Vector3D tan0 = sameIndex0 ? curve0.StartTangent : curve0.EndTangent;
				Vector3D tan1 = parent1.StartPointIndex == edgeIndex ? curve1.StartTangent : curve1.EndTangent;

				if (Vector3D.AreParallel(tan0, tan1))
				{
					// if one of the curves is on a seam line then do not remove the vertex
					if (faces[parent0.Parents[0]].Parametric != null)
					{
						if (faces[parent0.Parents[0]].Parametric[0].IsOnSeamU(curve0) ||
								faces[parent0.Parents[0]].Parametric[0].IsOnSeamV(curve0))
							return false;
					}
					if (faces[parent0.Parents[1]].Parametric != null)
					{
						if (faces[parent0.Parents[1]].Parametric[0].IsOnSeamU(curve0) ||
								faces[parent0.Parents[1]].Parametric[0].IsOnSeamV(curve0))
							return false;
					}
					if (faces[parent1.Parents[0]].Parametric != null)
					{
						if (faces[parent1.Parents[0]].Parametric[0].IsOnSeamU(curve1) ||
								faces[parent1.Parents[0]].Parametric[0].IsOnSeamV(curve1))
							return false;
					}
					if (faces[parent1.Parents[1]].Parametric != null)
					{
						if (faces[parent1.Parents[1]].Parametric[0].IsOnSeamU(curve1) ||
								faces[parent1.Parents[1]].Parametric[0].IsOnSeamV(curve1))
							return false;
					}

					ToroidalSurf face = null;

					if (face0.Surface is ToroidalSurf)
					{
						face = (ToroidalSurf)face0.Surface;
					}

					else if (face1.Surface is ToroidalSurf)
					{
						face = (ToroidalSurf)face1.Surface;
					}

					// Additional check for Toroidal, need to verify the vertex is on the major circle.
					if (face != null)
					{
						Point3D disPoint = sameIndex0 ? curve0.StartPoint : curve0.EndPoint;
						Vector3D disVector = sameIndex0 ? curve0.StartTangent : curve0.EndTangent;

						// On a torus the vertex is kept when the edge crosses the major circle at
						// this point.
						if (face.IntersectsMajorCircle(disPoint, disVector, -1))
						{
							return false;
						}
					}

					return true; // remove the vertex
				}

				return false; // we do not remove the vertex
			}

			private bool IsSurfacePole(AnalyticSurf surf)
			{
				Point3D vertex1 = null;
				Point3D vertex2 = null;

				if (surf is RevolvedSurf revolved)
				{
					if (revolved.Generatrix is Arc arc)
					{
						// A revolved arc centred on the axis origin is a sphere, so its poles are
						// the axis points at plus and minus the radius; 1e-12 is a squared
						// distance, i.e. a tolerance of 1e-6.
						if (Point3D.DistanceSquared(arc.Center, revolved.Plane.Origin) < 1e-12)
						{
							vertex1 = revolved.Plane.Origin + revolved.Plane.AxisZ * arc.Radius;
							vertex2 = revolved.Plane.Origin - revolved.Plane.AxisZ * arc.Radius;

							return Point3D.DistanceSquared(this, vertex1) < 1e-12 ||
											Point3D.DistanceSquared(this, vertex2) < 1e-12;
						}
					}
				}

				if (surf is SphericalSurf sphere)
				{
					vertex1 = sphere.Plane.Origin + sphere.Plane.AxisZ * sphere.Radius;
					vertex2 = sphere.Plane.Origin - sphere.Plane.AxisZ * sphere.Radius;
				}

				// vertex1 stays null for every other surface type, so those surfaces never report
				// a pole.
				return vertex1 != null && (Point3D.DistanceSquared(this, vertex1) < 1e-12 ||
								Point3D.DistanceSquared(this, vertex2) < 1e-12);
			}
		}

		#endregion

		#region Face

		/// <summary>
		/// A representation of a portion of a surface.
		/// </summary>
		public partial class Face : ISerializable, ICloneable
		{
			#region Methods

			private FastMesh BuildSimplifiedMesh()
			{
				Surface.areGenDefCollapsedEdgesCalculated();

				// An empty tessellation gives no simplified mesh; callers get null, the same as
				// when nothing needs changing.
				if (Tessellation.PointArray.Length < 1)
				{
					return null;
				}

				// Removes singularities around the poles of a spherical surface.
				// If the calculation of the collapsedEdges fails the mesh deletion is skipped.

				if (!Surface.collapsedEdges.isCalculated())
				{
					return null;
				}

				int l;
				int i;

				// Local List of points, normals and texture coordinates are needed before applying modifications.
				List<float> points = new List<float>(Tessellation.PointArray);
				List<float> textures = new List<float>(Tessellation.TextureCoordsArray);
				List<float> normals = new List<float>(Tessellation.NormalArray);

				// Array of index is referenced by both tessellation and local array. 
				int[] triangles = new int[Tessellation.TriangleArray.Length];
				System.Array.Copy(Tessellation.TriangleArray, 0, triangles, 0, Tessellation.TriangleArray.Length);

				if (Tessellation.BoxMax == null)
				{
					Tessellation.UpdateBoundingBox();
				}

				// "Distance" threshold. Consider all points around collapsedEdges included in a sphere.
				double distance = Tessellation.BoxSize.Diagonal * Utility.CommonTol;

				// Index Array of the points to change.
				Dictionary<int, bool> points2Change = new Dictionary<int, bool>();

				for (l = 0; l < points.Count; l += 3)
				{
					float x = points[l];
					float y = points[l + 1];
					float z = points[l + 2];

					if (IsNearCollapsedPoint(x, y, z, distance))
					{
						// Keys are vertex indices (offset/3); the false value means no triangle
						// has claimed this vertex yet.
						points2Change.Add(l / 3, false);
					}
				}

				if (points2Change.Count < 1)
				{
					return null;
				}

				for (i = 0; i < Tessellation.TriangleArray.Length; i += 3)
				{
					// Each corner takes the normal of another corner of the same triangle, rotated
					// by one position, so a vertex on a collapsed edge gets its neighbour's normal
					// instead of the degenerate one.
					int indexC = Tessellation.TriangleArray[i];
					int indexB = Tessellation.TriangleArray[i + 1];
					int indexA = Tessellation.TriangleArray[i + 2];

					DuplicateVertexIfShared(ref triangles[i], indexA, points2Change, points, textures, normals);
					DuplicateVertexIfShared(ref triangles[i + 1], indexC, points2Change, points, textures, normals);
					DuplicateVertexIfShared(ref triangles[i + 2], indexB, points2Change, points, textures, normals);
				}

				return new FastMesh(points.ToArray(), triangles.ToArray(), normals.ToArray(), textures.ToArray(), false);
			}

			private static void DuplicateVertexIfShared(ref int tri, int index, Dictionary<int, bool> points2Change, List<float> points, List<float> textures, List<float> normals)
			{
				// Only vertices near a collapsed, non-pole edge point are altered.
				if (!points2Change.ContainsKey(tri))
				{
					return;
				}

				float x = normals[index * 3];
				float y = normals[index * 3 + 1];
				float z = normals[index * 3 + 2];

				// Vertices already claimed by a triangle are duplicated, so every triangle gets
				// its own copy and its own normal at the collapsed point.
				if (points2Change[tri])// does the correction
				{
					points.Add(points[tri * 3]);
					points.Add(points[tri * 3 + 1]);
					points.Add(points[tri * 3 + 2]);

					textures.Add(textures[tri * 2]);
					textures.Add(textures[tri * 2 + 1]);

					normals.Add(x);
					normals.Add(y);
					normals.Add(z);
					tri = points.Count / 3 - 1; // the triangle gets the new index
				}
				else // predispose for next triangles
				{
					points2Change[tri] = true;
					normals[tri * 3] = x;
					normals[tri * 3 + 1] = y;
					normals[tri * 3 + 2] = z;
				}
			}

			private bool IsNearCollapsedPoint(float pointX, float pointY, float pointZ, double distance)
			{
				Point3D point = new Point3D(pointX, pointY, pointZ);

				for (int i = 0; i < 4; i++)
				{
					Point3D collPoint = Surface.collapsedEdges.Points[i];
					// Pole points are skipped; only collapsed edges that are not poles are
					// corrected here.
					if (collPoint != null && !Surface.collapsedEdges.Poles[i]
							&& point.DistanceTo(collPoint) < distance)
					{
						return true;
					}
				}

				return false;
			}

			public Plane GetSketchPlane()
			{
				Plane plane = IsPlanar();

				if (plane == null)
				{
					throw new EyeshotException(Utility.Tr("018"));
				}

				// The origin is moved to the projection of the world origin onto the plane, so it
				// does not depend on where the face lies.
				plane.Origin = plane.PointAt(plane.Project(Point3D.Origin));

				return plane;
			}

			public SketchEntity GetSketch()
			{
				return new SketchEntity(GetSketchPlane());
			}

			/// <summary>
			/// Returns the intersection points between a face and a curve.
			/// </summary>
			/// <param name="curve">Curve to intersect with face.</param>
			/// <param name="enableBrepBorder">If 'true' boundaries of face are considered as well, if 'false' just the surface is involved.</param>
			public Point3D[] IntersectWith(ICurve curve, bool enableBrepBorder)
			{
				List<Point3D> points = new List<Point3D>();
				IntersectParametric(curve, points, enableBrepBorder);

				return points.ToArray();
			}

			internal void IntersectParametric(ICurve curve, List<Point3D> intersections, bool enableBrepBorder)
			{
				foreach (var item in Parametric)
				{
					// Every parametric piece of the face is intersected, so a point on a boundary
					// shared by two pieces can be reported twice.
					Point3D[] insPts = SurfaceIntersector.IntersectCurveSurface(item, curve, this.Surface, Sense, enableBrepBorder, null, null, null, 0, true);
					intersections.AddRange(insPts);
				}
			}

			#endregion
		}

		#endregion

		#region TopologyElement

		/// <summary>
		/// Set of faces forming a closed shell. The first shell represents the exterior, the others the interiors.<br />
		/// A ceiling is usually made of two shells, one exterior with the floor and an internal with the cavity.
		/// </summary>
		public class TopologyElement
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private readonly int boundaryFace;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private readonly int loopIndex;

			/// <summary>
			/// Shell number (0 is the exterior, &gt;=1 are the holes).
			/// </summary>
			public readonly int Shell;

			/// <summary>
			/// Loops that are belonged to shells.
			/// </summary>		
			public bool[][] Loops;

			/// <summary>
			/// Indices of the faces belonging to the current shell (Shell value).
			/// </summary>
			public readonly List<int> InnerFaces = new List<int>();

			/// <summary>
			/// Indices of the faces belonging to the boundary of current shell (Shell value).
			/// </summary>
			public readonly List<int> BoundaryFaces = new List<int>();

			/// <summary>
			/// Generates a TopologyElement starting from single face.
			/// </summary>
			internal TopologyElement(Brep brep, int shell, int boundaryFace, int boundaryLoop)
			{
				this.boundaryFace = boundaryFace;
				this.loopIndex = boundaryLoop;
				Shell = shell;

				BoundaryFaces.Add(boundaryFace);

				// shell = 0,exterior ;      shell > 0,interior
				// loops[0] exterior shell
				// loops[1:] interior shell
				// Loops (FaceIdx, LoopIdx, Bool)

				if (shell == 0)
				{
					// The exterior shell scans the brep's outer faces; shell n scans Inners[n -
					// 1]. Any other shell value leaves Loops null.
					Loops = CreateLoopFlags(brep.Faces, brep.Edges);
				}

				for (int i = 0; i < brep.Inners.Length; i++)
				{
					if (Shell - 1 == i)
					{
						Loops = CreateLoopFlags(brep.Inners[i], brep.Edges);
					}
				}
			}

			/// <summary>
			/// Loop analysis is performed.
			/// </summary>
			private bool[][] CreateLoopFlags(Face[] faces, Edge[] edges)
			{
				bool[][] loops = new bool[faces.Length][];

				for (int i = 0; i < faces.Length; i++)
				{
					loops[i] = new bool[faces[i].Loops.Length];
					for (int j = 0; j < loops[i].Length; j++)
						loops[i][j] = true;
				}

				// Every loop starts as true and is set false when reached from the boundary loop;
				// loops still true afterwards are not connected to it.
				MarkConnectedLoops(faces, edges, loops, boundaryFace, loopIndex);

				return loops;
			}

			// Recursive method
			private void MarkConnectedLoops(Face[] faces, Edge[] edges, bool[][] loops, int face, int loop)
			{
				loops[face][loop] = false; // mark loop as visited

				OrientedEdge[] curves = faces[face].Loops[loop].Segments;

				for (int i = 0; i < curves.Length; i++)
				{
					OrientedEdge boundaryEdge = curves[i];
					Edge edge = edges[boundaryEdge.CurveIndex];

					// Edges with a missing second face (-1) or whose two sides are the same face
					// do not lead to a neighbour.
					if (edge.Parents.Length >= 2 && edge.Parents[1] >= 0)
					{
						if (edge.Parents[0] != edge.Parents[1])
						{

							int currentIndex = edge.Parents[0] == face ? edge.Parents[1] : edge.Parents[0];

							//Filtering the repetition of parent.
							if (!CollectionExtensions2.ContainsSorted(InnerFaces, currentIndex))
							{
								Face currentFace = faces[currentIndex];

								//Searching the edge is contained in the exterior loop of the parent face or not
								if (faces[currentIndex].Loops[0].Segments.Any(t => t.CurveIndex == boundaryEdge.CurveIndex))
								{
									CollectionExtensions2.InsertSorted(InnerFaces, currentIndex);

									for (int j = 0; j < currentFace.Loops.Length; j++)
									{
										MarkConnectedLoops(faces, edges, loops, currentIndex, j);
									}
								}
								else
								{
									if (!BoundaryFaces.Contains(currentIndex))
										CollectionExtensions2.InsertSorted(BoundaryFaces, currentIndex);

									for (int j = 1; j < currentFace.Loops.Length; j++)
									{
										if (currentFace.Loops[j].Segments.Any(segment => segment.CurveIndex == boundaryEdge.CurveIndex))
											loops[currentIndex][j] = false;
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Inner face comparison for topology element.
			/// </summary>
			public override bool Equals(object obj)
			{
				TopologyElement te = obj as TopologyElement;

				// Equality compares the inner face index lists element by element.
				return te != null && InnerFaces.SequenceEqual(te.InnerFaces);
			}

			public override int GetHashCode()
			{
				return InnerFaces.Aggregate(string.Empty, (a, b) => a + b).GetHashCode();
			}

			public override string ToString()
			{
				if (InnerFaces.Count > 5)
				{
					return InnerFaces.Take(3).Aggregate(string.Empty, (a, b) => a + b + ", ") + "... " + InnerFaces.Last();
				}

				string str = InnerFaces.Aggregate(string.Empty, (a, b) => a + b + ", ");

				return str.Length > 0 ? str.Substring(0, str.Length - 2) : string.Empty;
			}
		}

		#endregion

		#region TessellationMesh

		internal class TessellationMesh : Mesh
		{
			#region Constructors

			public TessellationMesh(IList<Point3D> vertices, IList<IndexTriangle> triangles)
			: base(vertices, triangles) { }

			/// <summary>
			/// Clone constructor
			/// </summary>
			protected TessellationMesh(TessellationMesh another)
				: base(another, false)
			{
				TextureScaleU = another.TextureScaleU;
				TextureScaleV = another.TextureScaleV;
				TextureOffsetU = another.TextureOffsetU;
				TextureOffsetV = another.TextureOffsetV;
			}

			#endregion

			#region Public Properties

			public float TextureScaleU { get; set; } = 1;

			public float TextureScaleV { get; set; } = 1;

			public float TextureOffsetU { get; set; }

			public float TextureOffsetV { get; set; }

			#endregion

			#region Public methods

			public override object Clone()
			{
				return new TessellationMesh(this);
			}

			#endregion
		}

		#endregion

		#region FacePredicate

		private delegate bool FacePredicate(Face face);

		#endregion

		#region SilhouettesDrawingType

		public enum silhouettesDrawingType
		{
			Standard = 0,
			SkipPlanars = 1,
			SkipInwardPrimitives = 2
		}

		#endregion

		#endregion
	}
}
