using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, System.ICloneable, IFace, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// Converts the negative vertex and edge indices into indices counted from the end of the respective arrays.
		/// </summary>
		private static void AdjustNegativeIndices(int vertexCount, int edgeCount, ref List<Edge> edges, ref Face[] faces)
		{
			// Negative indices count from the end: with vertexCount 10, index -1 becomes 9 and -3
			// becomes 7.
			foreach (Edge edge in edges)
			{
				if (edge.StartPointIndex < 0)
					edge.StartPointIndex = vertexCount + edge.StartPointIndex;

				if (edge.EndPointIndex < 0)
					edge.EndPointIndex = vertexCount + edge.EndPointIndex;
			}

			// Every face is assumed to have a first loop of at least four segments; fewer segments
			// throw an index exception.
			foreach (Face face in faces)
			{
				if (face.Loops[0].Segments[0].CurveIndex < 0)
					face.Loops[0].Segments[0].CurveIndex = edgeCount + face.Loops[0].Segments[0].CurveIndex;

				if (face.Loops[0].Segments[1].CurveIndex < 0)
					face.Loops[0].Segments[1].CurveIndex = edgeCount + face.Loops[0].Segments[1].CurveIndex;

				if (face.Loops[0].Segments[2].CurveIndex < 0)
					face.Loops[0].Segments[2].CurveIndex = edgeCount + face.Loops[0].Segments[2].CurveIndex;

				if (face.Loops[0].Segments[3].CurveIndex < 0)
					face.Loops[0].Segments[3].CurveIndex = edgeCount + face.Loops[0].Segments[3].CurveIndex;
			}
		}

		private static Brep MergeTangentFaces(Brep a, Brep tool)
		{
			// Keyed by tool face index, so each tool face may be paired with only one face of a; a
			// second pairing is skipped.
			Dictionary<int, int> facesToRemove = new Dictionary<int, int>(a.Faces.Length);

			var trimmedA = new Dictionary<int, int>(a.Edges.Length); //index edge of tool brep->index trimmcurve of face
			var addedVertA = new Dictionary<int, int>(a.Vertices.Length); // index of tool brep vertex->index of vertex in result brep
			// Fills tangentFacesType and tangentFacesIndices on the tool faces, which the loop
			// below reads.
			LinkTangentFaces(a, tool, true);
			for (int i = 0; i < tool.Faces.Length; i++)
			{
				Face toolFace = tool.Faces[i];

				if (toolFace.tangentFacesType != null)
					for (int tangentFaceIndex = 0; tangentFaceIndex < toolFace.tangentFacesType.Count; tangentFaceIndex++)
					{
						// Coplanar pairs are skipped; only tangent, non-coplanar pairs are tested
						// for merging.
						if (toolFace.tangentFacesType[tangentFaceIndex] == Face.tangentType.coplanar)
							continue;

						int faceToRemoveIndex = toolFace.tangentFacesIndices[tangentFaceIndex];
						Face faceToRemove = a.Faces[faceToRemoveIndex];

						if (!facesToRemove.ContainsKey(i) && AreFacesTrimCompatible(a, tool, faceToRemove, toolFace, a._rebuildTol, ref trimmedA, ref addedVertA, true))
							facesToRemove.Add(i, faceToRemoveIndex);
					}
			}

			// Returns null when no face pair was compatible, so callers must handle a null result.
			if (facesToRemove.Count > 0)
				return RemoveFaces(a, tool, false, facesToRemove, addedVertA, trimmedA, -1, -1, false);

			return null;
		}

		private static bool AreFacesTrimCompatible(Brep a, Brep b, Face FaceOfA, Face FaceOfB, double toll, ref Dictionary<int, int> A, ref Dictionary<int, int> addedVertA, bool remove)
		{
			// Faces without a parametric surface are rebuilt first, because the contour comparison
			// reads Parametric[0].Trimming.
			if (FaceOfA.Parametric == null)
			{
				// A full rebuild is done when any edge is a Line, so straight edges get curve data
				// before the single face is rebuilt.
				if (a.Edges.Any(e => e.Curve is Line))
					a.Rebuild(new RegenParams(a._rebuildTol, Math.PI / 10.0, null));

				a.RebuildFace(new List<Face> { FaceOfA }, toll);
			}

			if (FaceOfB.Parametric == null)
			{
				if (b.Edges.Any(e => e.Curve is Line))
					b.Rebuild(new RegenParams(b._rebuildTol, Math.PI / 10.0, null));

				b.RebuildFace(new List<Face> { FaceOfB }, toll);
			}

			// Components are added and removed only after the contours match; on mismatch the
			// breps are left as they are, apart from the rebuilds above.
			if (!AreContoursCompatible(FaceOfA, FaceOfB, toll, ref A, remove))
				return false;
			AddAndRemoveBRepComponents(a, b, FaceOfB, A, ref addedVertA);

			return true;
		}

		private static bool AreContoursCompatible(Face a, Face b, double toll, ref Dictionary<int, int> facesEqual, bool remove)
		{
			List<ICurve> otherList = b.Parametric[0].Trimming.ContourList.ToList();
			for (int i = 0; i < a.Parametric[0].Trimming.ContourList.Count; i++)
			{
				var edgesA = new List<ICurve>();
				foreach (TrimCurve tr in a.Parametric[0].Trimming.ContourList[i].GetIndividualCurves())
					edgesA.Add((ICurve)tr.Clone());
				if (otherList.Count == 0)
					return false;
				for (int j = 0; j < otherList.Count; j++)
				{
					var edgesB = new List<ICurve>();
					foreach (TrimCurve tr in otherList[j].GetIndividualCurves())
						edgesB.Add((ICurve)tr.Clone());
					if (!AreCurveLoopsMatching(toll, facesEqual, remove, edgesB, edgesA))
					{
						// A mismatch is tolerated only while other contours of b remain to try; on
						// the first contour of a, or after the last contour of b, it fails the
						// whole comparison.
						if (i != 0 && j != otherList.Count - 1) continue;
						return false;
					}
					// A matched contour of b is removed so it cannot be paired with a second
					// contour of a.
					otherList.RemoveAt(j);
					break;
				}
			}
			return true;
		}

		private static bool AreCurveLoopsMatching(double toll, Dictionary<int, int> facesEqual, bool remove, List<ICurve> a, List<ICurve> b)
		{
			Segment3D segment;

			// Single-curve loops (for example one closed circle each) are compared as whole edges
			// instead of walked curve by curve.
			if (a.Count == 1 && b.Count == 1)
			{
				bool check;
				bool coincide = Utility.CoincidentCheck(((TrimCurve)b[0]).Edge, ((TrimCurve)a[0]).Edge, out check) == 0;
				if (coincide)
				{
					// The first mapping found for an edge index is kept; later matches of the same
					// edge are ignored.
					if (!facesEqual.ContainsKey(a[0].EdgeIndex))
						facesEqual.Add(a[0].EdgeIndex, b[0].EdgeIndex);
					return true;
				}
				return false;
			}

			bool found = false;

			// b is walked forward from its start while a is walked backward from its end, because
			// two faces sharing a boundary run it in opposite directions.
			int ia = 0;
			int ja = a.Count - 1;
			int k = 0;

			while (k < b.Count)
			{
				// current curve of trimcurve array of b
				ICurve tb = ((TrimCurve)b[ia]).Edge;
				// Curves that are straight within toll are replaced by a Line, so a straight NURBS
				// edge compares equal to a real line.
				if (tb is Curve && tb.IsLinear(toll, out segment))
				{
					Line line = new Line(tb.StartPoint, tb.EndPoint);
					tb = line;
				}

				// Until the first match is found, only non-Curve entries of b start the search;
				// once found, each following pair is accepted without a geometric test.
				if (!(tb is Curve) || found)
				{
					// last curve of trimcurve array of a
					ICurve ta = ((TrimCurve)a[ja]).Edge;
					if (ta is Curve && ta.IsLinear(toll, out segment))
					{
						Line line = new Line(ta.StartPoint, ta.EndPoint);
						ta = line;
					}

					// Before the first match, Curve entries of a are skipped backwards; running
					// out at index 0 means there is no starting pair.
					while (ta is Curve && !found)
					{
						if (ja == 0) return false;
						ja--;
						ta = ((TrimCurve)a[ja]).Edge;
						if (ta is Curve && ta.IsLinear(toll, out segment))
						{
							Line line = new Line(ta.StartPoint, ta.EndPoint);
							ta = line;
						}
					}
					if (found || Utility.AreCurvesEqualsOrOpposite(tb, ta, remove, false))
					{
						// Maps the edge index of a to the edge index of b; an existing key is not
						// overwritten.
						if (!facesEqual.ContainsKey(a[ja].EdgeIndex))
							facesEqual.Add(a[ja].EdgeIndex, b[ia].EdgeIndex);

						found = true;
						k++;
						// Both indices wrap around: for a loop of 4, ia goes 3 -> 0 and ja goes 0
						// -> 3.
						ia = (ia + 1) % b.Count;
						ja = ja - 1 >= 0 ? ja - 1 : a.Count - 1;
					}
					else
					{
						if (ja == 0) return false; ja--;
					}
				}
				else
				{
					// Reaching the end of b without a starting candidate means the loops cannot
					// match.
					if (ia == b.Count - 1) return false;
					ia++;
				}
			}

			return true;
		}

		#region Fillet:
		/// <summary>
		/// Method to create a "fillet". Successful execution does not automatically cause the intergenerative tree regeneration.
		/// </summary>
		/// <param name="edge">One of the brep edges</param>
		/// <param name="radius">Size of the fillet</param>
		/// <param name="chainingTolerance">The maximum distance between three-dimensional points used when connecting edges.</param>
		/// <returns>Failure type or success</returns>
		public ssiFailureType Fillet(Edge edge, double radius, double chainingTolerance = 0)
		{
			// Delegates to the index overload, which already sets RegenMode on success; setting it
			// again has no further effect.
			ssiFailureType failureType = Fillet(edge.Curve.EdgeIndex, radius, chainingTolerance);

			if (failureType != ssiFailureType.Success)
				return failureType;

			// RegenMode is changed only on success; failures leave the entity's regeneration state
			// alone.
			RegenMode = regenType.RegenAndCompile;

			return failureType;
		}

		/// <summary>
		/// Method to create a "fillet". Successful execution does not automatically cause the intergenerative tree regeneration.
		/// </summary>
		/// <param name="edgeIndex">Index of the edge to make the fillet on</param>
		/// <param name="radius">Size of the fillet</param>
		/// <param name="chainingTolerance">The maximum distance between three-dimensional points used when connecting edges.</param>
		/// <returns>Failure type or success</returns>
		public ssiFailureType Fillet(int edgeIndex, double radius, double chainingTolerance = 0)
		{
			ssiFailureType failureType = ApplyChamferOrFillet(edgeIndex, radius, false, chainingTolerance);

			if (failureType != ssiFailureType.Success)
				return failureType;

			RegenMode = regenType.RegenAndCompile;

			return failureType;
		}
		#endregion Fillet:


		#region Chamfer:
		/// <summary>
		/// Method to create a "chamfer". Successful execution does not automatically cause the intergenerative tree regeneration.
		/// </summary>
		/// <param name="edge">One of the brep edges</param>
		/// <param name="radius">Size of the chamfer</param>
		/// <param name="chainingTolerance">The maximum distance between three-dimensional points used when connecting edges.</param>
		/// <returns>Failure type or success</returns>
		public ssiFailureType Chamfer(Edge edge, double radius, double chainingTolerance = 0)
		{
			ssiFailureType failureType = Chamfer(edge.Curve.EdgeIndex, radius, chainingTolerance);

			if (failureType != ssiFailureType.Success)
				return failureType;

			RegenMode = regenType.RegenAndCompile;

			return failureType;
		}

		/// <summary>
		/// Method to create a "chamfer". Successful execution does not automatically cause the intergenerative tree regeneration.
		/// </summary>
		/// <param name="edgeIndex">Index of the edge to make the chamfer on</param>
		/// <param name="radius">Size of the chamfer</param>
		/// <param name="chainingTolerance">The maximum distance between three-dimensional points used when connecting edges.</param>
		/// <returns>Failure type or success</returns>
		public ssiFailureType Chamfer(int edgeIndex, double radius, double chainingTolerance = 0)
		{
			ssiFailureType failureType = ApplyChamferOrFillet(edgeIndex, radius, true, chainingTolerance);

			if (failureType != ssiFailureType.Success)
				return failureType;

			RegenMode = regenType.RegenAndCompile;

			return failureType;
		}
		#endregion Chamfer:

		#region PrivateMethodsFillet,Chamfer

		/// <summary>
		/// Makes each curve's EdgeIndex equal to its position in _edges, which later code uses to
		/// find an edge from its curve.
		/// </summary>
		private void UpdateEdgeIndices()
		{
			for (int i = 0; i < _edges.Length; i++)
				_edges[i].Curve.EdgeIndex = i;
		}

		/// <summary>
		/// Executes a fillet (if chamfer=false) or chamfer (if chamfer=true).
		/// </summary>
		/// <param name="i">Index in this.Edges of the edge to "fillet/chamfer"</param>
		/// <param name="radius">Dimension of "fillet/chamfer"</param>
		/// <param name="chamfer">Specifies if "fillet" or "chamfer"</param>
		/// <param name="chainingTolerance">The maximum distance between three-dimensional points used when connecting edges.</param>
		/// <returns>Failure type or success</returns>
		private ssiFailureType ApplyChamferOrFillet(int i, double radius, bool chamfer, double chainingTolerance)
		{
			// -1 is the index given when an edge was not found, and is rejected before any
			// rebuild.
			if (i == -1)
				return ssiFailureType.InvalidFillet;

			List<int> edgeIndices = new List<int>();
			List<bool> edgeReverse = new List<bool>();
			edgeIndices.Add(i);
			edgeReverse.Add(false);

			// The rebuild comes before chaining because chaining reads vertex Parents and curve
			// tangents.
			Rebuild(0,true);

			if (Edges[i].Curve.EdgeIndex == -1)
				UpdateEdgeIndices();

			// A zero tolerance means "use the default distance tolerance".
			if (chainingTolerance == 0)
				chainingTolerance = Utility.DistanceTolerance;

			ExtendEdgeChain(i, edgeIndices, edgeReverse, chainingTolerance, true, true);

			// The chain's open start vertex and open end vertex, taken against each edge's
			// orientation in the chain; equal indices mean the chain is closed.
			int vertexIndex = edgeReverse[0] ? Edges[edgeIndices[0]].EndPointIndex : Edges[edgeIndices[0]].StartPointIndex;
			int vertexIndex2 = edgeReverse[edgeReverse.Count - 1] ? Edges[edgeIndices[edgeReverse.Count - 1]].StartPointIndex : Edges[edgeIndices[edgeReverse.Count - 1]].EndPointIndex;
			bool isLoop = vertexIndex == vertexIndex2;
			if (isLoop)
			{
				//put i as first element of the list
				while (edgeIndices[0] != i)
				{
					int startIndex = edgeIndices[0];
					bool startDir = edgeReverse[0];
					edgeIndices.RemoveAt(0);
					edgeReverse.RemoveAt(0);
					edgeIndices.Add(startIndex);
					edgeReverse.Add(startDir);
				}
			}
			else if (edgeIndices.Last() == i)//the edge is one at the end, turn the array, so it is the first
			{
				// Reversing the order of an open chain also flips the direction of every edge, so
				// all flags are inverted.
				edgeIndices.Reverse();
				edgeReverse.Reverse();
				for (int k = 0; k < edgeReverse.Count; k++)
					edgeReverse[k] = !edgeReverse[k];
			}

			bool isClosingLoop = false;
			if (isLoop)
			{

				Vector3D lastTangent = edgeReverse[0] ? Edges[edgeIndices[0]].Curve.EndTangent : Edges[edgeIndices[0]].Curve.StartTangent;
				Vector3D firstTangent = edgeReverse[edgeReverse.Count - 1] ? Edges[edgeIndices[edgeReverse.Count - 1]].Curve.StartTangent : Edges[edgeIndices[edgeReverse.Count - 1]].Curve.EndTangent;
				// A closed chain counts as closing only when it is also tangent where it meets
				// itself; otherwise its two ends still get end treatment.
				isClosingLoop = isLoop && Vector3D.AreParallel(lastTangent, firstTangent, chainingTolerance);
			}

			// All edges are worked on a clone, and this Brep is replaced only after the whole
			// chain succeeded.
			Brep clone = (Brep)Clone();

			// ShellIndex 0 is the outer shell (Faces); k > 0 refers to Inners[k - 1].
			int shellIndexI = Edges[i].ShellIndex - 1;
			if (shellIndexI == -1)
			{
				for (int k = 0; k < Faces.Length; k++)
					CopyFaceToBeRemoved(Faces[k], clone.Faces[k]);

			}
			else
			{
				for (int k = 0; k < Inners[shellIndexI].Length; k++)
					CopyFaceToBeRemoved(Inners[shellIndexI][k], clone.Inners[shellIndexI][k]);
			}

			#region fillet/chamfer all edges of the chain at same radius.

			for (int j = 0; j < edgeIndices.Count; j++)
			{
				bool startChamfer = false;
				bool endChamfer = false;
				// On a tangent closed loop no edge has an open end, so neither end is extended.
				if (!isLoop || !isClosingLoop)
				{
					startChamfer = edgeReverse[j] ? j == 0 : j == edgeIndices.Count - 1;
					endChamfer = edgeReverse[j] ? j == edgeIndices.Count - 1 : j == 0;
				}

				// Passing null for the last edge tells ProcessEdgeBoundary that no edges of the
				// chain remain.
				ssiFailureType lastFailureType = clone.ProcessEdgeBoundary(edgeIndices[j], radius, chamfer, chainingTolerance, endChamfer, startChamfer, j == edgeIndices.Count - 1 ? null : edgeIndices);
				if (lastFailureType != ssiFailureType.Success)
				{
					// Any failure aborts the whole chain with an exception, so the clone's partial
					// changes are discarded and this Brep is left untouched.
					if (lastFailureType != ssiFailureType.BoundaryProcessingFailed)
						throw new EyeshotException(lastFailureType.ToString() + string.Format(StringLookup.GetString(1159800449), edgeIndices[j]));
					throw new EyeshotException(string.Format(StringLookup.GetString(1159800411), edgeIndices[j]));
				}
			}
			#endregion


			foreach (var face in clone.Faces)
			{
				if (face.needRebuild)
					face.RebuildLoops(null);
				if(face.Parametric!=null)
				{
					foreach (var loop in face.Loops)
					{
						foreach (var edge in loop.Segments)
						{
							// Faces that still refer to a chain edge index are rebuilt, since
							// those edges were replaced during processing.
							if (edgeIndices.Contains(edge.CurveIndex))
							{
								face.RebuildLoops(null);
								break;
							}
						}
						// RebuildLoops may clear Parametric; then the face is handled and the
						// other loops are skipped.
						if (face.Parametric == null) //it's already managed because there wasn't a parametric surface
							break;
					}
				}
			}

			// The steps run in this order: triangles, shell loops, edges, then compaction, before
			// the result is copied into this Brep.
			Addtriangles(clone.Vertices, clone.Edges, clone.Faces, clone.Inners, true);
			clone.RebuildShellLoops();
			clone.RebuildEdges(true);
			clone.CompactTopology(null, null, 0, null);
			RemoveAndAddEntities(clone.Vertices, clone.Edges, clone.Faces, clone.Inners);

			return ssiFailureType.Success;
		}

		/// <summary>
		/// Adds to the chain the edges that continue the edge with edgeIndex index with parallel tangents.
		/// </summary>
		/// <param name="edgeIndex">Index of the edge to continue</param>
		/// <param name="edgeIndices">Indices of the chained edges</param>
		/// <param name="edgeReverse">Orientation of each chained edge</param>
		/// <param name="chainingTolerance">The maximum distance between three-dimensional points used when connecting edges.</param>
		/// <param name="searchAtStart">Indicates if the chaining has to proceed from the start vertex of the edge</param>
		/// <param name="searchAtEnd">Indicates if the chaining has to proceed from the end vertex of the edge</param>
		private void ExtendEdgeChain(int edgeIndex, List<int> edgeIndices, List<bool> edgeReverse, double chainingTolerance, bool searchAtStart, bool searchAtEnd)
		{
			if (searchAtEnd)
			{
				int refVertIndex = Edges[edgeIndex].EndPointIndex;
				int[] connectedEdges = ((Vertex)Vertices[refVertIndex]).Parents;
				Vector3D lastTangent = Edges[edgeIndex].Curve.EndTangent;

				foreach (var connectedEdgeIndex in connectedEdges)
				{
					if (connectedEdgeIndex == edgeIndex)
						continue;

					// The connected edge counts as reversed when it starts at the shared vertex;
					// its start tangent is compared then, so tangents at the joint are comparable.
					bool connectedEdgeReverse = Edges[connectedEdgeIndex].StartPointIndex == refVertIndex;
					var connectedEdgeTangent = connectedEdgeReverse ? Edges[connectedEdgeIndex].Curve.StartTangent : Edges[connectedEdgeIndex].Curve.EndTangent;

					if (Vector3D.AreParallel(lastTangent, connectedEdgeTangent, chainingTolerance))
					{
						bool connectedConvex, currentConvex;
						// Chaining stops at the first tangent neighbour whose convexity is unknown
						// or differs, so convex and concave edges are never chained.
						if (!TryGetEdgeConvexity(connectedEdgeIndex, _rebuildTol, out connectedConvex) || !TryGetEdgeConvexity(edgeIndex, _rebuildTol, out currentConvex) || connectedConvex != currentConvex)
							break;

						// Position of the current edge in the chain; its neighbours on both sides
						// (wrapping) are checked so a closed loop stops instead of recursing
						// forever.
						int connectedEdgeIndexOfit = edgeIndices.FindIndex(it => it == edgeIndex);
						int indexNext = (connectedEdgeIndexOfit + 1) % edgeIndices.Count;
						int indexPrev = (edgeIndices.Count + connectedEdgeIndexOfit-1) % edgeIndices.Count;
						//check if it's already inside to avoid infinite loop:

						if (edgeIndices[indexNext] == connectedEdgeIndex || edgeIndices[indexPrev] == connectedEdgeIndex)
						{
							break;
						}

						// An edge grown from the chain's last element is appended; otherwise it is
						// prepended, keeping the list in walking order.
						if (connectedEdgeIndexOfit == edgeIndices.Count - 1) //add last
						{
							edgeIndices.Insert(connectedEdgeIndexOfit + 1, connectedEdgeIndex);
							edgeReverse.Insert(connectedEdgeIndexOfit + 1, !connectedEdgeReverse);
						}
						else //add at start position
						{
							edgeIndices.Insert(0, connectedEdgeIndex);
							edgeReverse.Insert(0, connectedEdgeReverse);
						}

						// The search goes on only from the far vertex of the added edge, away from
						// the vertex just joined.
						ExtendEdgeChain(connectedEdgeIndex, edgeIndices, edgeReverse, chainingTolerance, !connectedEdgeReverse, connectedEdgeReverse);

						break;
					}
				}
			}

			if (!searchAtStart)
				return;

			int refVertIndex2 = Edges[edgeIndex].StartPointIndex;
			int[] connectedEdges2 = ((Vertex)Vertices[refVertIndex2]).Parents;
			Vector3D lastTangent2 = Edges[edgeIndex].Curve.StartTangent;

			foreach (var connectedEdgeIndex in connectedEdges2)
			{
				if (connectedEdgeIndex == edgeIndex)
					continue;

				bool connectedEdgeReverse = Edges[connectedEdgeIndex].StartPointIndex == refVertIndex2;
				var connectedEdgeTangent = connectedEdgeReverse ? Edges[connectedEdgeIndex].Curve.StartTangent : Edges[connectedEdgeIndex].Curve.EndTangent;

				if (Vector3D.AreParallel(lastTangent2, connectedEdgeTangent, chainingTolerance))
				{
					bool connectedConvex;
					// Here the convexity result is ignored; a failed query leaves the value false,
					// so two unknowns count as equal.
					TryGetEdgeConvexity(connectedEdgeIndex, _rebuildTol, out connectedConvex);
					bool currentConvex;
					TryGetEdgeConvexity(edgeIndex, _rebuildTol, out currentConvex);
					if (connectedConvex != currentConvex)
						break;

					int connectedEdgeIndexOfit = edgeIndices.FindIndex(it => it == edgeIndex);
					int indexNext = (connectedEdgeIndexOfit + 1) % edgeIndices.Count;
					int indexPrev = (edgeIndices.Count + connectedEdgeIndexOfit - 1) % edgeIndices.Count;
					//check if it's already inside to avoid infinite loop:
					if (edgeIndices[indexNext] == connectedEdgeIndex || edgeIndices[indexPrev] == connectedEdgeIndex)
					{
						break;
					}

					// With a single edge the start side is always prepended, so the end side
					// (searched first) stays at the back.
					if (edgeIndices.Count > 1 && connectedEdgeIndexOfit == edgeIndices.Count - 1) //add last
					{
						edgeIndices.Insert(connectedEdgeIndexOfit + 1, connectedEdgeIndex);
						edgeReverse.Insert(connectedEdgeIndexOfit + 1, !connectedEdgeReverse);
					}
					else //add at start position
					{
						edgeIndices.Insert(0, connectedEdgeIndex);
						edgeReverse.Insert(0, connectedEdgeReverse);
					}

					ExtendEdgeChain(connectedEdgeIndex, edgeIndices, edgeReverse, chainingTolerance, !connectedEdgeReverse, connectedEdgeReverse);

					// Returns after the first tangent neighbour, so branching vertices take only
					// one continuation.
					return;
				}
			}
		}

		/// <summary>
		/// Cuts a single edge.
		/// </summary>
		/// <param name="edgeIndex">Edge index</param>
		/// <param name="radius">Size of the fillet or of the chamfer</param>
		/// <param name="bevel">If true perform a bevel (chamfer), if false a fillet</param>
		/// <param name="chainingTolerance">The maximum distance between three-dimensional points used when connecting edges.</param>
		/// <param name="startExtension">Specifies whether this operation can extend tangent surfaces normally involved in the trim operation</param>
		/// <param name="endExtension">Specifies whether this operation can extend tangent surfaces normally involved in the trim operation</param>
		/// <param name="processingEdgeIndices">This is the edgeIndices list and indicates the edges that will be chamfered or fillet after. Null for the last edge of the chain.</param>
		/// <returns></returns>
		private ssiFailureType ProcessEdgeBoundary(int edgeIndex, double radius, bool bevel, double chainingTolerance, bool startExtension, bool endExtension, List<int> processingEdgeIndices)
		{
			bool curveOnUface;

			Edge edgeToFilletOrChamfer = _edges[edgeIndex];
			edgeToFilletOrChamfer.Curve.EdgeIndex = edgeIndex;

			// Intersection tolerance is a tenth of the rebuild tolerance; the second tolerance
			// grows with edge length, e.g. _rebuildTol 0.01 and length 50 give 0.001 / 100 * 50 =
			// 0.0005.
			double tolIntersection = _rebuildTol / 10; //tolerance for intersection
			double tolIntersection2 = (tolIntersection / 100) * edgeToFilletOrChamfer.Curve.Length();//tolerance second step of surface intersections

			if (!GetSurfacesIndex(edgeToFilletOrChamfer, tolIntersection, out curveOnUface))
			{
				return ssiFailureType.InvalidFillet;
			}

			Surface[] faceSurfaces1 = null;
			Surface[] faceSurfaces2 = null;
			int indexSurf1 = -1, indexSurf2 = -1;
			// When the edge lies on the U direction the two surface sets are swapped, so surface 1
			// and surface 2 keep a fixed role below.
			if (!curveOnUface && !GetSurfaces(edgeToFilletOrChamfer, out faceSurfaces1, out faceSurfaces2, out indexSurf1, out indexSurf2) || curveOnUface && !GetSurfaces(edgeToFilletOrChamfer, out faceSurfaces2, out faceSurfaces1, out indexSurf2, out indexSurf1))
				return ssiFailureType.UnknownFailure;

			//get edges connected with the vertices of the edge
			var edgesIndexConnectedA = ((Vertex)Vertices[edgeToFilletOrChamfer.StartPointIndex]).Parents.Where(edge => Edges[edge].Parents.Contains(indexSurf1) || Edges[edge].Parents.Contains(indexSurf2)).Distinct().ToArray();
			var edgesIndexConnectedB = ((Vertex)Vertices[edgeToFilletOrChamfer.EndPointIndex]).Parents.Where(edge => Edges[edge].Parents.Contains(indexSurf1) || Edges[edge].Parents.Contains(indexSurf2)).Distinct().ToArray();

			// Faces touching the edge's end vertices other than the two faces being blended; those
			// at the end already listed for the start are excluded from the end list.
			var facesIndexToAddNecessarilyA = edgesIndexConnectedA.Select(edge => Edges[edge].Parents.Where(face => face != indexSurf1 && face != indexSurf2)).SelectMany(faces => faces).Distinct().ToArray();
			var facesIndexToAddNecessarilyB = edgesIndexConnectedB.Select(edge => Edges[edge].Parents.Where(face => face != indexSurf1 && face != indexSurf2)).SelectMany(faces => faces).Except(facesIndexToAddNecessarilyA).Distinct().ToArray();

			var tangentA = new bool[facesIndexToAddNecessarilyA.Length];
			var tangentB = new bool[facesIndexToAddNecessarilyB.Length];

			// End faces are processed only when extension is enabled at that end and there is at
			// least one such face.
			bool doTangenceA = startExtension && facesIndexToAddNecessarilyA.Length > 0;
			bool doTangenceB = endExtension && facesIndexToAddNecessarilyB.Length > 0;

			var shellIndex = edgeToFilletOrChamfer.ShellIndex;
			var currentBoundaryFaces = shellIndex == 0 ? Faces : Inners[shellIndex - 1];

			int loopIndex1 = GetLoopIndex(edgeIndex, currentBoundaryFaces[indexSurf1]);
			int loopIndex2 = GetLoopIndex(edgeIndex, currentBoundaryFaces[indexSurf2]);
			bool designEdgeInverted;
			GetEdgeOrientation(edgeIndex, currentBoundaryFaces[indexSurf1], currentBoundaryFaces[indexSurf2], loopIndex1, loopIndex2, out designEdgeInverted);

			bool forJoinAndTangent = false;
			bool forJoinAndTangentB = false;
			// tangent plane A
			if (startExtension)
				forJoinAndTangent = GetIntersectionSurfacesAndTangentArray(facesIndexToAddNecessarilyA, edgesIndexConnectedA, currentBoundaryFaces, designEdgeInverted, tolIntersection, tangentA);

			// tangent plane B
			if (endExtension)
				forJoinAndTangentB = GetIntersectionSurfacesAndTangentArray(facesIndexToAddNecessarilyB, edgesIndexConnectedB, currentBoundaryFaces, designEdgeInverted, tolIntersection, tangentB);

			Surface.SurfaceSplitState[] pm1, pm2;
			Surface.JoinSurfaces(faceSurfaces1, faceSurfaces2, designEdgeInverted, designEdgeInverted, out pm1, out pm2);

			List<Surface> off1, off2;
			Surface.GetOffsetSurfaces(pm1, pm2, out off1, out off2);

			int indexC1, indexC2;
			Surface.Parameters parameters;
			List<SurfaceLink> boundariesToMap = CreateTmpBoundaryList(edgeToFilletOrChamfer, off1, off2, chainingTolerance, curveOnUface, designEdgeInverted, radius, bevel, out indexC1, out indexC2, out parameters);

			Surface[] surfM1, offSurfaceC1, offSurfaceC2;
			bool changeOrder1, changeOrder2;
			ssiFailureType failureType = Surface.Surfacing(pm1, pm2, boundariesToMap, radius, radius, Surface.SurfaceOptions.None, bevel, tolIntersection2, true, true, true, false, startExtension, endExtension, indexC1, indexC2, out surfM1, out offSurfaceC1, out offSurfaceC2, out changeOrder1, out changeOrder2);

			// BoundaryProcessingFailed still goes on when a surface was produced; an empty result
			// returns the failure as is.
			if (failureType != ssiFailureType.Success && failureType != ssiFailureType.BoundaryProcessingFailed)
				return failureType;
			if (surfM1.Length == 0)
				return failureType;

			failureType = ssiFailureType.Success;
			Surface newSurf = surfM1[0];

			var newSurfCCi = newSurf.Trimming.ContourList[0].GetIndividualCurves();

			Dictionary<int, int> facesToTrim = new Dictionary<int, int>();
			// The blend surface is reversed in U when the edge is not inverted, so its trim curves
			// line up with faces 1 and 2.
			if (!designEdgeInverted)
				newSurf.ReverseU();
			facesToTrim.Add(newSurfCCi[indexC2].EdgeIndex, indexSurf2);
			facesToTrim.Add(newSurfCCi[indexC1].EdgeIndex, indexSurf1);

			// Trim curves without a valid index or not coming from a boolean intersection get -2,
			// which BuildTrimmedFace reads as "don't link to an old face".
			for (int p = newSurfCCi.Length - 1; p >= 0; p--)
			{
				if (((TrimCurve)newSurfCCi[p]).EdgeIndex == -1 || !((TrimCurve)newSurfCCi[p]).FromBooleanIntersection)
					((TrimCurve)newSurfCCi[p]).EdgeIndex = -2;
			}
			
			if (doTangenceA)
				failureType = ProcessSharedFaces(facesIndexToAddNecessarilyA, currentBoundaryFaces, indexSurf1, indexSurf2, tangentA, newSurf, tolIntersection2, designEdgeInverted, facesToTrim);

			if (doTangenceB)
				failureType = ProcessSharedFaces(facesIndexToAddNecessarilyB, currentBoundaryFaces, indexSurf1, indexSurf2, tangentB, newSurf, tolIntersection2, !designEdgeInverted, facesToTrim);

			if ((failureType != ssiFailureType.BoundaryProcessingFailed)&&(failureType != ssiFailureType.Success))
				return failureType;

			var newVertices = Vertices.ToList();
			var newEdges = Edges.ToList();
			var newFaces = currentBoundaryFaces.ToList();

			List<int> indBrep1 = new List<int>(2);
			List<int> processedEdges = new List<int>(1);

			// Redefinition of the shared edge
			if (changeOrder1)
			{
				ChangeEdgeOfNewFace((TrimCurve)newSurfCCi[indexC1], newFaces, indexSurf1, newEdges, edgeIndex, tolIntersection, facesToTrim, processedEdges);
			}
			else
				newFaces[indexSurf1].needRebuild = true;

			if (changeOrder2)
			{
				ChangeEdgeOfNewFace((TrimCurve)newSurfCCi[indexC2], newFaces, indexSurf2, newEdges, edgeIndex, tolIntersection, facesToTrim, processedEdges);
			}
			else
				newFaces[indexSurf2].needRebuild = true;

			Surface oldNewSurf = newSurf;
			Translation_toBrep(edgeToFilletOrChamfer, startExtension, forJoinAndTangent, endExtension, forJoinAndTangentB, newVertices, edgeIndex, indBrep1);

			// The original edge slot is set to null rather than removed, so other indices stay
			// valid until CompactTopology.
			newEdges[edgeIndex] = null;
			processedEdges.Add(edgeIndex);
		
			BuildTrimmedFace(oldNewSurf, newVertices, newEdges, newFaces, tolIntersection, indBrep1, processedEdges, facesToTrim, processingEdgeIndices, edgeIndex);
			
			
			// Extended end faces are regrown to their new trim loops so their surfaces cover the
			// blend boundary.
			if (startExtension && forJoinAndTangent)
			{
				foreach (var i in facesIndexToAddNecessarilyA)
				{
					if (newFaces[i].needRebuild)
					{
						var boundaryCurves = newFaces[i].GetOrientedTrimLoops(newEdges);
						newFaces[i].Surface = newFaces[i].Surface.GetExtended(boundaryCurves);
					}
				}
			}

            if (endExtension && forJoinAndTangentB)
            {
                foreach (var i in facesIndexToAddNecessarilyB)
                {
                    if (newFaces[i].needRebuild)
                    {
                        var boundaryCurves = newFaces[i].GetOrientedTrimLoops(newEdges);
                        newFaces[i].Surface = newFaces[i].Surface.GetExtended(boundaryCurves);
                    }
                }
            }

            // The new arrays replace only the shell that held the edge; other shells keep their
            // arrays.
            _vertices = newVertices.ToArray();
            _edges = newEdges.ToArray();
            if (shellIndex == 0)
                _faces = newFaces.ToArray();
            else
                _inners[shellIndex - 1] = newFaces.ToArray();

            Addtriangles(_vertices, _edges, _faces, _inners, true);
            RebuildShellLoops();
            RebuildEdges(true);
			CompactTopology(null, null, 0, null);
			return failureType;
		}

		private ssiFailureType ProcessSharedFaces(int[] facesIndexToAddNecessarilyA, Face[] currentBoundaryFaces, int indexSurf1, int indexSurf2, bool[] tangentsContainer, Surface newSurface, double toll, bool revert, Dictionary<int, int> facesToTrim)
		{
			int i;
			// UnknownFailure is returned when every face is skipped; otherwise the last result
			// other than UnknownFailure is kept.
			ssiFailureType failureType = ssiFailureType.UnknownFailure;

			for (int j = 0; j < facesIndexToAddNecessarilyA.Length; j++)
			{
				i = facesIndexToAddNecessarilyA[j];

				Face.tangentType type;
				// Faces parallel or tangent to either blended face need no trim by the new
				// surface.
				if (currentBoundaryFaces[indexSurf1].AreParallel(currentBoundaryFaces[i], out type, false) || currentBoundaryFaces[indexSurf1].GetTangentType(currentBoundaryFaces[i]) != Solid.ssiTangentAlongCurveType.None)
					continue;

				if (currentBoundaryFaces[indexSurf2].AreParallel(currentBoundaryFaces[i], out type, false) || currentBoundaryFaces[indexSurf2].GetTangentType(currentBoundaryFaces[i]) != Solid.ssiTangentAlongCurveType.None)
					continue;

				bool tangentA = !tangentsContainer[j];
				ssiFailureType failure = TrimFaceUsingOtherSurface(currentBoundaryFaces[i].Parametric[0], newSurface, toll, tangentA, revert, facesToTrim,i);

				if (failure != ssiFailureType.UnknownFailure)
				{
					failureType = failure;
				}
			}
			return failureType;
		}

		private static void BuildTrimmedFace(Surface surface, List<Point3D> newVertices, List<Edge> newEdges, List<Face> newFaces, double toll, List<int> indBrep1, List<int> processedEdges, Dictionary<int,int> facesToTrim,List<int> processingEdgeIndices,int toRemoved)
		{
			var curves = surface.Trimming.ContourList[0].GetIndividualCurves().ToList();

			// Trim curves shorter than toll are dropped, so degenerate slivers create no edges.
			for (int i = curves.Count - 1; i >= 0; i--)
			{
				if (((TrimCurve)curves[i]).Edge.Length() < toll)
				{
					curves.RemoveAt(i);
				}
			}

			Loop trimming = new Loop(new OrientedEdge[curves.Count]);

			List<Tuple<int, int>> facesToTrimInBrep2First = new List<Tuple<int, int>>();

			// the face's loop
			for (int i = 0; i < curves.Count; i++)
			{
				var curveNurbs = ((TrimCurve)curves[i]).Edge;

				int edgeIndex;
				int idxToReturn = AddEdgeBetweenVertices(curveNurbs, newVertices, newEdges, newFaces, toll, indBrep1, processedEdges, out edgeIndex);

				#region  refine the old boundary Faces

				// Intersection curves are shared with the old face they came from, found through
				// facesToTrim.
				if (curves[i].FromBooleanIntersection)
				{
					int newGlobalEdgeIndex = facesToTrim[curves[i].EdgeIndex];

					if (newFaces[newGlobalEdgeIndex] != null && CanShareCurveWithFace(newFaces, newGlobalEdgeIndex, toRemoved, edgeIndex, toll, newEdges, newVertices, processingEdgeIndices, processedEdges, facesToTrimInBrep2First))
					{
						newEdges[edgeIndex].Parents[1] = newGlobalEdgeIndex;
						Dictionary<int, int> indeces = new Dictionary<int, int>(1);
						indeces.Add(curves[i].EdgeIndex, edgeIndex);
						newFaces[newGlobalEdgeIndex].ShareCompleteCurves(indeces, toll, true);
					}
				}
				else
				{
					bool removeanyway = curves[i].EdgeIndex == -2;

					// Other curves are queued and linked only after the whole loop is built; each
					// face/edge pair is queued once.
					if (curves[i].EdgeIndex != -1 && !removeanyway && facesToTrim[curves[i].EdgeIndex] != -1)
					{
						Tuple<int, int> toAdd = new Tuple<int, int>(facesToTrim[curves[i].EdgeIndex], edgeIndex);

						if (!facesToTrimInBrep2First.Exists(el => el.Item1 == toAdd.Item1 && el.Item2 == toAdd.Item2))
							facesToTrimInBrep2First.Add(toAdd);
					}

				}

				#endregion refine the old boundary

				// An edge reused from an existing one (index below the old count) is always taken
				// as opposite; a newly appended edge is opposite only when its stored curve starts
				// with the same tangent as the trim curve.
				bool oppositeDir = newEdges.Count != idxToReturn || Vector3D.AreCoincident(newEdges[edgeIndex].Curve.StartTangent, curveNurbs.StartTangent);
				curves[i].EdgeIndex = edgeIndex;
				trimming.Segments[i] = new OrientedEdge(edgeIndex, oppositeDir);
			}
			
			foreach (Tuple<int, int> vt in facesToTrimInBrep2First)
			{
				// if this previous shared edge has yet this assignment
				for (int j = 0; j < newFaces[vt.Item1].Loops.Length; j++)
				{
					// The queued edge is assigned to the face only when it coincides with one of
					// that face's loops within toll / 100.
					if (!newFaces[vt.Item1].IsCoincident(newEdges, newVertices, j, vt.Item2, toll / 100))
						continue;

					newEdges[vt.Item2].Parents[1] = vt.Item1;

					newFaces[vt.Item1].needRebuild = true;

					break;
				}
			}

			Surface newSurfaceUntrimmed = (Surface)surface.Clone();
			newSurfaceUntrimmed.Untrim();
			AnalyticSurf as3 = newSurfaceUntrimmed.ToAnalytic();

			// The new face goes at the end of the face list, so its index equals the count before
			// Add.
			as3.Index = newFaces.Count;

			Face newFace = new Face(as3, trimming, true);
			newFace.RebuildLoops(new Surface[] { surface });
			newFace.needRebuild = false;
			newFaces.Add(newFace);
		}

		/// <summary>
		/// Appends the vertices and the edge of the given curve, linking them to the face that is going to be added.
		/// </summary>
		/// <returns>The number of edges before the insertion</returns>
		private static int AddEdgeBetweenVertices(ICurve curveNurbs, List<Point3D> newVertices, List<Edge> newEdges, List<Face> newFaces, double toll, List<int> indBrep1, List<int> processedEdges, out int edgeIndex)
		{
			// VertexInsertion
			int idx0 = AppendIfNotCoincident(new Vertex(curveNurbs.StartPoint.X, curveNurbs.StartPoint.Y, curveNurbs.StartPoint.Z), newVertices, toll, ref indBrep1);
			// The first visit of a vertex clears its Parents, so the parent edges get rebuilt from
			// the new edges only.
			if (!((Vertex)newVertices[idx0]).Visited)
			{
				((Vertex)newVertices[idx0]).Visited = true;
				((Vertex)newVertices[idx0]).Parents = null;
			}

			int idx1 = AppendIfNotCoincident(new Vertex(curveNurbs.EndPoint.X, curveNurbs.EndPoint.Y, curveNurbs.EndPoint.Z), newVertices, toll, ref indBrep1);
			if (!((Vertex)newVertices[idx1]).Visited)
			{
				((Vertex)newVertices[idx1]).Visited = true;
				((Vertex)newVertices[idx1]).Parents = null;
			}

			#region EdgeInsertion

			Edge newEdge = new Edge(curveNurbs, idx0, idx1);
			// The count before insertion lets the caller tell a reused edge from a new one.
			int idxToReturn = newEdges.Count;
			edgeIndex = AppendIfNotCoincident(newEdge, newEdges, processedEdges);
			newEdges[edgeIndex].Curve.EdgeIndex = edgeIndex;

			// A new edge gets this face as first parent; a reused edge gets this face as its
			// second parent.
			if (newEdges[edgeIndex].Parents == null)
			{
				newEdges[edgeIndex].Parents = new int[2];
				newEdges[edgeIndex].Parents[0] = newFaces.Count;
			}
			else // we have this edge shared by other faces
			{
				Array.Resize(ref newEdges[edgeIndex].Parents, 2);
				newEdges[edgeIndex].Parents[1] = newFaces.Count;
			}

			//append edges to parents
			int[] a = ((Vertex)newVertices[idx0]).Parents;
			if (a == null)
				((Vertex)newVertices[idx0]).Parents = new int[] { edgeIndex };
			else
			{
				Array.Resize(ref a, a.Length + 1);
				a[a.Length - 1] = edgeIndex;
				((Vertex)newVertices[idx0]).Parents = a;
			}

			// A closed curve starts and ends at the same vertex, so the edge is added to its
			// parents only once.
			if (idx1 != idx0)
			{
				a = ((Vertex)newVertices[idx1]).Parents;
				if (a == null)
					((Vertex)newVertices[idx1]).Parents = new int[] { edgeIndex };
				else
				{
					Array.Resize(ref a, a.Length + 1);
					a[a.Length - 1] = edgeIndex;
					((Vertex)newVertices[idx1]).Parents = a;
				}
			}

			#endregion EdgeInsertion

			return idxToReturn;
		}
		#endregion PrivateMethodsFillet,Chamfer
	}
}
