/*
 * Rebuilds B-rep topology after surface-surface intersection trimming. ScanEdgeFailures picks
 * faces that overlap two given faces and passes each one's surface to ResolveTrimmedSurface. That
 * method clips or enlarges a copy of the surface, intersects and trims the target against it, and
 * gives new edge indices to fresh trim curves through edgeMap. BuildTrimmedFace turns the trimmed
 * surface's first contour into vertices and edges with AddEdgeBetweenVertices. It splices
 * intersection edges into neighbour faces with ConnectFaceEdgeTrims, then inserts deferred edges
 * into neighbour loops and appends the new face. The helpers share the vertex, edge and face
 * lists, null removed entries in place, and append the freed indices to freeVertices or freeEdges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Graphics;
using devDept.Serialization;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// Entries of faceIndices and senses are matched by position. The result is the status of
		/// the last ResolveTrimmedSurface call that did not return UnknownFailure, including
		/// Success. If no face qualifies, or every call returns UnknownFailure, the result stays
		/// UnknownFailure.
		/// </summary>
		private ssiFailureType ScanEdgeFailures(int[] faceIndices, Brep.Face[] faces, int firstFace, int secondFace, bool[] senses, Surface surface, double tolerance, bool atStart, Dictionary<int, int> edgeMap)
		{
			ssiFailureType result = ssiFailureType.UnknownFailure;
			for (int j = 0; j < faceIndices.Length; j++)
			{
				int faceIndex = faceIndices[j];
				Brep.Face.FaceRelation relation;
				// A face is processed only when TryGetCoincidentType yields false for both
				// firstFace and secondFace and GetCoincidenceType reports Overlap for both.
				if (!faces[firstFace].TryGetCoincidentType(faces[faceIndex], out relation, false) && faces[firstFace].GetCoincidenceType(faces[faceIndex]) == Brep.Face.FaceRelation.Overlap && !faces[secondFace].TryGetCoincidentType(faces[faceIndex], out relation, false) && faces[secondFace].GetCoincidenceType(faces[faceIndex]) == Brep.Face.FaceRelation.Overlap)
				{
					// A true sense means no flip is passed to the intersection.
					bool flip = !senses[j];
					ssiFailureType failure = Brep.ResolveTrimmedSurface(faces[faceIndex].Parametric[0], surface, tolerance, flip, atStart, edgeMap, faceIndex);
					if (failure != ssiFailureType.UnknownFailure)
					{
						result = failure;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Appends exactly one face to faces; its index is faces.Count at entry, which
		/// AddEdgeBetweenVertices already records as the edge parent before the face exists.
		/// </summary>
		private static void BuildTrimmedFace(Surface trimmedSurface, List<Point3D> vertices, List<Brep.Edge> edges, List<Brep.Face> faces, double tolerance, List<int> freeVertices, List<int> freeEdges, Dictionary<int, int> edgeFaceMap, List<int> lockedEdges, int replacedEdge, bool keepSphereSense)
		{
			// Only the first contour of the trimming is turned into a loop.
			List<ICurve> trims = trimmedSurface.Trimming.ContourList[0].GetIndividualCurves().ToList<ICurve>();
			// Iterates backwards so RemoveAt does not shift trims not yet visited; trims whose 3D
			// edge is shorter than tolerance are dropped.
			for (int index = trims.Count - 1; index >= 0; index--)
			{
				if (((TrimCurve)trims[index]).Edge.Length() < tolerance)
				{
					if (edgeFaceMap.ContainsKey(trims[index].EdgeIndex))
					{
						faces[edgeFaceMap[trims[index].EdgeIndex]].RemoveCurveSegments(replacedEdge);
					}
					trims.RemoveAt(index);
				}
			}
			int edgeIndex = 0;
			// Face/edge pairs whose loop insertion must wait until every edge of the new face
			// exists; duplicates are rejected before each Add.
			List<Tuple<int, int>> pendingPairs = new List<Tuple<int, int>>();
			// One oriented edge per surviving trim, kept in contour order.
			Brep.Loop loop = new Brep.Loop(new Brep.OrientedEdge[trims.Count]);
			for (int i = 0; i < trims.Count; i++)
			{
				ICurve edgeCurve = ((TrimCurve)trims[i]).Edge;
				// previousCount is edges.Count before the call; it is compared later to tell a
				// reused edge from an appended one.
				int previousCount = Brep.AddEdgeBetweenVertices(edgeCurve, vertices, edges, faces, tolerance, freeVertices, freeEdges, out edgeIndex);
				if (!trims[i].FromBooleanIntersection)
				{
					// An EdgeIndex of -1 means no prior edge and -2 is treated as open; only trims
					// whose prior edge maps to a real face (not -1) queue a pair.
					bool isOpen = (trims[i].EdgeIndex == -2 ? true : false);
					if (trims[i].EdgeIndex != -1 && !isOpen && edgeFaceMap.ContainsKey(trims[i].EdgeIndex) && edgeFaceMap[trims[i].EdgeIndex] != -1)
					{
						Tuple<int, int> edgePair = new Tuple<int, int>(edgeFaceMap[trims[i].EdgeIndex], edgeIndex);
						if (!pendingPairs.Exists((Tuple<int, int> t) => t.Item1 == edgePair.Item1 && t.Item2 == edgePair.Item2))
						{
							pendingPairs.Add(edgePair);
						}
					}
				}
				else
				{
					// For boolean-intersection trims, the trim's EdgeIndex must be a key of
					// edgeFaceMap, or the Dictionary indexer throws.
					int neighbourFace = edgeFaceMap[trims[i].EdgeIndex];
					if (faces[neighbourFace] != null && Brep.ConnectFaceEdgeTrims(faces, neighbourFace, replacedEdge, edgeIndex, tolerance, edges, vertices, lockedEdges, freeEdges, pendingPairs))
					{
						// After a successful splice, the neighbour becomes the second parent and
						// its trim curves are renumbered from the old index to the new edge.
						edges[edgeIndex].Parents[1] = neighbourFace;
						Dictionary<int, int> remap = new Dictionary<int, int>(1)
                        {
                            { trims[i].EdgeIndex, edgeIndex }
                        };
						faces[neighbourFace].RemapTrimEdgeIndices(remap, tolerance, true);
					}
				}
				// Reversal is only possible when edges.Count did not grow, meaning an existing
				// edge was returned. Its start tangent is then compared with this trim's. For
				// example, an edge stored from the neighbour running the other way gives a
				// mismatch, so the segment's sense is false.
				bool reversed = (previousCount != edges.Count ? false : !Vector3D.AreCoincident(edges[edgeIndex].Curve.StartTangent, edgeCurve.StartTangent));
				trims[i].EdgeIndex = edgeIndex;
				loop.Segments[i] = new Brep.OrientedEdge(edgeIndex, !reversed);
			}
			// Deferred insertions try each loop of the target face with a tighter tolerance
			// (tolerance / 100). The first loop that accepts the edge sets its second parent and
			// flags the face's trimming as modified.
			foreach (Tuple<int, int> pair in pendingPairs)
			{
				for (int loopIndex = 0; loopIndex < faces[pair.Item1].Loops.Length; loopIndex++)
				{
					if (faces[pair.Item1].TryInsertEdgeIntoLoop(edges, vertices, loopIndex, pair.Item2, tolerance / 100))
					{
						edges[pair.Item2].Parents[1] = pair.Item1;
						faces[pair.Item1].TrimmingModified = true;
						break;
					}
				}
			}
			// The face geometry comes from an untrimmed clone converted to an analytic surface,
			// while the trimmed original is kept as the parametric form. TrimmingModified is
			// cleared because the trims were just built.
			Surface surface = (Surface)trimmedSurface.Clone();
			surface.Untrim();
			AnalyticSurf analyticSurf = surface.ToAnalyticSurf();
			Brep.Face face = new Brep.Face(analyticSurf, loop, true);
			// Spherical faces get Sense false unless keepSphereSense is set.
			if (!keepSphereSense && analyticSurf is SphericalSurf)
			{
				face.Sense = false;
			}
			face.SetParametric(new Surface[] { trimmedSurface });
			face.TrimmingModified = false;
			faces.Add(face);
		}

		/// <summary>
		/// Finds or adds both end vertices and the edge, records faces.Count as an edge parent, and
		/// appends the edge to each end vertex's parent list. Returns the edge count before the
		/// edge was added.
		/// </summary>
		private static int AddEdgeBetweenVertices(ICurve curve, List<Point3D> vertices, List<Brep.Edge> edges, List<Brep.Face> faces, double tolerance, List<int> freeVertices, List<int> freeEdges, out int edgeIndex)
		{
			int startIndex = Brep.FindOrAddVertex(new Brep.Vertex(curve.StartPoint.X, curve.StartPoint.Y, curve.StartPoint.Z), vertices, tolerance, ref freeVertices);
			// The first time a vertex is touched in this pass, it is marked Visited and its
			// Parents are cleared, so only edges linked afterwards remain.
			if (!((Brep.Vertex)vertices[startIndex]).Visited)
			{
				((Brep.Vertex)vertices[startIndex]).Visited = true;
				((Brep.Vertex)vertices[startIndex]).Parents = null;
			}
			int endIndex = Brep.FindOrAddVertex(new Brep.Vertex(curve.EndPoint.X, curve.EndPoint.Y, curve.EndPoint.Z), vertices, tolerance, ref freeVertices);
			if (!((Brep.Vertex)vertices[endIndex]).Visited)
			{
				((Brep.Vertex)vertices[endIndex]).Visited = true;
				((Brep.Vertex)vertices[endIndex]).Parents = null;
			}
			Brep.Edge edge = new Brep.Edge(curve, startIndex, endIndex);
			int count = edges.Count;
			edgeIndex = Brep.FindOrAddEdge(edge, edges, null, freeEdges);
			edges[edgeIndex].Curve.EdgeIndex = edgeIndex;
			// A reused edge keeps its first parent and gets the new face in slot 1. For example,
			// Parents {3} becomes {3, faces.Count}. A new edge gets a two-slot array with the face
			// in slot 0.
			if (edges[edgeIndex].Parents != null)
			{
				Array.Resize<int>(ref edges[edgeIndex].Parents, 2);
				edges[edgeIndex].Parents[1] = faces.Count;
			}
			else
			{
				edges[edgeIndex].Parents = new int[2];
				edges[edgeIndex].Parents[0] = faces.Count;
			}
			// Array.Resize produces a new array, so the result must be assigned back to the
			// vertex; no duplicate check is made here.
			int[] parents = ((Brep.Vertex)vertices[startIndex]).Parents;
			if (parents != null)
			{
				Array.Resize<int>(ref parents, parents.Length + 1);
				parents[parents.Length - 1] = edgeIndex;
				((Brep.Vertex)vertices[startIndex]).Parents = parents;
			}
			else
			{
				((Brep.Vertex)vertices[startIndex]).Parents = new int[] { edgeIndex };
			}
			// For a closed edge (start equals end), the vertex is linked only once.
			if (endIndex != startIndex)
			{
				parents = ((Brep.Vertex)vertices[endIndex]).Parents;
				if (parents != null)
				{
					Array.Resize<int>(ref parents, parents.Length + 1);
					parents[parents.Length - 1] = edgeIndex;
					((Brep.Vertex)vertices[endIndex]).Parents = parents;
				}
				else
				{
					((Brep.Vertex)vertices[endIndex]).Parents = new int[] { edgeIndex };
				}
			}
			return count;
		}

		/// <summary>
		/// Each endpoint not protected by its keep flag and with at most 3 parent edges is handled.
		/// With the drop flag false, the edge is detached and the vertex is nulled only if no
		/// parents remain. With the drop flag true, the vertex is nulled outright. In both
		/// branches, the index is then appended to freeVertices.
		/// </summary>
		private static void PruneEdgeEndpoints(Brep.Edge edge, bool dropStart, bool keepStart, bool dropEnd, bool keepEnd, List<Point3D> vertices, int edgeIndex, List<int> freeVertices)
		{
			if (!keepStart && ((Brep.Vertex)vertices[edge.StartPointIndex]).Parents.Length <= 3)
			{
				if (!dropStart)
				{
					((Brep.Vertex)vertices[edge.StartPointIndex]).RemoveParent(edgeIndex);
					int[] parents = ((Brep.Vertex)vertices[edge.StartPointIndex]).Parents;
					if (parents == null || parents.Length == 0)
					{
						vertices[edge.StartPointIndex] = null;
					}
				}
				else
				{
					vertices[edge.StartPointIndex] = null;
				}
				freeVertices.Add(edge.StartPointIndex);
			}
			// The end vertex is skipped when it equals the start, so a closed edge is handled
			// once.
			if (edge.EndPointIndex != edge.StartPointIndex && !keepEnd && ((Brep.Vertex)vertices[edge.EndPointIndex]).Parents.Length <= 3)
			{
				if (!dropEnd)
				{
					((Brep.Vertex)vertices[edge.EndPointIndex]).RemoveParent(edgeIndex);
					int[] endParents = ((Brep.Vertex)vertices[edge.EndPointIndex]).Parents;
					if (endParents == null || endParents.Length == 0)
					{
						vertices[edge.EndPointIndex] = null;
					}
				}
				else
				{
					vertices[edge.EndPointIndex] = null;
				}
				freeVertices.Add(edge.EndPointIndex);
			}
		}

		/// <summary>
		/// Works on a clone of source. Closed or planar clones are clipped to a box near one end of
		/// target; any other clone is enlarged with Enlarge(0.25). Target is then intersected and
		/// trimmed against the clone. On success, negative trim indices on target receive new keys
		/// in edgeMap that point at faceIndex.
		/// </summary>
		private static ssiFailureType ResolveTrimmedSurface(Surface source, Surface target, double tolerance, bool flip, bool atStart, Dictionary<int, int> edgeMap, int faceIndex)
		{
			Point3D boundaryMin;
			Point3D boundaryMax;
			Surface surface = (Surface)source.Clone();
			Plane plane;
			if (surface.IsClosedU || surface.IsClosedV || surface.IsPlanar(tolerance, out plane))
			{
				if (target is TabulatedSurface)
				{
					Surface tabulated = target;
					// The box spans the control boxes of two isocurves: one at the chosen domain
					// end and one a fifth of the domain inward. For example, with DomainV [0,10],
					// atStart uses V=0 and V=2, otherwise V=10 and V=8. Tabulated targets use
					// U-isocurves at V values.
					ICurve innerCurve = tabulated.IsocurveU((!atStart ? target.DomainV.High - target.DomainV.Length / 5 : target.DomainV.Low + target.DomainV.Length / 5));
					target.IsocurveU((!atStart ? target.DomainV.High : target.DomainV.Low)).GetNurbsForm().ControlBoundingBox(out boundaryMin, out boundaryMax);
					Point3D boxMin = null;
					Point3D boxMax = null;
					innerCurve.GetNurbsForm().ControlBoundingBox(out boxMin, out boxMax);
					// Merging the four corner points gives the combined min/max of both control
					// boxes.
					Utility.ComputeBoundingBox(new List<Point3D>() { boundaryMin, boxMin, boundaryMax, boxMax }, out boxMin, out boxMax);
					surface = surface.ClipToBox(boxMin, boxMax, tolerance);
				}
				else
				{
					Surface other = target;
					// Non-tabulated targets mirror the tabulated branch with V-isocurves taken at
					// U values.
					ICurve innerCurve = other.IsocurveV((!atStart ? target.DomainU.High - target.DomainU.Length / 5 : target.DomainU.Low + target.DomainU.Length / 5));
					target.IsocurveV((!atStart ? target.DomainU.High : target.DomainU.Low)).GetNurbsForm().ControlBoundingBox(out boundaryMin, out boundaryMax);
					Point3D boxMin = null;
					Point3D boxMax = null;
					innerCurve.GetNurbsForm().ControlBoundingBox(out boxMin, out boxMax);
					Utility.ComputeBoundingBox(new List<Point3D>() { boundaryMin, boxMin, boundaryMax, boxMax }, out boxMin, out boxMax);
					surface = surface.ClipToBox(boxMin, boxMax, tolerance);
				}
			}
			else
			{
				surface.Enlarge(0.25);
			}
			List<Surface> firstResults = new List<Surface>();
			List<Surface> secondResults = new List<Surface>();
			// RemoveBoundaryCurves is passed as the curve filter; the two result lists are not
			// read afterwards in this method.
			ssiFailureType failure = Surface.IntersectAndTrim(new List<Surface>() { target }, new List<Surface>() { surface }, tolerance, flip, false, true, false, firstResults, secondResults, Brep.RemoveBoundaryCurves);
			// BoundaryProcessingFailed is accepted like Success. Any other status untrims target
			// and is returned.
			if (failure != ssiFailureType.Success && failure != ssiFailureType.BoundaryProcessingFailed)
			{
				target.Untrim();
				return failure;
			}
			{
				// Only target's first contour is scanned, and trims shorter than tolerance are
				// skipped (removed only from this local list).
				List<ICurve> trims = target.Trimming.ContourList[0].GetIndividualCurves().ToList<ICurve>();
				for (int i = trims.Count - 1; i >= 0; i--)
				{
					if (((TrimCurve)trims[i]).Edge.Length() < tolerance)
					{
						trims.RemoveAt(i);
					}
				}
				for (int j = 0; j < trims.Count; j++)
				{
					TrimCurve trim = (TrimCurve)trims[j];
					if (trim.EdgeIndex < 0)
					{
						// An index of -1 is always treated as new. Other negative indices count as
						// new only if the trim's mid-domain point lies on the clipped surface.
						bool isNew = (trim.EdgeIndex != -1 ?
                            surface.IsPointOn(trim.Edge.PointAt(trim.Edge.Domain.Mid), tolerance) :
                            true
                        );
						if (isNew)
						{
							// edgeMap must be non-empty, because Max on an empty key set throws.
							// For example, keys {0,4,7} give the new index 8, which maps to
							// faceIndex.
							int newIndex = edgeMap.Keys.Max() + 1;
							trim.EdgeIndex = newIndex;
							if (!edgeMap.ContainsKey(newIndex))
							{
								edgeMap.Add(newIndex, faceIndex);
							}
						}
					}
				}
				return ssiFailureType.Success;
			}
		}

		/// <summary>
		/// Filter for IntersectAndTrim. Curve endpoints are read as parameter points with X as U.
		/// Working from startIndex upward, it removes every curve whose two endpoints both lie at
		/// least 20% of first's U-length away from both U bounds. For example, with DomainU [0,10]
		/// the margin is 2: a curve from u=3 to u=6 is removed, but one from u=1 to u=6 is kept.
		/// </summary>
		private static bool RemoveBoundaryCurves(Surface first, Surface second, List<ICurve> curves, List<ICurve> otherCurves, int startIndex)
		{
			double ratio = 0.2;
			double margin = ratio * first.DomainU.Length;
			bool removed = false;
			for (int i = curves.Count - 1; i >= startIndex; i--)
			{
				double startU = curves[i].StartPoint.X;
				double endU = curves[i].EndPoint.X;
				if (Math.Abs(startU - first.DomainU.Low) >= margin && Math.Abs(startU - first.DomainU.High) >= margin && Math.Abs(endU - first.DomainU.Low) >= margin && Math.Abs(endU - first.DomainU.High) >= margin)
				{
					curves.RemoveAt(i);
					// Removing the same index from otherCurves keeps the two lists aligned.
					otherCurves.RemoveAt(i);
					removed = true;
				}
			}
			return removed;
		}

		/// <summary>
		/// For each face, combines the reversal flags of those edges that list the face as a parent
		/// and whose orientation resolves: AND when requireAll, OR otherwise. Faces with no such
		/// edge keep their earlier senses entry.
		/// </summary>
		private bool UpdateEdgeSenseFlags(int[] faceIndices, int[] edgeIndices, Brep.Face[] faces, bool requireAll, double tolerance, bool[] senses)
		{
			bool reversed;
			bool firstSense = false;
			bool mixed = false;
			for (int i = 0; i < faceIndices.Length; i++)
			{
				bool assigned = false;
				int j = 0;
				while (j < edgeIndices.Length)
				{
					int edgeIndex = edgeIndices[j];
					if (this.Edges[edgeIndex].Parents.Contains<int>(faceIndices[i]) && this.ProcessEdgeFaces(edgeIndex, tolerance, out reversed))
					{
						if (!assigned)
						{
							senses[i] = reversed;
							assigned = true;
						}
						else if (requireAll)
						{
							senses[i] = senses[i] & reversed;
						}
						else
						{
							senses[i] = senses[i] | reversed;
						}
						// The reference flag is only set from the pair i=0, j=0; if that pair does
						// not resolve, later flags are compared against false.
						if (i > 0 || j > 0)
						{
							if (firstSense != reversed)
							{
								mixed = true;
							}
						}
						else
						{
							firstSense = reversed;
						}
					}
					j = j + 1;
				}
			}
			// Without requireAll, more than one face always reports mixed.
			if (!mixed && !requireAll && faceIndices.Length > 1)
			{
				mixed = true;
			}
			return mixed;
		}

		/// <summary>
		/// Orders the edge's two parent faces by TryGetEdgeFaceOrientation, picks the faces of the
		/// edge's shell (Faces or Inners[ShellIndex-1]), and finds the trim surface holding the
		/// edge in each face. ResolveEdgeReversal then sets reversed. Returns false, with reversed
		/// false, if the orientation is unknown or either face lacks the trim.
		/// </summary>
		private bool ProcessEdgeFaces(int edgeIndex, double tolerance, out bool reversed)
		{
			reversed = false;
            Brep.Edge edge = Edges[edgeIndex];
			if (!TryGetEdgeFaceOrientation(edge, tolerance, out bool forward))
			{
				return false;
			}
			int firstFace = (forward ? edge.Parents[0] : edge.Parents[1]);
			int secondFace = (forward ? edge.Parents[1] : edge.Parents[0]);
			Brep.Face[] shellFaces = (edge.ShellIndex == 0 ? Faces : Inners[edge.ShellIndex - 1]);
			int firstTrim = this.FindTrimSurfaceIndex(edgeIndex, shellFaces[firstFace]);
			int secondTrim = this.FindTrimSurfaceIndex(edgeIndex, shellFaces[secondFace]);
			if (secondTrim == -1 || firstTrim == -1)
			{
				return false;
			}
			this.ResolveEdgeReversal(edgeIndex, shellFaces[firstFace], shellFaces[secondFace], firstTrim, secondTrim, out reversed);
			return true;
		}

		/// <summary>
		/// In the face being removed, the first edge whose curve matches trim.Edge is kept. Every
		/// other edge except keptEdge is removed from its other parent face, nulled and freed. The
		/// matched edge is left with only its remaining face, and edgeMap is redirected to that
		/// face.
		/// </summary>
		private static void RemoveFaceAndRelink(TrimCurve trim, List<Brep.Face> faces, int faceIndex, List<Brep.Edge> edges, int keptEdge, double tolerance, Dictionary<int, int> edgeMap, List<int> freeEdges)
		{
			int removedFace = faceIndex;
			int matchingEdge = -1;
			Brep.Loop[] loops = faces[removedFace].Loops;
			for (int i = 0; i < loops.Length; i++)
			{
				Brep.Loop loop = loops[i];
				Brep.OrientedEdge[] segments = loop.Segments;
				for (int j = 0; j < segments.Length; j++)
				{
                    Brep.OrientedEdge orientedEdge = segments[j];
					// Once an edge has matched, later edges fall to the deletion branch even if
					// they also match.
					if (matchingEdge == -1 && Utility.CompareCurves(edges[orientedEdge.CurveIndex].Curve, trim.Edge, out bool sameDirection, 1) >= 0)
					{
						matchingEdge = orientedEdge.CurveIndex;
					}
					else if (orientedEdge.CurveIndex != keptEdge)
					{
						// Each deleted edge must have a parent other than the removed face, or
						// First throws.
						int otherFace = edges[orientedEdge.CurveIndex].Parents.First<int>((int parent) => parent != removedFace);
						faces[otherFace].RemoveCurveSegments(orientedEdge.CurveIndex);
						edges[orientedEdge.CurveIndex] = null;
						freeEdges.Add(orientedEdge.CurveIndex);
					}
				}
			}
			if (matchingEdge != -1)
			{
				int remainingFace = edges[matchingEdge].Parents.First<int>((int parent) => parent != removedFace);
				edges[matchingEdge].Parents = new int[] { remainingFace };
				edgeMap[trim.EdgeIndex] = remainingFace;
			}
			faces[removedFace] = null;
		}

		/// <summary>
		/// Returns false with empty arrays and -1 indices when both parents are the same face.
		/// Otherwise it rebuilds if either face lacks parametric surfaces, then returns deep copies
		/// of both faces' parametric surfaces, so callers can modify them without touching this
		/// Brep.
		/// </summary>
		private bool TryGetAdjacentFaceSurfaces(Brep.Edge edge, out Surface[] firstSurfaces, out Surface[] secondSurfaces, out int firstFace, out int secondFace)
		{
			if (edge.Parents[0] == edge.Parents[1])
			{
				firstSurfaces = new Surface[0];
				secondSurfaces = new Surface[0];
				firstFace = -1;
				secondFace = -1;
				return false;
			}
            Brep.Face[] faces = (edge.ShellIndex == 0 ? Faces : Inners[edge.ShellIndex - 1]);
			if (faces[edge.Parents[0]].Parametric == null || faces[edge.Parents[1]].Parametric == null)
			{
				Rebuild(0, true);
			}
            Brep.Face face = (Brep.Face)faces[edge.Parents[0]].Clone();
            Brep.Face face1 = (Brep.Face)faces[edge.Parents[1]].Clone();
			Brep.CopyFaceParametric(faces[edge.Parents[0]], face);
			Brep.CopyFaceParametric(faces[edge.Parents[1]], face1);
			firstSurfaces = face.Parametric;
			secondSurfaces = face1.Parametric;
			firstFace = edge.Parents[0];
			secondFace = edge.Parents[1];
			return true;
		}

		/// <summary>
		/// Does nothing when the source has no parametric surfaces. Otherwise it clones each
		/// surface into a new array and copies the TrimmingModified flag.
		/// </summary>
		private static void CopyFaceParametric(Brep.Face source, Brep.Face target)
		{
			if (source.Parametric == null)
			{
				return;
			}
			target.SetParametric(new Surface[source.Parametric.Length]);
			for (int i = 0; i < source.Parametric.Length; i++)
			{
				target.Parametric[i] = (Surface)source.Parametric[i].Clone();
			}
			target.TrimmingModified = source.TrimmingModified;
		}

		/// <summary>
		/// Finds the edge in the face's loops and works out which way to walk from vertexIndex. It
		/// then locates the trim curve with that edge index among the surfaces' contours. The
		/// adjacent trim is returned when the tangents at their junction are not parallel within
		/// angularTolerance; otherwise null. Only the first matching trim is examined.
		/// </summary>
		private TrimCurve FindTrimCurveNeighbor(int vertexIndex, int edgeIndex, int shellIndex, int faceIndex, IList<Surface> surfaces, bool flipped, double angularTolerance, bool closedAtStart)
		{
			Brep.Loop[] loops = (shellIndex == 0 ? Faces[faceIndex].Loops : Inners[shellIndex - 1][faceIndex].Loops);
			foreach (Brep.Loop loop in loops)
			{
				int index = 0;
				while (index < loop.Segments.Length)
				{
					if (loop.Segments[index].CurveIndex == edgeIndex)
					{
						// For a closed edge, the vertex cannot tell the end apart, so
						// closedAtStart decides.
						bool fromStart = this.Edges[edgeIndex].StartPointIndex == vertexIndex;
						if (this.Edges[edgeIndex].StartPointIndex == this.Edges[edgeIndex].EndPointIndex)
						{
							fromStart = closedAtStart;
						}
						// This parses as fromStart == ((segment sense == loop sense) == !flipped).
						// For example, with both senses true, flipped false and fromStart true,
						// backward is true and the previous trim is used.
						bool backward = fromStart == (loop.Segments[index].Sense == loop.Sense == !flipped);
						foreach (Surface current in surfaces)
						{
							foreach (ICurve contour in current.Trimming.ContourList)
							{
								ICurve[] individualCurves = contour.GetIndividualCurves();
								for (int i = 0; i < individualCurves.Length; i++)
								{
									TrimCurve trimCurve = (TrimCurve)individualCurves[i];
									if (trimCurve.EdgeIndex == edgeIndex)
									{
										// Double modulo keeps the index in range when i-1 is -1:
										// with 4 curves and i=0, ((-1 % 4) + 4) % 4 = 3.
										int neighborIndex = ((backward ? i - 1 : i + 1) % individualCurves.Length + individualCurves.Length) % individualCurves.Length;
										TrimCurve neighbor = (TrimCurve)individualCurves[neighborIndex];
										// The tangents are taken where the two curves meet: the
										// trim's end and the neighbour's start when walking
										// forward, the reverse otherwise.
										double trimParam = (!backward ? trimCurve.Edge.Domain.High : trimCurve.Edge.Domain.Low);
										double neighborParam = (!backward ? neighbor.Edge.Domain.Low : neighbor.Edge.Domain.High);
										Vector3D trimTangent = trimCurve.Edge.TangentAt(trimParam);
										Vector3D neighborTangent = neighbor.Edge.TangentAt(neighborParam);
										trimTangent.Normalize();
										neighborTangent.Normalize();
										if (!Vector3D.AreParallel(trimTangent, neighborTangent, angularTolerance))
										{
											return neighbor;
										}
										return null;
									}
								}
							}
						}
					}
					index = index + 1;
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces the first loop segment that uses oldEdge with newEdge, using sense !loopSense.
		/// Unlocked neighbouring edges are trimmed so they end at newEdge's vertices. Returns false
		/// only when oldEdge is in none of the face's loops.
		/// </summary>
		private static bool ConnectFaceEdgeTrims(List<Brep.Face> faces, int faceIndex, int oldEdge, int newEdge, double tolerance, List<Brep.Edge> edges, List<Point3D> vertices, List<int> lockedEdges, List<int> freeEdges, List<Tuple<int, int>> pendingPairs)
		{
			Brep.Loop[] loops = faces[faceIndex].Loops;
			Brep.Edge edge = edges[newEdge];
			bool isClosed = edge.EndPointIndex == edge.StartPointIndex;
			for (int k = 0; k < loops.Length; k++)
			{
				Brep.OrientedEdge[] segments = loops[k].Segments;
				bool loopSense = loops[k].Sense;
				for (int l = 0; l < segments.Length; l++)
				{
					if (segments[l].CurveIndex == oldEdge)
					{
						int prevSlot = (l != 0 ? l - 1 : segments.Length - 1);
						int nextSlot = (l != segments.Length - 1 ? l + 1 : 0);
						// A one-segment loop has no neighbours to adjust.
						if (segments.Length <= 1)
						{
							segments[l] = new Brep.OrientedEdge(newEdge, !loopSense);
							return true;
						}
						// The loop sense decides which end of newEdge meets the previous segment
						// and which meets the next.
						int startVertex = (loopSense ? edge.EndPointIndex : edge.StartPointIndex);
						int endVertex = (loopSense ? edge.StartPointIndex : edge.EndPointIndex);
						Brep.OrientedEdge prevSegment = segments[prevSlot];
                        Brep.OrientedEdge nextSegment = segments[nextSlot];
						int prevEdge = prevSegment.CurveIndex;
						int nextEdge = nextSegment.CurveIndex;
						// When one open edge is both previous and next (a two-segment loop), that
						// single edge is trimmed between the two vertices, with its orientation
						// chosen by nextSegment.Sense.
						if (prevEdge == nextEdge && !isClosed)
						{
							if (lockedEdges == null || !lockedEdges.Contains(prevEdge))
							{
								if (!nextSegment.Sense)
								{
									edges[prevEdge] = Brep.TrimEdge(edges, vertices, prevEdge, startVertex, endVertex);
								}
								else
								{
									edges[prevEdge] = Brep.TrimEdge(edges, vertices, prevEdge, endVertex, startVertex);
								}
							}
						}
						else
						{
							int prevAdded = -1;
							int nextAdded = -1;
							if (lockedEdges == null || !lockedEdges.Contains(prevEdge))
							{
								ICurve prevCurve = edges[prevEdge].Curve;
								Brep.Edge trimmed = null;
								if (!prevSegment.Sense)
								{
                                    // If TrimEdge returns null, a short bridge edge is built from
                                    // the old curve end to the new vertex instead. Its inversion
                                    // tolerance is 1e-5 of the curve length, so a 200-long curve
                                    // uses 0.002.
                                    trimmed = Brep.TrimEdge(edges, vertices, prevEdge, startVertex, edges[prevEdge].EndPointIndex);
									if (trimmed == null)
									{
                                        Point3D vertexPoint = vertices[startVertex];
                                        Point3D curvePoint = prevCurve.StartPoint;
										double length = prevCurve.Length() * 1E-05;
										prevAdded = Brep.CreateVertexEdgeTrim(faces[faceIndex].Parametric[0], edges, freeEdges, length, tolerance, curvePoint, vertexPoint, edges[prevEdge].StartPointIndex, startVertex);
									}
								}
								else
								{
                                    trimmed = Brep.TrimEdge(edges, vertices, prevEdge, edges[prevEdge].StartPointIndex, startVertex);
									if (trimmed == null)
									{
                                        Point3D vertexPoint = vertices[startVertex];
                                        Point3D curvePoint = prevCurve.EndPoint;
										double length = prevCurve.Length() * 1E-05;
										prevAdded = Brep.CreateVertexEdgeTrim(faces[faceIndex].Parametric[0], edges, freeEdges, length, tolerance, curvePoint, vertexPoint, edges[prevEdge].EndPointIndex, startVertex);
									}
								}
								if (trimmed == null)
								{
									// The bridge gets this face as first parent. Every face owning
									// another edge at the bridge's start vertex is queued with the
									// bridge, so BuildTrimmedFace inserts it into that face's
									// loops later.
									edges[prevAdded].Parents = new int[2];
									edges[prevAdded].Parents[0] = faceIndex;
                                    Brep.Vertex vertex = (Brep.Vertex)vertices[edges[prevAdded].StartPointIndex];
									foreach (int parentEdge in vertex.Parents)
									{
										if (parentEdge != newEdge && parentEdge != oldEdge)
										{
											for (int p = 0; p < edges[parentEdge].Parents.Length; p++)
											{
                                                Tuple<int, int> pair = new Tuple<int, int>(edges[parentEdge].Parents[p], prevAdded);
												if (!pendingPairs.Exists((Tuple<int, int> t) => t.Item1 == pair.Item1 && t.Item2 == pair.Item2))
												{
													pendingPairs.Add(pair);
												}
											}
										}
									}
								}
								else
								{
									edges[prevEdge] = trimmed;
									// The trimmed edge now ends at startVertex, so it is added to
									// that vertex's parents if missing; the resized array is
									// assigned back.
									int[] parents = ((Brep.Vertex)vertices[startVertex]).Parents;
									if (!parents.Contains<int>(prevEdge))
									{
										Array.Resize<int>(ref parents, parents.Length + 1);
										parents[parents.Length - 1] = prevEdge;
										((Brep.Vertex)vertices[startVertex]).Parents = parents;
									}
								}
							}
							// The next segment gets the same treatment, mirrored at endVertex.
							if (lockedEdges == null || !lockedEdges.Contains(nextEdge))
							{
								ICurve nextCurve = edges[nextEdge].Curve;
								Brep.Edge trimmedNext = null;
								if (!nextSegment.Sense)
								{
                                    trimmedNext = Brep.TrimEdge(edges, vertices, nextEdge, edges[nextEdge].StartPointIndex, endVertex);
									if (trimmedNext == null)
									{
                                        Point3D curvePoint = nextCurve.EndPoint;
                                        Point3D vertexPoint = vertices[endVertex];
										double length = nextCurve.Length() * 1E-05;
										nextAdded = Brep.CreateVertexEdgeTrim(faces[faceIndex].Parametric[0], edges, freeEdges, length, tolerance, vertexPoint, curvePoint, endVertex, edges[nextEdge].EndPointIndex);
									}
								}
								else
								{
                                    trimmedNext = Brep.TrimEdge(edges, vertices, nextEdge, endVertex, edges[nextEdge].EndPointIndex);
									if (trimmedNext == null)
									{
                                        Point3D curvePoint = nextCurve.StartPoint;
                                        Point3D vertexPoint = vertices[endVertex];
										double length = nextCurve.Length() * 1E-05;
										nextAdded = Brep.CreateVertexEdgeTrim(faces[faceIndex].Parametric[0], edges, freeEdges, length, tolerance, vertexPoint, curvePoint, endVertex, edges[nextEdge].StartPointIndex);
									}
								}
								if (trimmedNext == null)
								{
									edges[nextAdded].Parents = new int[2];
									edges[nextAdded].Parents[0] = faceIndex;
                                    Brep.Vertex vertex = (Brep.Vertex)vertices[edges[nextAdded].EndPointIndex];
									foreach (int parentEdge in vertex.Parents)
									{
										if (parentEdge != newEdge && parentEdge != oldEdge)
										{
											for (int p = 0; p < edges[parentEdge].Parents.Length; p++)
											{
                                                Tuple<int, int> pair = new Tuple<int, int>(edges[parentEdge].Parents[p], nextAdded);
												if (!pendingPairs.Exists((Tuple<int, int> t) => t.Item1 == pair.Item1 && t.Item2 == pair.Item2))
												{
													pendingPairs.Add(pair);
												}
											}
										}
									}
								}
								else
								{
									edges[nextEdge] = trimmedNext;
									int[] parents = ((Brep.Vertex)vertices[endVertex]).Parents;
									if (!parents.Contains<int>(nextEdge))
									{
										Array.Resize<int>(ref parents, parents.Length + 1);
										parents[parents.Length - 1] = nextEdge;
										((Brep.Vertex)vertices[endVertex]).Parents = parents;
									}
								}
							}
                            Brep.OrientedEdge replacement = new(newEdge, !loopSense);
							segments[l] = replacement;
							// Neighbours that trimming shrank below EdgeLengthTolerance are
							// removed: unlinked from any non-null end vertex, cut from every
							// parent face's loops, nulled, and freed once.
							if (edges[prevEdge].Curve.Length() < Utility.EdgeLengthTolerance)
							{
								((Brep.Vertex)vertices[edges[prevEdge].StartPointIndex])?.RemoveParent(prevEdge);
								((Brep.Vertex)vertices[edges[prevEdge].EndPointIndex])?.RemoveParent(prevEdge);
								int[] parents = edges[prevEdge].Parents;
								for (int p = 0; p < parents.Length; p++)
								{
                                    Brep.Face face = faces[parents[p]];
									face.RemoveCurveSegments(prevEdge);
								}
								edges[prevEdge].Parents = null;
								edges[prevEdge] = null;
								if (!freeEdges.Contains(prevEdge))
								{
									freeEdges.Add(prevEdge);
								}
							}
							if (edges[nextEdge].Curve.Length() < Utility.EdgeLengthTolerance)
							{
								((Brep.Vertex)vertices[edges[nextEdge].StartPointIndex])?.RemoveParent(nextEdge);
								((Brep.Vertex)vertices[edges[nextEdge].EndPointIndex])?.RemoveParent(nextEdge);
								int[] nextParents = edges[nextEdge].Parents;
								for (int p = 0; p < nextParents.Length; p++)
								{
                                    Brep.Face face1 = faces[nextParents[p]];
									face1.RemoveCurveSegments(nextEdge);
								}
								edges[nextEdge].Parents = null;
								edges[nextEdge] = null;
								if (!freeEdges.Contains(nextEdge))
								{
									freeEdges.Add(nextEdge);
								}
							}
							// A bridge edge changes the face's trims, so its trimming is flagged
							// as modified.
							if (prevAdded != -1 || nextAdded != -1)
							{
								faces[faceIndex].TrimmingModified = true;
							}
							return true;
						}
						segments[l] = new Brep.OrientedEdge(newEdge, !loopSense);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Inverts both 3D points into the surface's UV space and joins them with a straight
		/// parameter line. The line is lifted onto the surface at tolerance / 10 and stored as an
		/// edge between the given vertices. Returns the edge index from FindOrAddEdge.
		/// </summary>
		private static int CreateVertexEdgeTrim(Surface surface, List<Brep.Edge> edges, List<int> freeEdges, double inversionTolerance, double tolerance, Point3D startPoint, Point3D endPoint, int startVertex, int endVertex)
		{
			surface.PointInversion(startPoint, inversionTolerance, out Point2D startUV);
			surface.PointInversion(endPoint, inversionTolerance, out Point2D endUV);
			TrimCurve trimCurve = (new Line(startUV.X, startUV.Y, endUV.X, endUV.Y)).GetNurbsForm().GetTrimCurve();
            return Brep.FindOrAddEdge(new Brep.Edge(surface.LiftCurve(trimCurve, tolerance / 10), startVertex, endVertex), edges, null, freeEdges);
		}

	}
}
