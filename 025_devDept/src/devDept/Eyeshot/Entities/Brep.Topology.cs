using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Boundary representation.
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		#region Nested classes
		/// <summary>
		/// Type of drawing the silhouettes.
		/// </summary>
		public enum silhouettesDrawingType
		{
			/// <summary>
			/// The standard silhouette edges drawing is performed.
			/// </summary>
			Standard,
			/// <summary>
			/// The silhouette points are not drawn on planar surfaces.
			/// </summary>
			SkipPlanars,
			/// <summary>
			/// The sketch lines on planar surfaces that are diametrically patterns of an element of the same surface are not drawn.
			/// </summary>
			SkipInwardPrimitives
		}

		/// <summary>
		/// Oriented edge structure.
		/// </summary>
		[Serializable]
		public struct OrientedEdge
		{
			/// <summary>
			/// Curve direction. If the sense is true the direction of the edge is equals to the one of the curve. Otherwise is opposite.
			/// </summary>
			public bool Sense;
			/// <summary>
			/// Edge's curve index.
			/// </summary>
			/// <remarks>The curve of the edge can be retrieved using this index and the Brep's Curves array: Brep.Curves[CurveIndex].</remarks>
			public int CurveIndex;

			/// <summary>
			/// Initializes a new instance of the <see cref="OrientedEdge"/> class.
			/// </summary>
			/// <param name="curveIndex">The curve index.</param>
			/// <param name="sense">if set to <c>true</c> the curve has the same direction of the edge.</param>
			public OrientedEdge(int curveIndex, bool sense = true)
			{
				CurveIndex = curveIndex;
				Sense = sense;
			}

			/// <summary>
			/// Returns a string that represents the current object.
			/// </summary>
			/// <returns>
			/// A string that represents the current object.
			/// </returns>
			public override string ToString()
			{
				return String.Format("Curve Ref:{0} Sense:{1}", CurveIndex, Sense);
			}

			/// <summary>
			/// Converts this items to a surrogate instance of. 
			/// </summary>
			/// <returns><see cref="BrepOrientedEdgeSurrogate"/></returns>
			public BrepOrientedEdgeSurrogate ConvertToSurrogate()
			{
				return new BrepOrientedEdgeSurrogate(this);
			}

			/// <summary>
			/// Gets the oriented curve.
			/// </summary>
			/// <param name="edges"></param>
			/// <returns>The oriented NURBS curve.</returns>
			public ICurve GetOrientedCurve(Edge[] edges)
			{
				// Reverse acts on the clone, not on edges[CurveIndex].Curve.
				ICurve curveTemp = (ICurve)edges[CurveIndex].Curve.Clone();
				if (!Sense) curveTemp.Reverse();
				return curveTemp;
			}

			/// <summary>
			/// Gets the vertex at the start of the edge taking in account its Sense property.
			/// </summary>
			/// <param name="vertices">list of all vertices</param>
			/// <param name="edges"></param>
			/// <returns></returns>
			public Point3D GetStartVertex(IList<Point3D> vertices, IList<Edge> edges)
			{
				// Uses the vertex list through the edge's point indices, whereas GetStartPoint
				// reads the curve's own endpoint.
				return vertices[Sense ? edges[CurveIndex].StartPointIndex : edges[CurveIndex].EndPointIndex];
			}

			/// <summary>
			/// Gets the start point of the edge taking in account its Sense property.
			/// </summary>
			/// <param name="edges"></param>
			/// <returns></returns>
			public Point3D GetStartPoint(IList<Edge> edges)
			{
				return Sense ? edges[CurveIndex].Curve.StartPoint : edges[CurveIndex].Curve.EndPoint;
			}

			/// <summary>
			/// Gets the vertex at the end of the edge taking in account its Sense property.
			/// </summary>
			/// <param name="vertices">list of all vertices</param>
			/// <param name="edges"></param>
			/// <returns></returns>
			public Point3D GetEndVertex(IList<Point3D> vertices, IList<Edge> edges)
			{
				return vertices[Sense ? edges[CurveIndex].EndPointIndex : edges[CurveIndex].StartPointIndex];
			}

			/// <summary>
			/// Gets the end point of the edge taking in account its Sense property.
			/// </summary>
			/// <param name="edges"></param>
			/// <returns></returns>
			public Point3D GetEndPoint(IList<Edge> edges)
			{
				return Sense ? edges[CurveIndex].Curve.EndPoint : edges[CurveIndex].Curve.StartPoint;
			}
		}

		/// <summary>
		/// Loop structure. List of edges that define a closed boundary of a face.
		/// </summary>
		public partial class Loop : ICloneable
		{
			public XElement GetXElement()
			{
				// Sense values are written as 0 or 1 through Convert.ToInt16.
				XElement xLoop = new XElement(StringLookup.GetString(1159802572),
					new XAttribute(StringLookup.GetString(1159844159), Convert.ToInt16(Sense)));
				foreach (OrientedEdge edge in Segments)
					xLoop.Add(new XElement(StringLookup.GetString(1159802567),
						new XAttribute(StringLookup.GetString(1159844578), edge.CurveIndex),
						new XAttribute(StringLookup.GetString(1159844159), Convert.ToInt16(edge.Sense))));
				return xLoop;
			}

			internal OrientedEdge[] GetNormalizedSegments()
			{
				// This rewrites Segments and Sense in place, and the returned array is Segments
				// itself.
				if (!Sense) NormalizeSense();
				return Segments;
			}

			internal void NormalizeSense()
			{
				// Reversing the order and flipping every Sense traverses the same boundary in the
				// opposite direction, so Sense can then be set true. Example: a loop with Sense
				// false and [(3,true),(5,false)] becomes [(5,true),(3,false)] with Sense true. The
				// flip is unconditional, so on a loop whose Sense is already true it would reverse
				// the boundary while leaving Sense true.
				OrientedEdge[] arrayTemp = Segments.Reverse().ToArray();
				for (int i = 0; i < arrayTemp.Length; ++i)
					arrayTemp[i] = new OrientedEdge(arrayTemp[i].CurveIndex, !arrayTemp[i].Sense);
				Segments = arrayTemp;
				Sense = true;
			}

			/// <summary>
			/// Checks if loop is valid, i.e if edges of the loop are closed and almost C0.
			/// </summary>
			/// <returns><see langword="true"/>, loop is valid.</returns>
			public bool IsValid(Brep brep)
			{
				Edge e;
				var used = new bool[Segments.Length];
				// Walks the loop from the oriented start of Segments[0]. Each step takes the first
				// unused segment, in array order, whose oriented start is the current vertex st,
				// with no backtracking. An empty Segments array throws at Segments[0]. Example:
				// edges A 0→1, B 1→2 and C 2→0, all with Sense true: st goes 0, 1, 2, 0, j ends at
				// 3 and every flag is set, so the loop is valid.
				int st = Segments[0].Sense ? brep.Edges[Segments[0].CurveIndex].StartPointIndex : brep.Edges[Segments[0].CurveIndex].EndPointIndex;
				int verticesToBeFound = st; // when we cone back to the start we need all edges to be visited
				int j;
				for (j = 0; j < Segments.Length; ++j)
				{
					bool foundNext = false;

					// checks if there are closed edges
					for (int j2 = 0; j2 < Segments.Length; ++j2)
					{
						OrientedEdge oe = Segments[j2];
						e = brep.Edges[oe.CurveIndex];
						// An edge whose start and end are both st closes on itself. It is marked
						// used and counted by advancing j, and st does not move.
						if (e.StartPointIndex == st && e.EndPointIndex == st)
						{
							used[j2] = true;
							j++;
						}
					}

					if (j >= Segments.Length) break; // if all edges are closed we exit from the for loop

					for (int i = 0; i < Segments.Length; ++i)
					{
						OrientedEdge oe = Segments[i];
						e = brep.Edges[oe.CurveIndex];

						// With Sense false the edge is walked from EndPointIndex to
						// StartPointIndex, so its oriented start is the stored end.
						if ((e.StartPointIndex == st && oe.Sense) || (e.EndPointIndex == st && !oe.Sense))
						{
							if (!used[i])
							{
								if (oe.Sense)
								{
									if (st == e.StartPointIndex)
										st = e.EndPointIndex;
									else
										return false;
								}
								else
								{
									if (st == e.EndPointIndex)
										st = e.StartPointIndex;
									else
										return false;
								}

								used[i] = true;
								foundNext = true;
								break;
							}
						}
					}

					// A dead end before every segment is consumed means the boundary does not
					// close through this vertex chain.
					if (!foundNext) return false;
				}

				// The loop is valid only if the walk took exactly Segments.Length steps, returned
				// to the starting vertex and used every segment.
				if (j == Segments.Length && st == verticesToBeFound)
				{
					// checks if all edges have been visited
					return used.All(t => t);
				}

				return false;
			}
		}

		/// <summary>
		/// Class that represents the topological part of a brep
		/// </summary>
		public class TopologyElement
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private readonly int faceIndex;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private readonly int loopIndex;
			/// <summary>
			/// The id of the shell
			/// </summary>
			public readonly int Shell;
			/// <summary>
			/// The BooleanLoops tell if the relative loop Face.Loop[i] of the Face[i] belongs to the boundary
			/// </summary>
			public bool[][] Loops;
			/// <summary>
			/// The id of all the inner faces
			/// </summary>
			public readonly List<int> InnerFaces = new List<int>();
			/// <summary>
			/// The id of all the outer faces
			/// </summary>
			public readonly List<int> BoundaryFaces = new List<int>();

			internal TopologyElement(Brep brep, int shell, int srtId, int bId)
			{
				faceIndex = srtId;
				loopIndex = bId;
				Shell = shell;
				BoundaryFaces.Add(srtId);
				// Shell 0 reads brep.Faces and shell k reads brep.Inners[k - 1]. A shell with no
				// matching entry leaves Loops null.
				if (shell == 0)
				{
					Loops = BuildLoopFlags(brep.Faces, brep.Edges);
				}
				for (int i = 0; i < brep.Inners.Length; ++i)
				{
					if (Shell - 1 == i)
						Loops = BuildLoopFlags(brep.Inners[i], brep.Edges);
				}
			}
			private bool[][] BuildLoopFlags(Face[] faces, Edge[] edges)
			{
				// Every loop starts flagged true. MarkConnectedLoops then clears the loops reached
				// from the starting face and loop.
				bool[][] loops = new bool[faces.Length][];
				for (int i = 0; i < faces.Length; ++i)
				{
					loops[i] = new bool[faces[i].Loops.Length];
					for (int j = 0; j < loops[i].Length; ++j)
						loops[i][j] = true;
				}
				MarkConnectedLoops(faces, edges, loops, faceIndex, loopIndex);
				return loops;
			}
			private void MarkConnectedLoops(Face[] faces, Edge[] edges, bool[][] loops, int faceId, int loopId)
			{
				// Flood fill from one loop over the faces that share its edges. The cleared flag
				// marks a loop as not on the boundary.
				loops[faceId][loopId] = false;
				var segments = faces[faceId].Loops[loopId].Segments;
				for (int j = 0; j < segments.Length; ++j)
				{
					var e = edges[segments[j].CurveIndex];
					// Edges with a single parent face, a negative second parent, or the same face
					// on both sides lead to no neighbour.
					if (e.Parents.Length < 2 || e.Parents[1] < 0 || e.Parents[0] == e.Parents[1]) continue;
					int index;
					if (e.Parents[0] == faceId)
						index = e.Parents[1];
					else
						index = e.Parents[0];
					// Faces already in InnerFaces have been expanded, so they are not entered
					// again. This bounds the recursion.
					if (!InnerFaces.ContainsItem(index))
					{
						var face = faces[index];

						// A neighbour reached through its outer loop becomes an inner face, and
						// all its loops are visited in turn. A neighbour reached through a hole
						// loop stays a boundary face, and only that hole loop is cleared.
						if (faces[index].Loops[0].Segments.Any(s => s.CurveIndex == segments[j].CurveIndex))
						{
							InnerFaces.AddItem(index);
							for (int k = 0; k < face.Loops.Length; ++k)
								MarkConnectedLoops(faces, edges, loops, index, k);
						}
						else
						{
							if (!BoundaryFaces.Contains(index)) BoundaryFaces.AddItem(index);
							// Starts at 1 because loop 0 was tested above and does not hold the
							// edge.
							for (int i = 1; i < face.Loops.Length; ++i)
							{
								if (face.Loops[i].Segments.Any(s => s.CurveIndex == segments[j].CurveIndex))
									loops[index][i] = false;
							}
						}
					}
				}
			}

			#region INFO

			public override bool Equals(object obj)
			{
				if (!(obj is TopologyElement topology))
					return false;
				// Two elements are equal when their InnerFaces lists match element by element.
				// Shell, Loops and BoundaryFaces take no part.
				return InnerFaces.SequenceEqual(topology.InnerFaces);
			}

			public override int GetHashCode()
			{
				// The indices are concatenated in list order with no separator, so the order of
				// InnerFaces changes the hash.
				return InnerFaces.Aggregate(string.Empty, (a, b) => (a + b)).GetHashCode();
			}

			public override string ToString()
			{
				// Long lists are shortened to the first three and the last. Example: 4, 7, 9, 12,
				// 15, 20 gives "4, 7, 9, ... ,20". An empty list gives an empty string.
				if (InnerFaces.Count > 5)
				{
					return
						InnerFaces.Take(3).Aggregate(string.Empty, (a, b) => (a + b.ToString() + ", ")) +
						"... ," + InnerFaces.Last().ToString();
				}
				else
				{
					string joined = InnerFaces.Aggregate(string.Empty, (a, b) => (a + b.ToString() + ", "));
					if (joined.Length <= 0)
						return string.Empty;
					return joined.Substring(0, joined.Length - 2);
				}
			}

			#endregion
		}

		/// <summary>
		/// Vertex structure. A Vertex=3D Point with its parents.
		/// </summary>
		/// <remarks>
		/// Vertex derives from <see cref="Point3D"/>.
		/// </remarks>
		[Serializable]
		public class Vertex : Point3D
		{
			internal bool Visited;

			/// <summary>
			/// Array containing the array indices of the edges this vertex belongs to.
			/// </summary>
			public int[] Parents;

			/// <summary>
			/// Initializes a new instance of the <see cref="Vertex"/> class from the specified coordinates.
			/// </summary>
			/// <param name="x">X coordinate.</param>
			/// <param name="y">Y coordinate.</param>
			/// <param name="z">Z coordinate.</param>
			public Vertex(double x, double y, double z = 0) : base(x, y, z)
			{
				Visited = false;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Vertex"/> class from the specified array of coordinates.
			/// </summary>
			/// <param name="coords">X, Y, and optionally Z coordinates.</param>
			public Vertex(double[] coords) : base(coords)
			{
				Visited = false;
			}

			/// <summary>
			/// Copy constructor. Creates a copy of the specified point.
			/// </summary>
			/// <param name="another">The point to copy.</param>
			protected Vertex(Vertex another) : base(another)
			{
				// Parents is copied into a new array, so ReplaceParent on the copy leaves the
				// source unchanged. A null Parents stays null.
				if (another.Parents != null)
				{
					Parents = new int[another.Parents.Length];
					Array.Copy(another.Parents, Parents, another.Parents.Length);
				}

				Visited = false;
			}

			/// <summary>
			/// Constructor for serialization purposes
			/// </summary>
			/// <param name="info"></param>
			/// <param name="ctxt"></param>
			public Vertex(SerializationInfo info, StreamingContext ctxt)
			{
				Parents = (int[])info.GetValue(StringLookup.GetString(1159844369), typeof(int[]));
			}

			/// <summary>
			/// Returns a copy of this structure.
			/// </summary>
			/// <returns>A copy of this structure.</returns>
			/// <remarks>
			/// This methods works exactly like the copy constructor.
			/// </remarks>
			public override object Clone()
			{
				return new Vertex(this);
			}

			public string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, massUnitsType massUnits = massUnitsType.Unitless, LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
			{
				StringBuilder output = new StringBuilder();
				output.AppendLine("Vertex " + ToString());
				if (Parents != null)
				{
					if (Parents.Length > 1)
					{
						output.Append(StringLookup.GetString(1159802112) + Parents[0].ToString());
						for (int i = 1; i < Parents.Length; i++)
							output.Append(", " + Parents[i].ToString());
					}
					else
						output.AppendLine(StringLookup.GetString(1159802112) + Parents[0].ToString());
				}

				return output.ToString();
			}

			/// <summary>
			/// Converts this items to a surrogate instance of. 
			/// </summary>
			/// <returns><see cref="Point2DSurrogate"/></returns>
			public override Point2DSurrogate ConvertToSurrogate()
			{
				return new BrepVertexSurrogate(this);
			}

			/// <summary>
			/// A method from ISerializable that actual serializes the data.
			/// </summary>
			/// <param name="info"></param>
			/// <param name="ctxt"></param>
			public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
			{
				info.AddValue(StringLookup.GetString(1159844369), Parents);
			}

			public override XElement GetXElement()
			{
				XElement xVertex = new XElement(StringLookup.GetString(1159802157),
					new XAttribute(StringLookup.GetString(1159844369), Utility.IntArrayToString(Parents)));
				xVertex.Add(base.GetXElement());
				return xVertex;
			}

			internal void RemoveParent(int parent)
			{
				if (Parents == null || Parents.Length == 0)
					return;

				// Every occurrence of parent is removed. A null or empty Parents is left as it is.
				var list = new List<int>(Parents.Length);
				for (int i = 0; i < Parents.Length; ++i)
				{
					if (Parents[i] != parent)
						list.Add(Parents[i]);
				}

				Parents = list.ToArray();
			}

			internal bool ReplaceParent(int oldParent, int newParent)
			{
				if (Parents == null)
					return false;

				// Only the first occurrence is replaced, in place. False means Parents is null or
				// oldParent is absent.
				for (int i = 0; i < Parents.Length; ++i)
				{
					if (Parents[i] == oldParent)
					{
						Parents[i] = newParent;
						return true;
					}
				}

				return false;
			}

			internal bool CanMergeAcrossEdges(int v, Edge[] edges, Face[] faces)
			{
				// A merge needs this vertex to join exactly two distinct edges, and -1 marks an
				// unset parent. v is this vertex's index and picks which end of each curve touches
				// it.
				if (Parents.Length != 2 || Parents[0] == -1 || Parents[1] == -1)
					return false;

				int pId0 = Parents[0];
				int pId1 = Parents[1];
				if (pId0 == pId1) return false;
				var edge0 = edges[pId0];
				var edge1 = edges[pId1];

				if (edge0 == null || edge1 == null)
					return false;
				if (edge0.Parents.Length != 2 || edge1.Parents.Length != 2)
					return false;
				// Both edges must border the same two faces, in either order.
				if ((edge0.Parents[0] != edge1.Parents[0] && edge0.Parents[0] != edge1.Parents[1]) || (edge0.Parents[1] != edge1.Parents[0] && edge0.Parents[1] != edge1.Parents[1]))
					return false;
				var f0 = faces[edge0.Parents[0]];
				var f1 = faces[edge0.Parents[1]];
				// A vertex lying on a pole of a spherical parent surface is rejected.
				if (f0 == null || IsSingularPointOn(f0.Surface))
					return false;
				if (f1 == null || IsSingularPointOn(f1.Surface))
					return false;
				var curve0 = edge0.Curve;
				var curve1 = edge1.Curve;
				if (curve0.GetType() != curve1.GetType())
					return false;
				bool v0 = edge0.StartPointIndex == v;
				var parTang = v0 ? curve0.StartTangent : curve0.EndTangent;
				// Tangents are taken at the end of each curve that touches v.
				var parTang2 = (edge1.StartPointIndex == v) ? curve1.StartTangent : curve1.EndTangent;
				if (Vector3D.AreParallel(parTang, parTang2))
				{
					// check curves are not on a seam of the parent surfaces
					if (faces[edge0.Parents[0]].Parametric != null)
					{
						// Only the first parametric surface of each face is tested, with zero
						// tolerance. A curve on a U or V seam rules out the merge.
						if (faces[edge0.Parents[0]].Parametric[0].IsOnSeamU(curve0, 0.0) || faces[edge0.Parents[0]].Parametric[0].IsOnSeamV(curve0, 0.0))
							return false;
					}
					if (faces[edge0.Parents[1]].Parametric != null)
					{
						if (faces[edge0.Parents[1]].Parametric[0].IsOnSeamU(curve0, 0.0) || faces[edge0.Parents[1]].Parametric[0].IsOnSeamV(curve0, 0.0))
							return false;
					}
					if (faces[edge1.Parents[0]].Parametric != null)
					{
						if (faces[edge1.Parents[0]].Parametric[0].IsOnSeamU(curve1, 0.0) || faces[edge1.Parents[0]].Parametric[0].IsOnSeamV(curve1, 0.0))
							return false;
					}
					if (faces[edge1.Parents[1]].Parametric != null)
					{
						if (faces[edge1.Parents[1]].Parametric[0].IsOnSeamU(curve1, 0.0) || faces[edge1.Parents[1]].Parametric[0].IsOnSeamV(curve1, 0.0))
							return false;
					}
					ToroidalSurf toroidalSurf = null;
					if (f0.Surface is ToroidalSurf surf0)
						toroidalSurf = surf0;
					else if (f1.Surface is ToroidalSurf surf1)
						toroidalSurf = surf1;

					if (toroidalSurf != null)
					{
						// The torus test uses the point and tangent of curve0 at v. An outward
						// result rejects the merge.
						var p = v0 ? curve0.StartPoint : curve0.EndPoint;
						var t = v0 ? curve0.StartTangent : curve0.EndTangent;
						if (toroidalSurf.IsOutward(p, t, -1))
							return false;
					}
					return true;
				}

				return false;
			}

			private bool IsSingularPointOn(AnalyticSurf surface)
			{
				Point3D sng1 = null;
				Point3D sng2 = null;
				if ((surface as RevolvedSurf) is RevolvedSurf revolvedS)
				{
					if ((revolvedS.Generatrix as Arc) is Arc arc)
					{
						// An arc centred on the revolution origin, within 1e-6 (squared distance
						// 1e-12), sweeps a sphere whose poles lie at origin ± AxisZ * radius.
						// Example: radius 5, origin (0,0,0) and AxisZ (0,0,1) give poles (0,0,5)
						// and (0,0,-5).
						if (Point3D.DistanceSquared(arc.Center, revolvedS.Plane.Origin) < 1e-12)
						{
							// It is a sphere
							sng1 = revolvedS.Plane.Origin + revolvedS.Plane.AxisZ * arc.Radius;
							sng2 = revolvedS.Plane.Origin - revolvedS.Plane.AxisZ * arc.Radius;

							return Point3D.DistanceSquared(this, sng1) < 1e-12 ||
								Point3D.DistanceSquared(this, sng2) < 1e-12;
						}
					}
				}
				if ((surface as SphericalSurf) is SphericalSurf sphericalS)
				{
					sng1 = sphericalS.Plane.Origin + sphericalS.Plane.AxisZ * sphericalS.Radius;
					sng2 = sphericalS.Plane.Origin - sphericalS.Plane.AxisZ * sphericalS.Radius;
				}
				// sng1 stays null unless a spherical surface was found, so other surfaces report
				// no singular point.
				return (sng1 != null) && (Point3D.DistanceSquared(this, sng1) < 1e-12 || Point3D.DistanceSquared(this, sng2) < 1e-12);
			}
		}
		#endregion

		/// <summary>
		/// Mesh for tessellation with uv texture mapping information.
		/// </summary>
		internal class TessellationMesh : Mesh
		{
			public float TextureScaleU { get; set; } = 1.0f;
			public float TextureScaleV { get; set; } = 1.0f;

			/// <summary>
			/// Initializes a new instance of the <see cref="TessellationMesh"/> class.
			/// </summary>
			/// <param name="vertices">List of vertices.</param>
			/// <param name="triangles">List of indices referencing what elements from the vertices list belong to each triangle.</param>
			public TessellationMesh(IList<Point3D> vertices, IList<IndexTriangle> triangles) : base(vertices, triangles)
			{ }

			/// <summary>
			/// Copy constructor. Creates a copy of the specified mesh.
			/// </summary>
			/// <param name="another">The mesh to copy.</param>
			protected TessellationMesh(TessellationMesh another) : base(another, false)
			{
				TextureScaleU = another.TextureScaleU;
				TextureScaleV = another.TextureScaleV;
				TextureOffsetU = another.TextureOffsetU;
				TextureOffsetV = another.TextureOffsetV;
			}

			public float TextureOffsetU { get; set; }
			public float TextureOffsetV { get; set; }

			public override object Clone()
			{
				return new TessellationMesh(this);
			}
		}

		private delegate bool FacePredicate(Face face);

		/// <summary>
		/// SplitEdgeStatus - This enum indicates near a split point the status of an edge. 
		/// </summary>
		internal enum SplitEdgeStatus
		{
			/// <summary>
			/// NotAssigned is 0, the default value, so unset fields and new arrays of this type
			/// start as NotAssigned.
			/// </summary>
			NotAssigned = 0,
			/// <summary> Indicates this Edge is Included in the split operation</summary>
			Included = 1,
			/// <summary> Indicates this edge is crossed by the cut need a renew edge</summary>
			NeedToTrim,
			/// <summary> Indicates this edge must be discarded in split operation</summary>
			Discarded,
			/// <summary> Indicates this edges starts at the split point</summary>
			StartFromVertex,
			/// <summary> Indicates this edges end at the split point</summary>
			EndToVertex,
			/// <summary> Indicates this edges both start and end at the split point</summary>
			OnBothEdges,
			/// <summary> Indicates this edges is a new edge needed for the split operation</summary>
			NewEdge,
			/// <summary> Indicates this edges is a subedge added by the split operation</summary>
			MiddleSubEdge
		}
	}
}
