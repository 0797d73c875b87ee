using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using devDept.Geometry;
using System.Text;
using devDept.Serialization;
using Mesh_IndexTriangle = devDept.Geometry.IndexTriangle;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents a boundary representation.
	/// </summary>
	public partial class Brep : Entity, IFace, ISelectionModeHost, IFaceSelectable
	{
		#region Nested Types

		/// <summary>
		/// Represents a face of the Brep.
		/// </summary>
		public partial class Face : ICloneable, ISerializable
		{
			internal enum tangentType { none, coplanar, coplanarOpposite, coincident, coincidentOpposite, tangent };

			internal booleanFailureType SplitByCurves(List<ICurve> imprints, Brep parentBrep, bool updateStitchList, Dictionary<int, List<int>> stitchList, List<int> modifiedFaces,
				List<Edge> newEdges, List<Point3D> newVertices, Dictionary<int, int> edgesDict, Dictionary<int, int> testcurveToEdge)
			{
				// Null lists are filled with copies of the Brep's own edges and vertices, so
				// indices into them match parentBrep until new entries are appended.
				if (newEdges == null)
					newEdges = (from od in parentBrep.Edges select (Edge)od.Clone()).ToList();
				if (newVertices == null)
					newVertices = (from od in parentBrep.Vertices select (Point3D)od.Clone()).ToList();

				if (Parametric != null && Parametric.Length != 0)
				{
					List<TrimCurve> imprints2d;
					// The face list is a deep copy; parentBrep.Faces is replaced only after the
					// split succeeds.
					List<Face> faces = parentBrep.DeepClone(parentBrep.Faces).ToList();

					int myFaceIndex = -1;
					for (int index = 0; index < parentBrep.Faces.Length; index++)
					{
						if (parentBrep.Faces[index] == this)
							myFaceIndex = index;

						Brep.FaceAboveLoopLevel(parentBrep.Faces[index], faces[index],false, null, 0d);
						Brep.MergeLoops(parentBrep.Faces[index], faces[index]);
					}

					Dictionary<int, Dictionary<double, int>> edgeParamVertices = new Dictionary<int, Dictionary<double, int>>();
					Dictionary<int, List<int>> imprintToEdges = new Dictionary<int, List<int>>();

					// adding trim curves to surface.
					double rebuildTolerance;
					List<ICurve> rebuildedImprints = new List<ICurve>(imprints.Count);
					List<ICurve> rebuildedImprints2 = new List<ICurve>(imprints.Count);
					Surface parametricSurface = (Surface)Parametric[0].Clone();

					devDept.Eyeshot.Entities.Surface.GetAsNurbs(parametricSurface, out int trimmingWasNotNurbs, out int trimmingWasNurbs, out Surface parametricSurfaceAsNurbs);

					rebuildTolerance = parentBrep.RebuildTolerance;

					// New imprint edge ids start past every existing edge id plus the imprint
					// count, so they cannot collide with real indices into newEdges. For example,
					// 10 edges and 3 imprints give seeds 14, 15 and 16 before AddOrFindEdge
					// assigns the real index.
					int edgeSeedIndex = parentBrep.Edges.Length + imprints.Count + 1;

					for (int i = 0; i < imprints.Count; ++i)
					{
						// An imprint that runs along a parameter line of the surface adds no new
						// boundary. If it lies on an existing edge, that edge is marked as split
						// on both sides; the imprint is skipped either way.
						if (parametricSurfaceAsNurbs.IsAlmostIsoparametric(imprints[i], rebuildTolerance, out bool _, out int edgeId))
						{
							if (edgeId != -1)
							{
								// existing BrepEdge found use it
								parentBrep.Edges[edgeId].SplitStatus = SplitEdgeStatus.OnBothEdges;
								newEdges[edgeId].SplitStatus = SplitEdgeStatus.OnBothEdges;
							}
							continue;
						}

						TrimCurve t = (TrimCurve)imprints[i];
						t.FromBooleanIntersection = true;
						t.EdgeIndex = edgeSeedIndex + i;
						rebuildedImprints2.Add(t);
						TrimCurve iii = (TrimCurve)t.Clone();
						iii.Reverse();
						rebuildedImprints.Add(iii);
					}

					// If every imprint was isoparametric, nothing splits the face, so it is
					// reported as not intersecting rather than failed.
					if (rebuildedImprints2.Count == 0)
						return booleanFailureType.NotIntersecting;

					// The face is split twice: once by the imprints as given and once by reversed
					// copies. Both sets of sub-surfaces go into front2D, and only the reversed
					// pass (arr2) is scanned for new edges. Either call returning -2 aborts the
					// boolean operation.
					int res = parentBrep.SplitSurfaceByCurves(Parametric[0], rebuildedImprints2, edgesDict, out rebuildTolerance, out List<Surface> front2D);
					int arr = parentBrep.SplitSurfaceByCurves(Parametric[0], rebuildedImprints, edgesDict, out rebuildTolerance, out List<Surface> arr2);
					front2D.AddRange(arr2);
					if (res == -2 || arr == -2) return booleanFailureType.Failed;

					// find the begin and end indexes of the edges belonging to the surface imprints collection (different offsets).
					// check edges geometry: if an edge already exists by adding the surface imprint.
					for (int s = 0; s < arr2.Count; s++)
					{
						for (int i = 0; i < arr2[s].Trimming.ContourList.Count; i++)
						{
							ICurve[] crvs = arr2[s].Trimming.ContourList[i].GetIndividualCurves();
							for (int j = 0; j < crvs.Length; j++)
							{
								if (((TrimCurve)crvs[j]).FromBooleanIntersection)
								{
									imprints2d = new List<TrimCurve>(arr2[s].Trimming.ContourList.Count)
									{
										(TrimCurve)crvs[j]
									};
									imprints2d[0].FaceInfo = new Brep.FaceInfo
									{
										BrepFaceIndex = myFaceIndex,
									};
									ICurve edge3d = imprints2d[0].Edge;

									int sv = -1;
									int ev = -1;
									Point3D t1 = edge3d.StartPoint;
									Point3D t2 = edge3d.EndPoint;

									Vertex v = new Vertex(t1.X, t1.Y, t1.Z);
									sv = Brep.FindVertex(v, parentBrep, imprints2d[0], newEdges, edgeParamVertices, testcurveToEdge, newVertices, false);
									if (sv == -1)
									{
										sv = newVertices.Count;
										newVertices.Add(v);
									}

									Vertex v2 = new Vertex(t2.X, t2.Y, t2.Z);
									ev = Brep.FindVertex(v2, parentBrep, imprints2d[0], newEdges, edgeParamVertices, testcurveToEdge, newVertices, false);
									if (ev == -1)
									{
										ev = newVertices.Count;
										newVertices.Add(v2);
									}

									Edge newEdgeBRep = new Edge(edge3d, sv, ev);

									int edgeindex = Brep.AddOrFindEdge(newEdgeBRep, newEdges, rebuildTolerance);
									if (!imprintToEdges.ContainsKey(imprints2d[0].EdgeIndex))
										imprintToEdges.Add(imprints2d[0].EdgeIndex, new List<int>());

									imprintToEdges[imprints2d[0].EdgeIndex].Add(edgeindex);

									imprints2d[0].EdgeIndex = edgeindex;
								}
							}
						}
					}

					Brep.SurfaceSurfaceIntersectionAlreadyExists(edgeParamVertices, newEdges, stitchList, true);

					// adding surface orrected orientation to loops
					Loop[][] parametricSurfaceLoops = new Loop[front2D.Count][];
					{
						for (int s = 0; s < front2D.Count; s++)
						{
							Region c = front2D[s].Trimming;
							// Sub-surface s becomes face index faces.Count - 1 + s. Sub-surface 0
							// keeps myFaceIndex, and each later one is appended in the same order
							// when faces is extended below. These indices must match the Parents
							// values written into the edges.
							int modifyIndex = s + (faces.Count - 1);
							List<Loop> boundaryLoopList = new List<Loop>(c.ContourList.Count);
							for (int l = 0; l < c.ContourList.Count; l++)
							{
								ICurve[] curves = c.ContourList[l].GetIndividualCurves();
								List<OrientedEdge> orientedEdgesList = new List<OrientedEdge>(curves.Length);

								int originalFaceLoopIndex = 0;
								// For each trim curve, the original loops are searched one by one.
								// i advances only when an edge is found; otherwise the next
								// original loop is tried. If no loop holds the curve, that curve
								// adds nothing and the loop ends.
								for (int i = 0; i < curves.Length && originalFaceLoopIndex < this.Loops.Length;)
								{
									bool findEdgeForCurve = false;
									OrientedEdge[] edges = this.Loops[originalFaceLoopIndex].Segments;
									TrimCurve curve = (TrimCurve)curves[i];
									int foundEdgeId = curve.EdgeIndex;

									// A trim curve with no edge index is allowed only when it is
									// degenerate, no longer than the rebuild tolerance. It is then
									// dropped; a longer one fails the split.
									if (curve.EdgeIndex == -1)
									{
										if (curve.Edge.Length() > parentBrep.RebuildTolerance)
											return booleanFailureType.Failed;

										i++;
										originalFaceLoopIndex = 0;
										continue;
									}
									else if (curve.FromBooleanIntersection)
									{
										// from boolean operations we have vertices with unwanted edges.
										if (imprintToEdges.ContainsKey(curve.EdgeIndex))
										{
											Edge orig_edge = null;
											// FindMatchingSplitEdge picks which of the edges
											// created for this imprint covers this piece of the
											// curve. If foundEdgeId is left equal to the imprint's
											// own seed id, no piece matched.
											parentBrep.FindMatchingSplitEdge(curve, imprintToEdges[foundEdgeId], edgesDict, newEdges, newEdges, newVertices, testcurveToEdge, rebuildTolerance, ref foundEdgeId, ref orig_edge);
											if (curve.EdgeIndex == foundEdgeId)
											{
												return booleanFailureType.Failed;
											}
										}
										else if (foundEdgeId > newEdges.Count - 1)
										{
											return booleanFailureType.Failed;
										}

										int curveIndex = foundEdgeId;
										// An edge keeps its curve direction in the loop only when
										// the imprint starts at the edge's start vertex and leaves
										// in the same tangent direction; any other match is
										// recorded as a reversed use of the shared edge.
										bool sense = Point3D.Distance(curve.Edge.StartPoint, newVertices[newEdges[curveIndex].StartPointIndex]) < rebuildTolerance &&
												Vector3D.AreCoincident(curve.Edge.StartTangent, newEdges[curveIndex].Curve.StartTangent);

										OrientedEdge b = new OrientedEdge(curveIndex, sense);
										orientedEdgesList.Add(b);

										findEdgeForCurve = true;

										curve.FromBooleanIntersection = false;
										curve.EdgeIndex = curveIndex;

										// An intersection edge gets its first parent from
										// whichever split face reaches it first and its second
										// from the face on the other side. Sub-surface 0 is
										// recorded under the original face index.
										if (newEdges[curveIndex].Parents == null)
										{
											newEdges[curveIndex].Parents = new int[2];

											if (s != 0)
												newEdges[curveIndex].Parents[0] = modifyIndex;
											else
												newEdges[curveIndex].Parents[0] = myFaceIndex;
										}
										else
										{
											if (s != 0)
												newEdges[curveIndex].Parents[1] = modifyIndex;
											else
												newEdges[curveIndex].Parents[1] = myFaceIndex;
										}
									}
									else
									{
										for (int j = 0; j < edges.Length; j++)
										{
											// The original edge matches either directly or through
											// stitchList, which maps an edge id to the edges it
											// was split into.
											if (edges[j].CurveIndex == foundEdgeId || (stitchList.ContainsKey(foundEdgeId) && stitchList[foundEdgeId].Contains(edges[j].CurveIndex)))
											{
												OrientedEdge orientedEdge = edges[j];

												orientedEdge = edges[j];
												findEdgeForCurve = true;

												int curveIndex = -1;

												if (stitchList.ContainsKey(foundEdgeId))
												{
													// When a stitched edge is shared, the neighbouring
													// face on the other side must have its loops
													// rewritten later by ReplaceSplitEdges. It is queued
													// unless it was already rebuilt in this pass.
													if (parentBrep.Edges[foundEdgeId].Parents.Length > 1)
													{
														if (newEdges[foundEdgeId].Parents[1] < parentBrep.Faces.Length && parentBrep.Faces[parentBrep.Edges[foundEdgeId].Parents[1]] != this)
														{
															int faceI = parentBrep.Edges[foundEdgeId].Parents[1];
															if (!modifiedFaces.Contains(faceI) && parentBrep.Faces[faceI].Visited == false)
																modifiedFaces.Add(faceI);
														}
														if (newEdges[foundEdgeId].Parents[0] < parentBrep.Faces.Length && parentBrep.Faces[newEdges[foundEdgeId].Parents[0]] != this)
														{
															int faceI = parentBrep.Edges[foundEdgeId].Parents[0];
															if (!modifiedFaces.Contains(faceI) && parentBrep.Faces[faceI].Visited == false)
																modifiedFaces.Add(faceI);
														}
													}

													stitchList.TryGetValue(foundEdgeId, out List<int> indexes);
													Edge orig_edge = null;
													curveIndex = parentBrep.FindMatchingSplitEdge(curve, indexes, edgesDict, newEdges, newEdges, newVertices, testcurveToEdge, rebuildTolerance, ref foundEdgeId, ref orig_edge);

													if (curveIndex == -1)
													{
														bool notfound = false;
														// No split piece matched the whole trim curve. The
														// curve is cut at the split edges' ends and matched
														// again. If the cut changed the contour, the curve
														// list is reread so i indexes the new pieces.
														List<ICurve> trimList = curves.ToList();
														if (Brep.SplitTrimCurveAtEdges(newEdges, indexes, i, trimList, false, ref curve, ref notfound))
														{
															curveIndex = parentBrep.FindMatchingSplitEdge(curve, indexes, edgesDict, newEdges, newEdges, newVertices, testcurveToEdge, rebuildTolerance, ref foundEdgeId, ref orig_edge);
															if (curveIndex == -1)
															{
																return booleanFailureType.Failed;
															}
														}
														else
														{
															return booleanFailureType.Failed;
														}

														if (notfound)
														{
															c.ContourList[l] = new CompositeCurve(trimList);
															curves = c.ContourList[l].GetIndividualCurves();
														}
													}
												}
												else
												{
													curveIndex = orientedEdge.CurveIndex;
												}

												// Only sub-surfaces after the first are new faces,
												// so only they move the edge's parent from this face
												// to modifyIndex.
												if (s != 0)
												{
													if (newEdges[curveIndex].Parents[0] < parentBrep.Faces.Length && parentBrep.Faces[newEdges[curveIndex].Parents[0]] == this)
													{
														newEdges[curveIndex].Parents[0] = modifyIndex;
													}
													else if (newEdges[curveIndex].Parents[1] < parentBrep.Faces.Length && parentBrep.Faces[newEdges[curveIndex].Parents[1]] == this)
													{
														newEdges[curveIndex].Parents[1] = modifyIndex;
													}
												}

												newEdges[curveIndex].Visited = true;
												curve.EdgeIndex = curveIndex;
												curve.Edge.EdgeIndex = curveIndex;

												bool sense = Point3D.Distance(curve.Edge.StartPoint, newVertices[newEdges[curveIndex].StartPointIndex]) < rebuildTolerance &&
														Vector3D.AreCoincident(curve.Edge.StartTangent, newEdges[curveIndex].Curve.StartTangent);

												orientedEdgesList.Add(new OrientedEdge(curveIndex, sense));

												break;
											}
										}
									}
									if (findEdgeForCurve)
									{
										i++;
										originalFaceLoopIndex = 0;
									}
									else originalFaceLoopIndex++;
								}

								if (orientedEdgesList.Count > 0)
								{
									// Loops built here always get sense true, whatever the sense
									// of the face's original loops.
									Loop sLoop = new Loop(orientedEdgesList.ToArray(), true);
									boundaryLoopList.Add(sLoop);
								}

								parametricSurfaceLoops[s] = boundaryLoopList.ToArray();
							}
						}
					}

					if (parametricSurfaceLoops == null)
						return booleanFailureType.Failed;

					for (int l = 0; l < parametricSurfaceLoops.Length; l++)
					{
						Loop[] currentSurfaceLoop = parametricSurfaceLoops[l];
						// The first piece replaces this face in place, keeping its index. Every
						// other piece becomes a new face that copies its surface, plane and
						// colour. All pieces are marked visited so they are not split again in the
						// same operation.
						if (l == 0)
						{
							faces[myFaceIndex].Loops = currentSurfaceLoop;
							faces[myFaceIndex].Parametric = new[] { front2D[l] };
							faces[myFaceIndex].Visited = true;
							faces[myFaceIndex].needRebuild = false;
						}
						else
						{
							AnalyticSurf newSurf = (AnalyticSurf)Surface.Clone();
							newSurf.Index = faces.Count;
							Plane newPlane = plane != null ? (Plane)plane.Clone() : null;
							faces.Add(new Face(newSurf, currentSurfaceLoop, Sense, null)
							{
								Parametric = new[] { front2D[l] },
								needRebuild = false,
								planeAlreadySet = planeAlreadySet,
								plane = newPlane,
								Visited = true,
								Color = faces[myFaceIndex].Color
							});
						}
					}
					Visited = true;

					// Faces that were already rebuilt are skipped, because their loops already
					// refer to the split edges.
					foreach (int i in modifiedFaces)
					{
						if (faces[i].Visited == false)
							faces[i].ReplaceSplitEdges(stitchList, newEdges, updateStitchList);
					}

					// The new edges, faces and vertices are written back together at the end, so a
					// failure return earlier leaves parentBrep's arrays unchanged.
					parentBrep.Edges = newEdges.ToArray();
					parentBrep.Faces = faces.ToArray();
					parentBrep.Vertices = newVertices.ToArray();

					if (updateStitchList)
						Brep.ResetTopologyFlags(parentBrep.Vertices, parentBrep.Edges, parentBrep.Faces, parentBrep.Inners,false);

					return booleanFailureType.Success;
				}
				return booleanFailureType.Failed;
			}

			/// <summary>
			/// Moves the edge's end vertices from originalFace to newFace. A vertex that did not
			/// list originalFace gets newFace appended, so it is never left without the new parent.
			/// </summary>
			static void ReplaceEdgeParent(List<Point3D> vertices, Edge edge, int originalFace, int newFace)
			{
				// start point
				Vertex startPoint = (Vertex)vertices[edge.StartPointIndex];
				if (!startPoint.ReplaceParent(originalFace, newFace))
				{
					int[] tmp = startPoint.Parents;
					Array.Resize(ref tmp, (tmp?.Length ?? 0) + 1);
					tmp[tmp.Length - 1] = newFace;
					startPoint.Parents = tmp;
				}

				//end points
				Vertex endPoint = (Vertex)vertices[edge.EndPointIndex];
				if (!endPoint.ReplaceParent(originalFace, newFace))
				{
					int[] tmp = endPoint.Parents;
					Array.Resize(ref tmp, (tmp?.Length ?? 0) + 1);
					tmp[tmp.Length - 1] = newFace;
					endPoint.Parents = tmp;
				}
			}

			/// <summary>
			/// Rewrites each loop of this face so that every edge that was split (a key in
			/// stitchList) is replaced by its pieces in loop order.
			/// </summary>
			internal void ReplaceSplitEdges(Dictionary<int, List<int>> stitchList, List<Edge> edges, bool updateStitchList)
			{
				for (int l = 0; l < Loops.Length; l++)
				{
					List<OrientedEdge> orientedEdges = new List<OrientedEdge>(Loops[l].Segments.Length);

					int len = Loops[l].Segments.Length;
					for (int i = 0; i < len; i++)
					{
						if (stitchList.ContainsKey(Loops[l].Segments[i].CurveIndex))
						{
							List<int> indexes = stitchList[Loops[l].Segments[i].CurveIndex];

							bool addEdge = false;

							if (Loops[l].Segments[i].Sense)
							{
								// A forward segment is already expanded if the segment count - 1
								// places ahead, wrapping around, is the last piece. For example, 3
								// pieces at i = 5 in a 6-segment loop check index 1. In that case
								// the segment is kept as it is.
								int index = (i + (indexes.Count - 1)) % Loops[l].Segments.Length;
								if (Loops[l].Segments.Length < indexes.Count || Loops[l].Segments[index].CurveIndex != indexes[indexes.Count - 1])
								{
									addEdge = true;
									for (int k = 0; k < indexes.Count; k++)
									{
										orientedEdges.Add(new OrientedEdge(indexes[k], Loops[l].Segments[i].Sense));
									}
								}
								else
								{
									orientedEdges.Add(Loops[l].Segments[i]);
								}
							}
							else
							{
								// A reversed segment lists its pieces from last to first, so the
								// check looks backwards by the piece count - 1. A negative index
								// means it has not been expanded.
								int index = i == 0 ? Loops[l].Segments.Length - (indexes.Count - 1) : i - (indexes.Count - 1);
								if (index < 0 || Loops[l].Segments[index].CurveIndex != indexes[indexes.Count - 1])
								{
									addEdge = true;
									for (int k = indexes.Count - 1; k >= 0; k--)
									{
										orientedEdges.Add(new OrientedEdge(indexes[k], Loops[l].Segments[i].Sense));
									}
								}
								else
								{
									orientedEdges.Add(Loops[l].Segments[i]);
								}
							}
							// The trim curves of the first contour are split to match the new
							// pieces, keeping the parametric boundary in step with the loop.
							if (updateStitchList && addEdge)
							{
								bool changeDummy = false;
								List<ICurve> dummyCrves = Parametric[0].Trimming.ContourList[0].GetIndividualCurves().ToList();
								TrimCurve c = null;
								int idx = -1;
								for (int j = 0; j < dummyCrves.Count; j++)
								{
									if (dummyCrves[j].EdgeIndex == Loops[l].Segments[i].CurveIndex)
									{
										c = (TrimCurve)dummyCrves[j];
										idx = j;
										break;
									}
								}
								Brep.SplitTrimCurveAtEdges(edges, indexes, idx, dummyCrves, true, ref c, ref changeDummy);

								if (changeDummy)
									Parametric[0].Trimming.ContourList[0] = new CompositeCurve(dummyCrves);
							}
						}
						else
						{
							orientedEdges.Add(Loops[l].Segments[i]);
						}
					}

					Loops[l] = new Loop(orientedEdges.ToArray(), Loops[l].Sense);
				}
			}
		}

		/// <summary>
		/// Represents an outer or inner boundary of a face.
		/// </summary>
		[Serializable]
		public class Loop : ISerializable, ICloneable
		{
			/// <summary>
			/// References the array of edges defining the loop.
			/// </summary>
			public OrientedEdge[] Segments;

			/// <summary>
			/// Represents the sense of the loop. Used in combination with the face orientation to determine whether this loop refers to the outer or inner boundary of the face.
			/// Boundaries are OuterLoops when Brep.Face.Sense == Loop.Sense otherwise InnerLoops.
			/// </summary>
			public bool Sense;

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="segments">Array of oriented edges.</param>
			public Loop(OrientedEdge[] segments)
			{
				Segments = segments;
				Sense = true;
			}

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="segments">Array of oriented edges.</param>
			/// <param name="sense">The sense of the loop.</param>
			public Loop(OrientedEdge[] segments, bool sense)
			{
				Segments = segments;
				Sense = sense;
			}

			#region ICloneable Members

			/// <summary>
			/// Returns a copy of the current <see cref="Loop"/>.
			/// </summary>
			/// <returns>A copy of the current <see cref="Loop"/>.</returns>
			protected Loop(Loop another)
			{
				Segments = new OrientedEdge[another.Segments.Length];

				for (int i = 0; i < another.Segments.Length; i++)
				{
					// OrientedEdge is a struct, so copying the elements is enough to make a
					// separate copy of the array.
					Segments[i] = another.Segments[i];
				}

				Sense = another.Sense;
			}

			/// <summary>
			/// Returns a copy of the current <see cref="Loop"/>.
			/// </summary>
			/// <returns>A copy of the current <see cref="Loop"/>.</returns>
			public virtual System.Object Clone()
			{
				return new Loop(this);
			}

			#endregion

			#region ISerializable Members

			/// <summary>
			/// Used by the runtime serialization infrastructure to serialize an instance of the <see cref="Loop"/> class.
			/// </summary>
			/// <param name="info">Data needed to serialize or deserialize an object.</param>
			/// <param name="ctxt">Source and destination of a particular serialized stream.</param>
			public Loop(SerializationInfo info, StreamingContext ctxt)
			{
				Segments = (OrientedEdge[])info.GetValue(nameof(Segments), typeof(OrientedEdge[]));
				Sense = info.GetBoolean(nameof(Sense));
			}

			/// <summary>
			/// Returns a serializable surrogate for this instance.
			/// </summary>
			public virtual BrepLoopSurrogate ConvertToSurrogate()
			{
				return new BrepLoopSurrogate(this);
			}

			/// <summary>
			/// Returns the data necessary to serialize the <see cref="Loop"/>.
			/// </summary>
			/// <param name="info">Data needed to serialize or deserialize an object.</param>
			/// <param name="ctxt">Source and destination of a particular serialized stream.</param>
			public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
			{
				info.AddValue(nameof(Segments), Segments);
				info.AddValue(nameof(Sense), Sense);
			}

			#endregion

			/// <summary>
			/// Retrieves a representative string about the current object.
			/// </summary>
			public override string ToString()
			{
				StringBuilder list = new StringBuilder();
				foreach (OrientedEdge s in this.Segments)
				{
					list.Append(s.CurveIndex.ToString() + ",");
				}
				return string.Format("Segments: {0}Sense: {1}", list, this.Sense);
			}

			#region Xml

			/// <summary>
			/// Serialize to XML.
			/// </summary>
			public XElement GetXElement()
			{

				XElement xel = new XElement("Loop",
																		new XAttribute("Sense", Convert.ToInt16(this.Sense)));

				foreach (OrientedEdge s in this.Segments)
				{
					xel.Add(new XElement("Segment", new XAttribute("CurveIndex", s.CurveIndex), new XAttribute("Sense", Convert.ToInt16(s.Sense))));
				}

				return xel;
			}
			#endregion

			/// <summary>
			/// Normalizes a loop with sense false into one with sense true. This changes the stored
			/// segments, so callers see the reversed array afterwards.
			/// </summary>
			internal OrientedEdge[] GetOrientedSegments()
			{
				if (Sense == false)
					ReverseSegments();
				return Segments;
			}

			internal void ReverseSegments()
			{
				// Reversing the order alone would run the loop backwards over edges still pointing
				// the old way, so each segment's sense is flipped as well.
				OrientedEdge[] newArr = Segments.Reverse().ToArray();
				for (int i = 0; i < newArr.Length; i++)
				{
					newArr[i] = new OrientedEdge(newArr[i].CurveIndex, !newArr[i].Sense);
				}
				Segments = newArr;
				Sense = true;
			}
		}

		/// <summary>
		/// Represents an oriented edge (used to define Loops).
		/// </summary>
		[Serializable]
		public struct OrientedEdge
		{
			#region Methods
			/// <summary>
			/// Returns a serializable surrogate for this instance.
			/// </summary>
			public BrepOrientedEdgeSurrogate ConvertToSurrogate()
			{
				return new BrepOrientedEdgeSurrogate(this);
			}

			/// <summary>
			/// Retrieves a representative string about the current object.
			/// </summary>
			public override string ToString()
			{
				return string.Format("CurveIndex: {0}Sense: {1}", this.CurveIndex, this.Sense);
			}

			/// <summary>
			/// Returns the oriented curve referred by this instance.
			/// </summary>
			/// <param name="edges">List of edges belonging to the same Brep of the loop.</param>
			public ICurve GetOrientedCurve(Edge[] edges)
			{
				// The curve is cloned before it is reversed so that the shared edge's geometry is
				// never changed.
				ICurve c = (ICurve)((Entity)edges[CurveIndex].Curve).Clone();
				if (!Sense) c.Reverse();

				return c;
			}

			/// <summary>
			/// Returns the start point of this OrientedEdge.
			/// </summary>
			/// <param name="vertices">List of vertices belonging to the same Brep of the OrientedEdge.</param>
			/// <param name="edges">List of edges belonging to the same Brep of the OrientedEdge.</param>
			public Point3D GetStartVertex(IList<Point3D> vertices, IList<Edge> edges)
			{
				// A reversed edge is walked from its end vertex, so start and end are swapped.
				return Sense ? vertices[edges[CurveIndex].StartPointIndex] : vertices[edges[CurveIndex].EndPointIndex];
			}

			/// <summary>
			/// Returns the start point of the underlying Curve (rather than the start vertex).
			/// </summary>
			/// <param name="edges">List of edges belonging to the same Brep of the OrientedEdge.</param>
			public Point3D GetStartPoint(IList<Edge> edges)
			{
				return Sense ? edges[CurveIndex].Curve.StartPoint : edges[CurveIndex].Curve.EndPoint;
			}

			/// <summary>
			/// Returns the end point of this OrientedEdge.
			/// </summary>
			/// <param name="vertices">List of vertices belonging to the same Brep of the OrientedEdge.</param>
			/// <param name="edges">List of edges belonging to the same Brep of the OrientedEdge.</param>
			public Point3D GetEndVertex(IList<Point3D> vertices, IList<Edge> edges)
			{
				return Sense ? vertices[edges[CurveIndex].EndPointIndex] : vertices[edges[CurveIndex].StartPointIndex];
			}

			/// <summary>
			/// Returns the end point of the underlying Curve (rather than the end vertex).
			/// </summary>
			/// <param name="edges">List of edges belonging to the same Brep of the OrientedEdge.</param>
			public Point3D GetEndPoint(IList<Edge> edges)
			{
				return Sense ? edges[CurveIndex].Curve.EndPoint : edges[CurveIndex].Curve.StartPoint;
			}
			#endregion // Methods

			#region Constructors

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="curveIndex">Index of the curve.</param>
			/// <param name="sense">Defines the orientation of the OrientedEdge.</param>
			public OrientedEdge(int curveIndex, bool sense = true)
			{
				CurveIndex = curveIndex;
				Sense = sense;
			}

			#endregion // Constructors

			#region Public Fields

			/// <summary>
			/// Defines the orientation of the edge with respect to its curve.
			/// </summary>
			public bool Sense;

			/// <summary>
			/// References the index of the curve.
			/// </summary>
			public int CurveIndex;
			#endregion // Public Fields
		}

		/// <summary>
		/// Represents a mesh which can be interactively selected and manipulated.
		/// </summary>
		internal class TessellationMesh : Mesh
		{
			#region Properties
			/// <summary>
			/// Gets or sets a value that represents the scaling of the texture on the x-axis.
			/// </summary>
			public float TextureScaleU { get; set; } = 1f;

			/// <summary>
			/// Gets or sets a value that represents the scaling of the texture on the y-axis.
			/// </summary>
			public float TextureScaleV { get; set; } = 1f;
			#endregion // Properties

			#region Constructors

			public TessellationMesh(IList<Point3D> vertices, IList<IndexTriangle> triangles) : base(vertices, triangles) { }

			#endregion // Constructors

			#region Public Properties
			/// <summary>
			/// Gets or sets a value that represents the offset of the texture on the x-axis.
			/// </summary>
			public float TextureOffsetU { get; set; }

			/// <summary>
			/// Gets or sets a value that represents the offset of the texture on the y-axis.
			/// </summary>
			public float TextureOffsetV { get; set; }

			#endregion // Public Properties

			#region ICloneable Members

			/// <summary>
			/// Returns a copy of the current <see cref="TessellationMesh"/>
			/// </summary>     
			protected TessellationMesh(TessellationMesh another) : base(another)
			{
				TextureScaleU = another.TextureScaleU;
				TextureScaleV = another.TextureScaleV;
				TextureOffsetU = another.TextureOffsetU;
				TextureOffsetV = another.TextureOffsetV;
			}

			/// <summary>
			/// Returns a copy of the current <see cref="TessellationMesh"/>
			/// </summary>     
			public override object Clone()
			{
				return new TessellationMesh(this);
			}
			#endregion

			#region ISerialization

			/// <summary>
			/// Returns a serializable surrogate for this instance.
			/// </summary>
			public override EntitySurrogate ConvertToSurrogate()
			{
				return new BrepTessellationMeshSurrogate(this);
			}
			#endregion // ISerialization
		}

		/// <summary>
		/// Represents a Brep vertex.
		/// </summary>
		[Serializable]
		public class Vertex : Point3D
		{
			#region Public Fields

			/// <summary>
			/// Represents and array of face indexes that are parents of this vertex.
			/// </summary>
			public int[] Parents;

			internal bool Visited;

			#endregion // Public Fields

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="x">X Coordinate.</param>
			/// <param name="y">Y Coordinate.</param>
			/// <param name="z">Z Coordinate.</param>
			public Vertex(double x, double y, double z = 0) : base(x, y, z) { Visited = false; }

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="coords">Array of coordinates.</param>
			public Vertex(double[] coords) : base(coords) { Visited = false; }

			/// <summary>
			/// Returns a deep copy of an existing Brep.Vertex.
			/// </summary>
			protected Vertex(Vertex another)
				: base(another)
			{
				if (another.Parents != null)
				{
					this.Parents = new int[another.Parents.Length];
					Array.Copy(another.Parents, this.Parents, another.Parents.Length);
				}

				// A copy starts unvisited, whatever the state of the vertex it was copied from.
				Visited = false;
			}

			#region ICloneable Members

			/// <summary>
			/// Returns a deep copy of the current <see cref="Vertex"/>.
			/// </summary>
			public override object Clone()
			{
				return new Vertex(this);
			}

			#endregion

			/// <summary>
			/// Returns a text description of the vertex and its parents.
			/// </summary>
			public string Dump()
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(StringResolver.GetString(-436304569) + ToString());
				if (Parents != null)
				{
					if (Parents.Length > 1)
					{
						// With several parents the text is appended without a final line break,
						// unlike the single-parent case.
						sb.Append(StringResolver.GetString(-436304522) + Parents[0].ToString());
						for (int i = 1; i < Parents.Length; i++)
						{
							sb.Append(StringResolver.GetString(-436497321) + Parents[i].ToString());
						}
					}
					else if (Parents.Length == 1)
					{
						sb.AppendLine(StringResolver.GetString(-436304522) + Parents[0].ToString());
					}
				}
				return sb.ToString();
			}

			#region ISerializable Members

			/// <summary>
			/// Used by the runtime serialization infrastructure to serialize an instance of the <see cref="Vertex"/> class.
			/// </summary>
			/// <param name="info">Data needed to serialize or deserialize an object.</param>
			/// <param name="ctxt">Source and destination of a particular serialized stream.</param>
			public Vertex(SerializationInfo info, StreamingContext ctxt)
			{
				Parents = (int[])info.GetValue(nameof(Parents), typeof(int[]));
			}

			/// <summary>
			/// Returns a serializable surrogate for this instance.
			/// </summary>
			public override Point2DSurrogate ConvertToSurrogate()
			{
				return new BrepVertexSurrogate(this);
			}

			/// <summary>
			/// Returns the data necessary to serialize the <see cref="Vertex"/>.
			/// </summary>
			/// <param name="info">Data needed to serialize or deserialize an object.</param>
			/// <param name="ctxt">Source and destination of a particular serialized stream.</param>
			public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
			{
				info.AddValue(nameof(Parents), Parents);
			}

			#endregion

			#region Xml

			/// <summary>
			/// Serialize to XML.
			/// </summary>
			public override XElement GetXElement()
			{
				XElement xel = new XElement("Vertex",
																		new XAttribute("Parents", Utility.IntArrayToString(Parents)));
				xel.Add(base.GetXElement());
				return xel;
			}
			#endregion

			/// <summary>
			/// Removes every occurrence of the value from Parents, not only the first. A null or
			/// empty array is left as it is.
			/// </summary>
			internal void RemoveParent(int edge)
			{
				if (Parents == null || Parents.Length == 0)
					return;

				List<int> newParents = new List<int>(Parents.Length);
				for (int i = 0; i < Parents.Length; i++)
				{
					if (Parents[i] != edge)
					{
						newParents.Add(Parents[i]);
					}
				}
				Parents = newParents.ToArray();
			}

			/// <summary>
			/// Only the first matching parent is replaced. Returns false when Parents is null or
			/// does not contain originalParent, so callers can append the new parent instead.
			/// </summary>
			internal bool ReplaceParent(int originalParent, int newParent)
			{
				if (Parents == null)
					return false;

				for (int i = 0; i < Parents.Length; i++)
				{
					if (Parents[i] == originalParent)
					{
						Parents[i] = newParent;
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// A vertex qualifies only with exactly two distinct parents. Both referenced edges
			/// must have the same two parent faces, in either order, and the same curve type. Their
			/// tangents at this vertex must be parallel, and neither curve may lie on a seam of any
			/// parent face's parametric surface.
			/// </summary>
			internal bool IsMergeable(int index, Edge[] edges, Face[] faces)
			{
				if (Parents.Length != 2 || Parents[0] == -1 || Parents[1] == -1)
					return false;

				int faceIndex1 = Parents[0];
				int faceIndex2 = Parents[1];
				if (faceIndex1 == faceIndex2)
					return false;

				Edge edgeb1 = edges[faceIndex1];
				Edge edgeb2 = edges[faceIndex2];

				if (edgeb1.Parents.Length != 2 || edgeb2.Parents.Length != 2)
					return false;

				if ((edgeb1.Parents[0] != edgeb2.Parents[0] && edgeb1.Parents[0] != edgeb2.Parents[1]) ||
						(edgeb1.Parents[1] != edgeb2.Parents[0] && edgeb1.Parents[1] != edgeb2.Parents[1]))
				{
					return false;
				}

				Brep.Face brepFace1 = faces[edgeb1.Parents[0]];
				Brep.Face brepFace2 = faces[edgeb1.Parents[1]];
				if (brepFace1 == null || IsAtSurfacePole(brepFace1.Surface))
					return false;

				if (brepFace2 == null || IsAtSurfacePole(brepFace2.Surface))
					return false;

				ICurve edgeCurve1 = edgeb1.Curve;
				ICurve edgeCurve2 = edgeb2.Curve;

				if (edgeCurve1.GetType() != edgeCurve2.GetType())
					return false;

				// The tangent is taken at whichever end of the edge sits at this vertex.
				Vector3D tangent1 = edgeb1.StartPointIndex == index ? edgeCurve1.StartTangent : edgeCurve1.EndTangent;
				Vector3D tangent2 = edgeb2.StartPointIndex == index ? edgeCurve2.StartTangent : edgeCurve2.EndTangent;

				if (Vector3D.AreParallel(tangent1, tangent2))
				{
					if (faces[edgeb1.Parents[0]].Parametric != null)
					{
						if (faces[edgeb1.Parents[0]].Parametric[0].IsOnSeamU(edgeCurve1, 0) || faces[edgeb1.Parents[0]].Parametric[0].IsOnSeamV(edgeCurve1, 0))
							return false;
					}
					if (faces[edgeb1.Parents[1]].Parametric != null)
					{
						if (faces[edgeb1.Parents[1]].Parametric[0].IsOnSeamU(edgeCurve1, 0) || faces[edgeb1.Parents[1]].Parametric[0].IsOnSeamV(edgeCurve1, 0))
							return false;
					}

					if (faces[edgeb2.Parents[0]].Parametric != null)
					{
						if (faces[edgeb2.Parents[0]].Parametric[0].IsOnSeamU(edgeCurve2, 0) || faces[edgeb2.Parents[0]].Parametric[0].IsOnSeamV(edgeCurve2, 0))
							return false;
					}

					if (faces[edgeb2.Parents[1]].Parametric != null)
					{
						if (faces[edgeb2.Parents[1]].Parametric[0].IsOnSeamU(edgeCurve2, 0) || faces[edgeb2.Parents[1]].Parametric[0].IsOnSeamV(edgeCurve2, 0))
							return false;
					}
					return true;
				}
				return false;
			}

			/// <summary>
			/// A vertex lying at a pole of a sphere, or of a surface revolved from an arc centred
			/// on the axis origin, counts as a pole. Points within 1e-6 of origin ± axisZ·radius
			/// match, since the squared distance must be under 1e-12.
			/// </summary>
			private bool IsAtSurfacePole(AnalyticSurf surface)
			{
				// surface of revolution of an arc
				if (surface is RevolvedSurf ss && ss.Generatrix is Arc)
				{
					Arc pathCurve = ss.Generatrix as Arc;

					if (Point3D.DistanceSquared(pathCurve.Center, ss.Plane.Origin) < 1e-12)
					{
						Point3D seam1 = ss.Plane.Origin + ss.Plane.AxisZ * pathCurve.Radius;
						Point3D seam2 = ss.Plane.Origin - ss.Plane.AxisZ * pathCurve.Radius;

						return Point3D.DistanceSquared(this, seam1) < 1e-12 || Point3D.DistanceSquared(this, seam2) < 1e-12;
					}
				}

				// sphere
				if (surface is SphericalSurf s)
				{
					Point3D seam1 = s.Plane.Origin + s.Plane.AxisZ * s.Radius;
					Point3D seam2 = s.Plane.Origin - s.Plane.AxisZ * s.Radius;
					if (Point3D.DistanceSquared(this, seam1) < 1e-12 || Point3D.DistanceSquared(this, seam2) < 1e-12)
						return true;
				}
				return false;
			}

		}
		#endregion // Nested Types
	}
}
