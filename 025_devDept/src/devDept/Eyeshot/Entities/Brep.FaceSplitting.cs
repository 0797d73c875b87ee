/*
 * Splits one face of a Brep along curves while keeping the Brep's edge, vertex and face arrays
 * consistent, and builds a draw mesh that stops sharing vertices near collapsed surface edges.
 * SubdivideBy drops caller curves onto the face surface, and SplitByPlane intersects that surface
 * with a plane. Both hand the resulting trim curves to SplitByContours, which cuts the surface
 * into pieces on each side, registers new vertices and edges in working copies, rebuilds loops
 * against the face's old loops and adds a new face for every piece but the first. SplitByPlane
 * passes its caller's dictionaries and visited list straight through, so they can carry state from
 * one split to the next; faces queued in the visited list get ReorientLoops once the pieces exist.
 * Loop stores ordered oriented edges with a sense flag and serialization support.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using devDept.Bim;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		public partial class Face : ISerializable, ICloneable
		{
			internal enum tangentType
			{
				none,
				coplanar,
				coplanarOpposite,
				coincident,
				coincidentOpposite,
				tangent
			}

			/// <summary>
			/// Requires a parametric surface and throws otherwise. Each contour is broken into
			/// individual curves, and each curve is dropped onto the reparametrized surface. A
			/// failed drop aborts with Failed, a successful drop that yields null is skipped, and
			/// an empty result returns NotIntersecting. The surviving trim curves go to
			/// SplitByContours with fresh collections and null edge and vertex lists, so the split
			/// starts from clones of the parent's edges and vertices, with onlyCommonVertex true.
			/// </summary>
			public booleanFailureType SubdivideBy(IList<ICurve> contours, Brep parent)
			{
				if (Parametric != null)
				{
					Surface.SurfaceSplitState splitState = default;
					splitState.aidy = Parametric[0];
					// Reparametrize derives aiea, aieb and aidz from aidy; the drop and the edge
					// rebuild below work on aidz.
					Eyeshot.Entities.Surface.Reparametrize(splitState.aidy, out splitState.aiea, out splitState.aieb, out splitState.aidz);
					List<ICurve> droppedCurves = new List<ICurve>();
					foreach (ICurve contour in contours)
					{
						ICurve[] individualCurves = contour.GetIndividualCurves();
						int curveIndex = 0;
						int curveCount = individualCurves.Length;
						while (curveIndex < curveCount)
						{
							// A clone is dropped, so the caller's curve instance is never handed
							// to DropCurve; a false return aborts the whole subdivision.
							if (splitState.aidz.DropCurve((ICurve)individualCurves[curveIndex].Clone(), out var droppedCurve))
							{
								if (droppedCurve != null)
								{
									// afzo builds a TrimCurve from the dropped curve and a fresh
									// clone of the source curve.
									TrimCurve trimCurve = droppedCurve.afzo((ICurve)individualCurves[curveIndex].Clone());
									bool flag = false;
									// When the face is planar and the trim curve's edge lies in a
									// plane coincident with the face plane, the trim curve is kept
									// as it is and the edge rebuild is skipped.
									Plane planarForm = IsPlanar();
									if (planarForm != (Plane)null && trimCurve.Edge is PlanarEntity)
									{
										Segment3D intersectionLine;
										planeIntersectionType planeIntersectionType = Plane.Intersection(((PlanarEntity)trimCurve.Edge).Plane, planarForm, out intersectionLine);
										flag = planeIntersectionType == planeIntersectionType.Coincide;
									}
									if (flag)
									{
										droppedCurves.Add((ICurve)trimCurve);
									}
									else
									{
										// The surface's contour list is swapped for a one-curve
										// list so that RebuildEdge(0, 0, ...) acts on this trim
										// curve. The rebuilt contour is collected, and the saved
										// list is put back through the field so the surface keeps
										// its own trimming.
										List<ICurve> savedContours = splitState.aidz.Trimming.ContourList;
										splitState.aidz.Trimming.ContourList = new List<ICurve>(new ICurve[1] { (ICurve)trimCurve });
										splitState.aidz.RebuildEdge(0, 0, parent.RebuildTolerance);
										droppedCurves.Add(splitState.aidz.Trimming.ContourList[0]);
										splitState.aidz.Trimming.contourList = savedContours;
									}
								}
							}
							else
							{
								return booleanFailureType.Failed;
							}
							checked
							{
								curveIndex++;
							}
						}
					}
					if (droppedCurves.Count == 0)
					{
						return booleanFailureType.NotIntersecting;
					}
					Dictionary<int, List<int>> innerLoopsCurveToiLoopSegment = new Dictionary<int, List<int>>();
					List<int> visited = new List<int>();
					Dictionary<int, int> sidePairs = new Dictionary<int, int>();
					Dictionary<int, int> curveIndexToFaceIndex = new Dictionary<int, int>();
					return SplitByContours(droppedCurves, parent, onlyCommonVertex: true, innerLoopsCurveToiLoopSegment, visited, null, null, sidePairs, curveIndexToFaceIndex);
				}
				throw new EyeshotException(StringLookup.GetString(1159802375));
			}

			/// <summary>
			/// When the face already caches a plane and the cutting plane does not meet it in a
			/// unique line (parallel or coincident within CosineTolerance), the method returns
			/// NotIntersecting before touching the surface. Otherwise the face surface is
			/// intersected with a planar surface built from the cutting plane, and the intersection
			/// curves go to SplitByContours together with the caller's collections.
			/// </summary>
			internal booleanFailureType SplitByPlane(Plane plane_, Brep parent, bool onlyCommonVertex, Dictionary<int, List<int>> innerLoopsCurveToiLoopSegment, List<int> visited, List<Edge> brepEdges, List<Point3D> brepVertices, Dictionary<int, int> sidePairs, Dictionary<int, int> curveIndexToFaceIndex)
			{
				if (planeAlreadySet)
				{
					Plane plane = this.plane;
					if (plane != (Plane)null && Plane.Intersection(plane_, plane, devDept.Geometry.Utility.CosineTolerance, out var _) != planeIntersectionType.UniqueLine)
					{
						return booleanFailureType.NotIntersecting;
					}
				}
				if (Parametric != null)
				{
					Surface.SurfaceSplitState faceState = default(Surface.SurfaceSplitState);
					faceState.aidy = Parametric[0];
					Eyeshot.Entities.Surface.Reparametrize(faceState.aidy, out faceState.aiea, out faceState.aieb, out faceState.aidz);
					double rebuildTolerance = parent.RebuildTolerance;
					faceState.aidz.ControlBoundingBox(out var min, out var max);
					// ahpm builds the planar surface from plane_ bounded by min and max, so the
					// cutting surface spans the face surface's control box.
					Eyeshot.Entities.Surface surface = Eyeshot.Entities.Surface.ahpm(plane_, min, max);
					Surface.SurfaceSplitState planeState = default(Surface.SurfaceSplitState);
					planeState.aidy = surface;
					Eyeshot.Entities.Surface.Reparametrize(planeState.aidy, out planeState.aiea, out planeState.aieb, out planeState.aidz);
					List<ICurve> intersectionCurves = new List<ICurve>();
					List<ICurve> planeCurves = new List<ICurve>();
					// Only intersectionCurves is read afterwards.
					Eyeshot.Entities.Surface.ahue(faceState.aidz, planeState.aidz, intersectionCurves, planeCurves, rebuildTolerance, false, out var _, out var _, out var _, true);
					if (intersectionCurves.Count == 0)
					{
						return booleanFailureType.NotIntersecting;
					}
					return SplitByContours(intersectionCurves, parent, onlyCommonVertex, innerLoopsCurveToiLoopSegment, visited, brepEdges, brepVertices, sidePairs, curveIndexToFaceIndex);
				}
				throw new EyeshotException(StringLookup.GetString(1159802375));
			}

			/// <summary>
			/// Works on copies. The parent's faces are cloned, and its edges and vertices are
			/// cloned when not supplied. The parent's Edges, Faces and Vertices are replaced only
			/// on Success, so earlier returns leave those arrays as they were. Curves that ahvi
			/// matches are not split along; they only flag a matched edge OnBothEdges. The rest
			/// must be TrimCurves and split the surface twice, forward and reversed, giving the
			/// pieces on each side. The first piece keeps this face's index, and every other piece
			/// becomes a new face appended to the face list.
			/// </summary>
			internal booleanFailureType SplitByContours(List<ICurve> curveList, Brep parent, bool onlyCommonVertex, Dictionary<int, List<int>> innerLoopsCurveToiLoopSegment, List<int> visited, List<Edge> brepEdges, List<Point3D> brepVertices, Dictionary<int, int> sidePairs, Dictionary<int, int> curveIndexToFaceIndex)
			{
				if (brepEdges == null)
				{
					brepEdges = parent.Edges.Select((Edge sourceEdge) => (Edge)sourceEdge.Clone()).ToList();
				}
				if (brepVertices == null)
				{
					IEnumerable<Point3D> parentVertices = parent.Vertices;
					brepVertices = parentVertices.Select((Point3D sourcePoint) => (Point3D)sourcePoint.Clone()).ToList();
				}
				if (Parametric != null && Parametric.Length != 0)
				{
					// faceIndex stays -1 only if this face is not among the parent's faces.
					int faceIndex = -1;
					// The working face list comes from CloneFaces and then gets each face's
					// surfaces and split attributes copied from the original.
					List<Face> faces = parent.CloneFaces(parent.Faces, false).ToList();
					for (int i = 0; i < parent.Faces.Length; i++)
					{
						if (parent.Faces[i] == this)
						{
							faceIndex = i;
						}
						CopyFaceSurfaces(parent.Faces[i], faces[i], false, null, 0d);
						CopySplitAttributes(parent.Faces[i], faces[i]);
					}
					Surface.SurfaceSplitState splitState = default;
					// A clone of the surface is reparametrized, so the checks below do not act on
					// the face's own surface instance.
					splitState.aidy = (Surface)Parametric[0].Clone();
					Eyeshot.Entities.Surface.Reparametrize(splitState.aidy, out splitState.aiea, out splitState.aieb, out splitState.aidz);
					double rebuildTolerance = parent.RebuildTolerance;
					List<ICurve> reversedCurves = new List<ICurve>(curveList.Count);
					List<ICurve> forwardCurves = new List<ICurve>(curveList.Count);
					// Provisional edge indices start past every existing edge and past the number
					// of curves: with 10 edges and 3 curves they are 14, 15 and 16. They serve as
					// keys of curveIndexToSegmentsDictionary until real edges replace them.
					int firstNewEdgeIndex = parent.Edges.Length + curveList.Count + 1;
					for (int curveIndex = 0; curveIndex < curveList.Count; curveIndex = checked(curveIndex + 1))
					{
						if (splitState.aidz.ahvi(curveList[curveIndex], out var _, out var onEdgeIndex, false))
						{
							if (onEdgeIndex != -1)
							{
								// The flag goes onto the parent's edge as well as the working
								// copy, so it persists even if the split later fails.
								parent.Edges[onEdgeIndex].SplitStatus = SplitEdgeStatus.OnBothEdges;
								brepEdges[onEdgeIndex].SplitStatus = SplitEdgeStatus.OnBothEdges;
							}
						}
						else
						{
							// The curve is cast to TrimCurve, so any other ICurve type here throws
							// InvalidCastException.
							TrimCurve trimCurve = (TrimCurve)curveList[curveIndex];
							trimCurve.FromBooleanIntersection = true;
							trimCurve.EdgeIndex = firstNewEdgeIndex + curveIndex;
							forwardCurves.Add((ICurve)trimCurve);
							// The reversed clone carries the same provisional EdgeIndex, so both
							// sides can resolve to the same edge.
							TrimCurve reversedCurve = (TrimCurve)trimCurve.Clone();
							reversedCurve.Reverse();
							reversedCurves.Add((ICurve)reversedCurve);
						}
					}
					if (forwardCurves.Count == 0)
					{
						return booleanFailureType.NotIntersecting;
					}
					Dictionary<int, Dictionary<double, int>> splitParameters = new Dictionary<int, Dictionary<double, int>>();
					Dictionary<int, List<int>> curveIndexToSegmentsDictionary = new Dictionary<int, List<int>>();
					// The forward split yields sideIsRight and the reversed split yields
					// sideIsLeft; -2 from either means failure. After AddRange, sideIsRight holds
					// every piece with the right-hand pieces first, and this order decides which
					// piece keeps this face.
					int forwardResult = parent.SplitSurfaceByCurves(Parametric[0], forwardCurves, sidePairs, out rebuildTolerance, out var sideIsRight);
					int reversedResult = parent.SplitSurfaceByCurves(Parametric[0], reversedCurves, sidePairs, out rebuildTolerance, out var sideIsLeft);
					sideIsRight.AddRange(sideIsLeft);
					if (forwardResult == -2 || reversedResult == -2)
					{
						return booleanFailureType.Failed;
					}
					// Only the left-hand pieces create edges. For each intersection curve, the
					// endpoints are matched to existing vertices or appended, and AddOrReuseEdge
					// returns the edge index. One provisional index can map to several new edges,
					// so a list is kept per key.
					for (int surfaceIndex = 0; surfaceIndex < sideIsLeft.Count; surfaceIndex = checked(surfaceIndex + 1))
					{
						for (int contourIndex = 0; contourIndex < sideIsLeft[surfaceIndex].Trimming.ContourList.Count; contourIndex = checked(contourIndex + 1))
						{
							ICurve[] individualCurves = sideIsLeft[surfaceIndex].Trimming.ContourList[contourIndex].GetIndividualCurves();
							for (int k = 0; k < individualCurves.Length; k = checked(k + 1))
							{
								if (((TrimCurve)individualCurves[k]).FromBooleanIntersection)
								{
									TrimCurve intersectionCurve = (TrimCurve)individualCurves[k];
									intersectionCurve.FaceInfo = new FaceKey { FaceIndex = faceIndex };
									ICurve edge = intersectionCurve.Edge;
									int startIndex = -1;
									int endIndex = -1;
									Point3D startPoint = edge.StartPoint;
									Point3D endPoint = edge.EndPoint;
									Vertex startVertex = new Vertex(startPoint.X, startPoint.Y, startPoint.Z);
									// -1 means no existing vertex matched, so the point is
									// appended and its new index is used.
									startIndex = FindTrimVertexIndex(startVertex, parent, intersectionCurve, brepEdges, splitParameters, curveIndexToFaceIndex, brepVertices, false);
									if (startIndex == -1)
									{
										startIndex = brepVertices.Count;
										brepVertices.Add((Point3D)startVertex);
									}
									Vertex endVertex = new Vertex(endPoint.X, endPoint.Y, endPoint.Z);
									endIndex = FindTrimVertexIndex(endVertex, parent, intersectionCurve, brepEdges, splitParameters, curveIndexToFaceIndex, brepVertices, false);
									if (endIndex == -1)
									{
										endIndex = brepVertices.Count;
										brepVertices.Add((Point3D)endVertex);
									}
									int newEdgeIndex = AddOrReuseEdge(new Edge(edge, startIndex, endIndex), brepEdges, null);
									if (!curveIndexToSegmentsDictionary.ContainsKey(intersectionCurve.EdgeIndex))
									{
										curveIndexToSegmentsDictionary.Add(intersectionCurve.EdgeIndex, new List<int>());
									}
									curveIndexToSegmentsDictionary[intersectionCurve.EdgeIndex].Add(newEdgeIndex);
									// Left-hand curves now carry real edge indices; right-hand
									// curves still carry provisional ones and are resolved through
									// the dictionary below.
									intersectionCurve.EdgeIndex = newEdgeIndex;
								}
							}
						}
					}
					// splitParameters, which was handed to each FindTrimVertexIndex call above, is
					// applied here to the working edge list.
					AddSplitEdges(splitParameters, brepEdges, innerLoopsCurveToiLoopSegment, true);
					Loop[][] newLoops = new Loop[sideIsRight.Count][];
					for (int surfaceIndex = 0; surfaceIndex < sideIsRight.Count; surfaceIndex = checked(surfaceIndex + 1))
					{
						Region trimming = sideIsRight[surfaceIndex].Trimming;
						// faces has not grown yet, so piece s > 0 maps to the index it will get
						// when appended. With 5 faces, pieces 1 and 2 become faces 5 and 6, while
						// piece 0 keeps faceIndex.
						int newFaceIndex = checked(surfaceIndex + (faces.Count - 1));
						List<Loop> loops = new List<Loop>(trimming.ContourList.Count);
						for (int contourIndex = 0; contourIndex < trimming.ContourList.Count; contourIndex = checked(contourIndex + 1))
						{
							ICurve[] contourCurves = trimming.ContourList[contourIndex].GetIndividualCurves();
							List<OrientedEdge> orientedEdges = new List<OrientedEdge>(contourCurves.Length);
							int loopIndex = 0;
							int k = 0;
							// Walks the contour's curves and searches this face's old loops one at
							// a time for each curve. A match moves to the next curve and restarts
							// at the first loop, and a miss tries the next loop. When no loop
							// matches, the walk stops and the remaining curves of that contour are
							// left out.
							while (k < contourCurves.Length && loopIndex < Loops.Length)
							{
								bool found = false;
								OrientedEdge[] segments = Loops[loopIndex].Segments;
								TrimCurve contourCurve = (TrimCurve)contourCurves[k];
								int edgeIndex = ((ICurve)contourCurve).EdgeIndex;
								// A curve without an edge index is tolerated only if it is no
								// longer than RebuildTolerance, and it is then skipped without
								// adding an oriented edge.
								if (((ICurve)contourCurve).EdgeIndex == -1)
								{
									if (contourCurve.Edge.Length() > parent.RebuildTolerance)
									{
										return booleanFailureType.Failed;
									}
									k = checked(k + 1);
									loopIndex = 0;
									continue;
								}
								if (contourCurve.FromBooleanIntersection)
								{
									// Right-hand intersection curves still hold a provisional key.
									// FindCoincidentSplitEdge replaces edgeIndex with the matching
									// new edge, and an unchanged index means no match was found.
									if (curveIndexToSegmentsDictionary.ContainsKey(contourCurve.EdgeIndex))
									{
										Edge splitEdge = null;
										parent.FindCoincidentSplitEdge(contourCurve, curveIndexToSegmentsDictionary[edgeIndex], sidePairs, brepEdges, brepEdges, brepVertices, curveIndexToFaceIndex, rebuildTolerance, ref edgeIndex, ref splitEdge);
										if (contourCurve.EdgeIndex == edgeIndex)
										{
											return booleanFailureType.Failed;
										}
									}
									else if (edgeIndex > checked(brepEdges.Count - 1))
									{
										return booleanFailureType.Failed;
									}
									int resultIndex = edgeIndex;
									// The edge is used forward only when the curve starts at the
									// edge's start vertex within rebuildTolerance and both start
									// tangents coincide; every other case records it reversed.
									bool sense = Point3D.Distance(contourCurve.Edge.StartPoint, brepVertices[brepEdges[resultIndex].StartPointIndex]) < rebuildTolerance && Vector3D.AreCoincident(contourCurve.Edge.StartTangent, brepEdges[resultIndex].Curve.StartTangent);
									OrientedEdge newEdge = new OrientedEdge(resultIndex, sense);
									orientedEdges.Add(newEdge);
									found = true;
									// Clearing the flag and storing the real index marks the curve
									// as resolved within the piece's trimming.
									contourCurve.FromBooleanIntersection = false;
									contourCurve.EdgeIndex = resultIndex;
									// The first piece to use an intersection edge fills
									// Parents[0], and the next one fills Parents[1]. Piece 0
									// records the original faceIndex; other pieces record their
									// new face index.
									if (brepEdges[resultIndex].Parents == null)
									{
										brepEdges[resultIndex].Parents = new int[2];
										if (surfaceIndex != 0)
										{
											brepEdges[resultIndex].Parents[0] = newFaceIndex;
										}
										else
										{
											brepEdges[resultIndex].Parents[0] = faceIndex;
										}
									}
									else
									{
										if (surfaceIndex != 0)
										{
											brepEdges[resultIndex].Parents[1] = newFaceIndex;
										}
										else
										{
											brepEdges[resultIndex].Parents[1] = faceIndex;
										}
									}
								}
								else
								{
									// An old boundary curve matches a loop segment with the same
									// edge index, or one of the indices recorded in
									// innerLoopsCurveToiLoopSegment as the segments that edge was
									// split into.
									int segmentIndex = 0;
									int segmentCount = Loops[loopIndex].Segments.Length;
									while (segmentIndex < segmentCount)
									{
										if (segments[segmentIndex].CurveIndex == edgeIndex || (innerLoopsCurveToiLoopSegment.ContainsKey(edgeIndex) && innerLoopsCurveToiLoopSegment[edgeIndex].Contains(segments[segmentIndex].CurveIndex)))
										{
											OrientedEdge orientedEdge = segments[segmentIndex];
											found = true;
											int resultIndex = -1;
											if (innerLoopsCurveToiLoopSegment.ContainsKey(edgeIndex))
											{
												// When the old edge has two parents, each parent
												// face other than this one that is not yet visited
												// is queued, so that ReorientLoops can bring its
												// loops up to date with the split segments later.
												if (parent.Edges[edgeIndex].Parents.Length > 1)
												{
													if (brepEdges[edgeIndex].Parents[1] < parent.Faces.Length && parent.Faces[parent.Edges[edgeIndex].Parents[1]] != this)
													{
														int otherFace = parent.Edges[edgeIndex].Parents[1];
														if (!visited.Contains(otherFace) && !parent.Faces[otherFace].Visited)
														{
															visited.Add(otherFace);
														}
													}
													if (brepEdges[edgeIndex].Parents[0] < parent.Faces.Length && parent.Faces[brepEdges[edgeIndex].Parents[0]] != this)
													{
														int otherFace2 = parent.Edges[edgeIndex].Parents[0];
														if (!visited.Contains(otherFace2) && !parent.Faces[otherFace2].Visited)
														{
															visited.Add(otherFace2);
														}
													}
												}
												innerLoopsCurveToiLoopSegment.TryGetValue(edgeIndex, out var segmentIndices);
												Edge coincidentEdge = null;
												// The curve is matched to one of the split segments.
												// When none matches, SplitTrimCurveAtEdges cuts the
												// trim curve at those segments' edges and the search
												// is retried; failure of either step aborts.
												resultIndex = parent.FindCoincidentSplitEdge(contourCurve, segmentIndices, sidePairs, brepEdges, brepEdges, brepVertices, curveIndexToFaceIndex, rebuildTolerance, ref edgeIndex, ref coincidentEdge);
												if (resultIndex == -1)
												{
													bool newEdgesAdded = false;
													List<ICurve> trimList = contourCurves.ToList();
													if (SplitTrimCurveAtEdges(brepEdges, segmentIndices, k, trimList, false, ref contourCurve, ref newEdgesAdded))
													{
														resultIndex = parent.FindCoincidentSplitEdge(contourCurve, segmentIndices, sidePairs, brepEdges, brepEdges, brepVertices, curveIndexToFaceIndex, rebuildTolerance, ref edgeIndex, ref coincidentEdge);
														if (resultIndex == -1)
														{
															return booleanFailureType.Failed;
														}
													}
													else
													{
														return booleanFailureType.Failed;
													}
													// The contour now has more curves, so it is rebuilt
													// and contourCurves is refreshed; k then indexes the
													// refreshed list.
													if (newEdgesAdded)
													{
														trimming.ContourList[contourIndex] = new CompositeCurve(trimList);
														contourCurves = trimming.ContourList[contourIndex].GetIndividualCurves();
													}
												}
											}
											else
											{
												resultIndex = orientedEdge.CurveIndex;
											}
											// For pieces other than the first, the edge's parent
											// slot that referred to this face is redirected to the
											// new face.
											if (surfaceIndex != 0)
											{
												if (brepEdges[resultIndex].Parents[0] < parent.Faces.Length && parent.Faces[brepEdges[resultIndex].Parents[0]] == this)
												{
													brepEdges[resultIndex].Parents[0] = newFaceIndex;
												}
												else if (brepEdges[resultIndex].Parents[1] < parent.Faces.Length && parent.Faces[brepEdges[resultIndex].Parents[1]] == this)
												{
													brepEdges[resultIndex].Parents[1] = newFaceIndex;
												}
											}
											brepEdges[resultIndex].Visited = true;
											contourCurve.EdgeIndex = resultIndex;
											contourCurve.Edge.EdgeIndex = resultIndex;
											bool sense2 = Point3D.Distance(contourCurve.Edge.StartPoint, brepVertices[brepEdges[resultIndex].StartPointIndex]) < rebuildTolerance && Vector3D.AreCoincident(contourCurve.Edge.StartTangent, brepEdges[resultIndex].Curve.StartTangent);
											orientedEdges.Add(new OrientedEdge(resultIndex, sense2));
											break;
										}
										checked
										{
											segmentIndex++;
										}
									}
								}
								if (found)
								{
									k = checked(k + 1);
									loopIndex = 0;
								}
								else
								{
									loopIndex++;
								}
							}
							// A contour whose curves all went unmatched or were skipped adds no
							// loop. newLoops is reassigned after each contour, so after the last
							// one it holds all of this piece's loops.
							if (orientedEdges.Count > 0)
							{
								Loop newLoop = new Loop(orientedEdges.ToArray());
								loops.Add(newLoop);
							}
							newLoops[surfaceIndex] = loops.ToArray();
						}
					}
					for (int surfaceIndex = 0; surfaceIndex < newLoops.Length; surfaceIndex = checked(surfaceIndex + 1))
					{
						Loop[] faceLoops = newLoops[surfaceIndex];
						// Piece 0 replaces this face's copy in place, so its index and the
						// existing edge parents stay valid.
						if (surfaceIndex == 0)
						{
							faces[faceIndex].Loops = faceLoops;
							faces[faceIndex].SetParametric(new Surface[1] { sideIsRight[surfaceIndex] });
							faces[faceIndex].Visited = true;
							continue;
						}
						// Every other piece gets a clone of this face's analytic surface, with
						// Index set to the slot it is appended at. It also takes the cached plane,
						// sense, color, material and face data of this face.
						AnalyticSurf analyticSurf = (AnalyticSurf)Surface.Clone();
						analyticSurf.Index = faces.Count;
						Plane plane_ = plane != (Plane)null ? (Plane)plane.Clone() : null;
						Face face = new Face(analyticSurf, faceLoops, Sense, default(System.Drawing.Color?), null);
						face.SetParametric(new Surface[1] { sideIsRight[surfaceIndex] });
						face.planeAlreadySet = planeAlreadySet;
						face.plane = plane_;
						Face newFace = face;
						newFace.Visited = true;
						newFace.Color = faces[faceIndex].Color;
						newFace.MaterialName = faces[faceIndex].MaterialName;
						newFace.FaceData = faces[faceIndex].FaceData;
						faces.Add(newFace);
					}
					// Visited is set on this instance, while the faces list holds copies.
					// ReorientLoops runs only for queued faces whose copy is not marked visited.
					Visited = true;
					foreach (int visitedFace in visited)
					{
						if (!faces[visitedFace].Visited)
						{
							faces[visitedFace].ReorientLoops(innerLoopsCurveToiLoopSegment, brepEdges, onlyCommonVertex);
						}
					}
					parent.Edges = brepEdges.ToArray();
					parent.Faces = faces.ToArray();
					parent.Vertices = brepVertices.ToArray();
					// With onlyCommonVertex, the split state is cleared on the new arrays right
					// away; otherwise it remains set.
					if (onlyCommonVertex)
					{
						ResetSplitState(parent.Vertices, parent.Edges, parent.Faces, parent.Inners, false);
					}
					return booleanFailureType.Success;
				}
				// A face without parametric surfaces cannot be split.
				return booleanFailureType.Failed;
			}

			/// <summary>
			/// For both end vertices of the edge, ReplaceParent(startPoint, endPoint) is tried
			/// first. When it returns false, endPoint is appended to the vertex's Parents, creating
			/// a one-entry array when Parents is null. Both vertices must be stored as Vertex
			/// instances, as the casts require.
			/// </summary>
			private static void AddVertexParent(List<Point3D> brepVertices, Edge curve, int startPoint, int endPoint)
			{
				Vertex vertex = (Vertex)brepVertices[curve.StartPointIndex];
				if (!vertex.ReplaceParent(startPoint, endPoint))
				{
					int[] parents = vertex.Parents;
					Array.Resize(ref parents, (parents?.Length ?? 0) + 1);
					parents[parents.Length - 1] = endPoint;
					vertex.Parents = parents;
				}
				Vertex vertex2 = (Vertex)brepVertices[curve.EndPointIndex];
				if (!vertex2.ReplaceParent(startPoint, endPoint))
				{
					int[] parents2 = vertex2.Parents;
					Array.Resize(ref parents2, (parents2?.Length ?? 0) + 1);
					parents2[parents2.Length - 1] = endPoint;
					vertex2.Parents = parents2;
				}
			}

			/// <summary>
			/// Rewrites every loop so that a segment whose edge the dictionary lists as split is
			/// replaced by its split segments, unless the loop already contains that chain.
			/// Unlisted segments are copied unchanged, and each loop keeps its Sense.
			/// </summary>
			internal void ReorientLoops(Dictionary<int, List<int>> innerLoopsCurveToIloopSegment, List<Edge> brepEdges, bool onlyCommonVertices)
			{
				for (int i = 0; i < Loops.Length; i = checked(i + 1))
				{
					List<OrientedEdge> segments = new List<OrientedEdge>(Loops[i].Segments.Length);
					for (int j = 0; j < Loops[i].Segments.Length; j = checked(j + 1))
					{
						if (!innerLoopsCurveToIloopSegment.ContainsKey(Loops[i].Segments[j].CurveIndex))
						{
							segments.Add(Loops[i].Segments[j]);
							continue;
						}
						List<int> splitSegments = innerLoopsCurveToIloopSegment[Loops[i].Segments[j].CurveIndex];
						bool replaced = false;
						if (Loops[i].Segments[j].Sense)
						{
							// Example: split segments [7, 8, 9] at position 2 of a 6-segment loop
							// give nextIndex 4. If segment 4 is already edge 9, the chain exists
							// and the old segment is kept; otherwise 7, 8 and 9 are inserted in
							// order.
							int nextIndex = (j + (splitSegments.Count - 1)) % Loops[i].Segments.Length;
							if (Loops[i].Segments.Length >= splitSegments.Count && Loops[i].Segments[nextIndex].CurveIndex == splitSegments[splitSegments.Count - 1])
							{
								segments.Add(Loops[i].Segments[j]);
							}
							else
							{
								replaced = true;
								checked
								{
									for (int k = 0; k < splitSegments.Count; k++)
									{
										segments.Add(new OrientedEdge(splitSegments[k], Loops[i].Segments[j].Sense));
									}
								}
							}
						}
						else
						{
							// Reversed segments look back instead. At j = 0 with three split
							// segments in a 6-segment loop, the check is at 4; a negative index,
							// such as j = 1 with three segments, fails the check and always
							// replaces. The split segments are then added from last to first with
							// the same sense.
							int previousIndex = ((j == 0) ? (Loops[i].Segments.Length - (splitSegments.Count - 1)) : (j - (splitSegments.Count - 1)));
							if (previousIndex >= 0 && Loops[i].Segments[previousIndex].CurveIndex == splitSegments[checked(splitSegments.Count - 1)])
							{
								segments.Add(Loops[i].Segments[j]);
							}
							else
							{
								replaced = true;
								for (int l = checked(splitSegments.Count - 1); l >= 0; l = checked(l - 1))
								{
									segments.Add(new OrientedEdge(splitSegments[l], Loops[i].Segments[j].Sense));
								}
							}
						}
						// Only with onlyCommonVertices does a replacement also cut the matching
						// trim curve in the first contour of the surface trimming at the split
						// segments' edges.
						if (!onlyCommonVertices || !replaced)
						{
							continue;
						}
						bool added = false;
						List<ICurve> contourCurves = Parametric[0].Trimming.ContourList[0].GetIndividualCurves().ToList();
						TrimCurve crv = null;
						int curvePosition = -1;
						checked
						{
							for (int m = 0; m < contourCurves.Count; m++)
							{
								if (contourCurves[m].EdgeIndex == Loops[i].Segments[j].CurveIndex)
								{
									crv = (TrimCurve)contourCurves[m];
									curvePosition = m;
									break;
								}
							}
							SplitTrimCurveAtEdges(brepEdges, splitSegments, curvePosition, contourCurves, true, ref crv, ref added);
							if (added)
							{
								Parametric[0].Trimming.ContourList[0] = new CompositeCurve(contourCurves);
							}
						}
					}
					Loops[i] = new Loop(segments.ToArray(), Loops[i].Sense);
				}
			}

			/// <summary>
			/// Unions the control-point boxes of the NURBS form of every edge in every loop, with
			/// edges indexed by each segment's CurveIndex. Because a NURBS curve lies inside the
			/// hull of its control points, the box encloses the loops, possibly loosely. With no
			/// segments, min stays at Point3D.MaxValue and max at MinValue.
			/// </summary>
			public void GetLoopsControlBoundingBox(IList<Edge> edges, out Point3D min, out Point3D max)
			{
				min = Point3D.MaxValue;
				max = Point3D.MinValue;
				Loop[] loops = Loops;
				foreach (Loop loop in loops)
				{
					OrientedEdge[] segments = loop.Segments;
					foreach (OrientedEdge orientedEdge in segments)
					{
						edges[orientedEdge.CurveIndex].Curve.GetNurbsForm().ControlBoundingBox(out var min2, out var max2);
						if (min2.X < min.X)
						{
							min.X = min2.X;
						}
						if (max2.X > max.X)
						{
							max.X = max2.X;
						}
						if (min2.Y < min.Y)
						{
							min.Y = min2.Y;
						}
						if (max2.Y > max.Y)
						{
							max.Y = max2.Y;
						}
						if (min2.Z < min.Z)
						{
							min.Z = min2.Z;
						}
						if (max2.Z > max.Z)
						{
							max.Z = max2.Z;
						}
					}
				}
			}

			/// <summary>
			/// Disposes any previous draw mesh before rebuilding. Returns false when BuildDrawMesh
			/// yields null, which includes the case where no vertex is near a collapsed edge,
			/// leaving drawTessellation null.
			/// </summary>
			public bool InitDrawTessellation()
			{
				checked
				{
					if (drawTessellation != null)
					{
						drawTessellation.Dispose();
					}
					drawTessellation = BuildDrawMesh();
					return drawTessellation != null;
				}
			}

			/// <summary>
			/// Builds a copy of the tessellation in which vertices near non-pole collapsed-edge
			/// points are not shared between triangles. Returns null when there are no tessellation
			/// points, when collapsedEdges.anpb() is false, or when no vertex lies within the
			/// distance, which scales with the tessellation box diagonal.
			/// </summary>
			private FastMesh BuildDrawMesh()
			{
				Surface.__n9b1aabcd16bac9db7b24059b();
				if (Tessellation.PointArray.Length < 1)
				{
					return null;
				}
				if (!Surface.collapsedEdges.anpb())
				{
					return null;
				}
				float[] pointArray = Tessellation.PointArray;
				List<float> points = new List<float>(pointArray);
				List<float> textureCoords = new List<float>(Tessellation.TextureCoordsArray);
				List<float> normals = new List<float>(Tessellation.NormalArray);
				int[] triangles = new int[Tessellation.TriangleArray.Length];
				Array.Copy(Tessellation.TriangleArray, 0, triangles, 0, Tessellation.TriangleArray.Length);
				// BoxSize depends on the bounding box, so the box is computed first when it is
				// missing.
				if (Tessellation.BoxMax == (Point3D)null)
				{
					Tessellation.UpdateBoundingBox(null);
				}
				double distFromCollapsedEdges = Tessellation.BoxSize.Diagonal * devDept.Geometry.Utility.aoac;
				Dictionary<int, bool> collapsedVertices = new Dictionary<int, bool>();
				int i;
				checked
				{
					for (i = 0; i < pointArray.Length; i += 3)
					{
						float px = pointArray[i];
						float py = pointArray[i + 1];
						float pz = pointArray[i + 2];
						if (IsNearCollapsedPoint(px, py, pz, distFromCollapsedEdges))
						{
							// Keys are vertex indices (i / 3); false means no triangle has claimed
							// the vertex yet.
							collapsedVertices.Add(i / 3, value: false);
						}
					}
					if (collapsedVertices.Count < 1)
					{
						return null;
					}
					for (int j = 0; j < Tessellation.TriangleArray.Length; j += 3)
					{
						int first = Tessellation.TriangleArray[j];
						int second = Tessellation.TriangleArray[j + 1];
						int third = Tessellation.TriangleArray[j + 2];
						// Each corner takes the normal of the corner before it, cyclically, so the
						// first corner uses the third's normal.
						DuplicateVertex(ref triangles[j], third, collapsedVertices, points, textureCoords, normals);
						DuplicateVertex(ref triangles[j + 1], first, collapsedVertices, points, textureCoords, normals);
						DuplicateVertex(ref triangles[j + 2], second, collapsedVertices, points, textureCoords, normals);
					}
					return new FastMesh(points.ToArray(), triangles.ToArray(), normals.ToArray(), textureCoords.ToArray(), false);
				}
			}

			/// <summary>
			/// Leaves index untouched for vertices not in toCheck. The first triangle to reach a
			/// listed vertex claims it and overwrites its normal with the one at ptIndex. Every
			/// later triangle gets a new vertex appended with the same position and UV and that
			/// normal, and index is redirected to it. Example: with 100 vertices, the second
			/// triangle using vertex 4 gets index 100.
			/// </summary>
			private static void DuplicateVertex(ref int index, int ptIndex, Dictionary<int, bool> toCheck, List<float> toReturnPts, List<float> toReturnUV, List<float> normals)
			{
				checked
				{
					if (!toCheck.ContainsKey(index))
					{
						return;
					}
					float normalX = normals[ptIndex * 3];
					float normalY = normals[ptIndex * 3 + 1];
					float normalZ = normals[ptIndex * 3 + 2];
					if (toCheck[index])
					{
						toReturnPts.Add(toReturnPts[index * 3]);
						toReturnPts.Add(toReturnPts[index * 3 + 1]);
						toReturnPts.Add(toReturnPts[index * 3 + 2]);
						toReturnUV.Add(toReturnUV[index * 2]);
						toReturnUV.Add(toReturnUV[index * 2 + 1]);
						normals.Add(normalX);
						normals.Add(normalY);
						normals.Add(normalZ);
						index = toReturnPts.Count / 3 - 1;
					}
					else
					{
						toCheck[index] = true;
						normals[index * 3] = normalX;
						normals[index * 3 + 1] = normalY;
						normals[index * 3 + 2] = normalZ;
					}
				}
			}

			/// <summary>
			/// Checks the four collapsed-edge points, skipping null entries and those flagged as
			/// poles. Returns true when the vertex is strictly closer than the distance to any of
			/// them.
			/// </summary>
			private bool IsNearCollapsedPoint(float px, float py, float pz, double distFromCollapsedEdges)
			{
				checked
				{
					Point3D point3D = new Point3D(px, py, pz);
					for (int i = 0; i < 4; i++)
					{
						Point3D point = Surface.collapsedEdges.Points[i];
						if (!(point == (Point3D)null) && !Surface.collapsedEdges.Poles[i] && point3D.DistanceTo(point) < distFromCollapsedEdges)
						{
							return true;
						}
					}
					return false;
				}
			}

			/// <summary>
			/// Throws when the face is not planar. The origin is moved to the world origin
			/// projected onto the plane, so it no longer depends on where IsPlanar placed it.
			/// </summary>
			public Plane GetSketchPlane()
			{
				Plane plane = IsPlanar();
				if (plane == (Plane)null)
				{
					throw new EyeshotException(StringLookup.GetString(1159802441));
				}
				plane.Origin = plane.PointAt(plane.Project(Point3D.Origin));
				return plane;
			}

			public SketchEntity GetSketch()
			{
				return new SketchEntity(GetSketchPlane());
			}
		}

		[Serializable]
		public partial class Loop : ICloneable
		{
			/// <summary>
			/// Loop direction flag; true unless a constructor is given another value.
			/// </summary>
			public bool Sense;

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
			/// Copies the segments element by element into a new array, so replacing entries in the
			/// clone leaves the source loop unchanged.
			/// </summary>
			protected Loop(Loop another)
			{
				Segments = new OrientedEdge[another.Segments.Length];
				int index = 0;
				int count = another.Segments.Length;
				while (index < count)
				{
					Segments[index] = another.Segments[index];
					checked
					{
						index++;
					}
				}
				Sense = another.Sense;
			}

			/// <summary>
			/// Reads back the two values that GetObjectData stores, under the same looked-up keys.
			/// </summary>
			public Loop(SerializationInfo info, StreamingContext ctxt)
			{
				Segments = (OrientedEdge[])info.GetValue(StringLookup.GetString(1159802512), typeof(OrientedEdge[]));
				Sense = info.GetBoolean(StringLookup.GetString(1159844159));
			}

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
				info.AddValue(StringLookup.GetString(1159802512), Segments);
				info.AddValue(StringLookup.GetString(1159844159), Sense);
			}

			/// <summary>
			/// Appends each segment's curve index followed by a looked-up string, then formats the
			/// result together with Sense.
			/// </summary>
			public override string ToString()
			{
				StringBuilder stringBuilder = new StringBuilder();
				OrientedEdge[] segments = Segments;
				checked
				{
					foreach (OrientedEdge orientedEdge in segments)
					{
						StringBuilder builder = stringBuilder;
						int curveIndex = orientedEdge.CurveIndex;
						builder.Append(curveIndex + StringLookup.GetString(1159768716));
					}
					return string.Format(StringLookup.GetString(1159802535), stringBuilder, Sense);
				}
			}
		}
	}
}
