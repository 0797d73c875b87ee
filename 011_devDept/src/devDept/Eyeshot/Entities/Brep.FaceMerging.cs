/*
 * Merges faces of a boundary representation that meet smoothly along shared edges, and then
 * rebuilds a compact topology. MergeFaces works on a clone. For each candidate edge it calls
 * RebuildFaceLoops, which joins the loops of the edge's second parent face into the first parent
 * face and marks every consumed shared edge in the curveDone array. JoinEdgesAtVertices then fuses
 * pairs of edges that meet at removable seam vertices. Reindex then drops dead vertices, edges and
 * faces and renumbers every cross-reference. Only after these steps are the clone's arrays
 * assigned back to this Brep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// Merges contiguous surface of the <see cref="Brep"/>
		/// The number of eliminated faces is returned.
		/// </summary>
		/// <returns>Number of removed faces, -1 if the merge fails</returns>
		public int MergeFaces()
		{
			// All removal and renumbering is done on the clone. The vertex, edge, face and
			// inner-shell fields of this are assigned from it only after JoinEdgesAtVertices has
			// returned something other than -1.
			Brep clone = (Brep)Clone();
			bool[] curveDone;
			int[][] faces;
			int i, j;
			int nRemovedCurves = 0;

			// One removed-face counter per shell: slot 0 counts the main face array and slot k
			// counts inners[k-1]. The returned total is the sum of these counters.
			int[] faceRemovedList = new int[clone.inners.GetLength(0) + 1];

			// Per-shell redirect map, shaped like the face arrays and filled with -1. When face k
			// is merged into face m, faces[shell][k] becomes m, and Reindex follows these links to
			// find the face that survives.
			faces = new int[clone.inners.Length + 1][];
			for (i = 0; i < faces.Length; i++)
			{
				if (i == 0)
					faces[i] = new int[clone.faceArray.Length];
				else
					faces[i] = new int[clone.inners[i - 1].Length];
				for (j = 0; j < faces[i].Length; j++)
				{
					faces[i][j] = -1;
					if (i == 0)
					{
						// Before any test runs, the original face's parametric surfaces and
						// boolean-plane data are copied onto the clone face at the same index,
						// because every later test reads Surface and BooleanPlane on the clone. A
						// null BooleanPlane stays null through ?. .
						CopyParametricSurfaces(faceArray[j], clone.faceArray[j], false, null, 0d);
						clone.faceArray[j].HasBooleanPlane = faceArray[j].HasBooleanPlane;
						clone.faceArray[j].BooleanPlane = (Plane)faceArray[j].BooleanPlane?.Clone();
					}
					else
					{
						CopyParametricSurfaces(inners[i - 1][j], clone.inners[i - 1][j], false, null, 0d);
						clone.inners[i - 1][j].HasBooleanPlane = inners[i - 1][j].HasBooleanPlane;
						clone.inners[i - 1][j].BooleanPlane = (Plane)inners[i - 1][j].BooleanPlane?.Clone();
					}
				}
			}

			// Shared with RebuildFaceLoops by ref. An edge set here, or set there, is skipped by
			// this loop and is dropped by Reindex.
			curveDone = new bool[clone.edgeItems.Length];

			for (i = 0; i < clone.edgeItems.Length; i++)
			{
				var edge = clone.edgeItems[i];
				ICurve edgeCurve;

				// An edge is a candidate only if it is not yet consumed and CheckSmoothJoin
				// returns true. That call also reports through shellHasToBeSorted whether the
				// shell needs sorting, which later decides whether the sense may be copied.
				if (!curveDone[i] && edge.CheckSmoothJoin(clone.faceArray, out bool shellHasToBeSorted, clone.inners))
				{
					// This is the face at the edge's first parent index. If the edge curve lies on
					// its surface, the edge is left untouched and is not marked done.
					var secondFace = edge.ShellIndex == 0 ? clone.faceArray[edge.Parents[0]] : clone.inners[edge.ShellIndex - 1][edge.Parents[0]];

					// This test reads the face array of the shell the edge belongs to.
					bool liesOn = secondFace != null && secondFace.Surface.LiesOn((ICurve)clone.edgeItems[i].Curve, out _);

					// If the curve lies on the second face we skip this iteration
					if (liesOn) continue;

					// The edge is consumed from here on and is unlinked from both of its end
					// vertices. A vertex left with no parent edges is later dropped by Reindex.
					curveDone[i] = true;
					nRemovedCurves++;

					((Vertex)clone._vertices[edge.StartPointIndex]).RemoveParent(i);
					((Vertex)clone._vertices[edge.EndPointIndex]).RemoveParent(i);

					// Parents[0] is the face that survives and Parents[1] is the face that is
					// absorbed. Both are looked up in the edge's own shell: index 0 is faceArray
					// and index k is inners[k-1].
					int secondHasParent1Index = edge.Parents[0];
					int secondHasParent2Index = edge.Parents[1];
					Face firstFace = edge.ShellIndex == 0 ? clone.faceArray[secondHasParent1Index] : clone.inners[edge.ShellIndex - 1][secondHasParent1Index];
					Face secondFace2 = edge.ShellIndex == 0 ? clone.faceArray[secondHasParent2Index] : clone.inners[edge.ShellIndex - 1][secondHasParent2Index];

					if (firstFace != null)
					{
						// This block runs only for a face flagged as having a boolean plane whose
						// BooleanPlane object is null. It may rotate the face surface before the
						// loops are rebuilt.
						if (firstFace.HasBooleanPlane && firstFace.BooleanPlane == null)
						{
							int indCylinder = -1;
							bool isOnlyCylinder = true;

							// Collects the distinct indices that LiesOn reports for the outer-loop
							// segments lying on the surface.
							var edges = new HashSet<int>();
							foreach (var edgeCurves in firstFace.Loops[0].Segments)
							{
								var edgeCurve2 = clone.edgeItems[edgeCurves.CurveIndex].Curve;
								if (firstFace.Surface.LiesOn((ICurve)edgeCurve2, out int indCylinderEdge))
								{
									edges.Add(indCylinderEdge);
								}
							}

							// A toroidal surface clears isOnlyCylinder only when both index 0 and
							// index 1 were reported. A cylindrical surface clears it when any
							// index was reported. Only while the flag stays true can the rotation
							// below be applied.
							if (firstFace.Surface is ToroidalSurf)
							{
								if (edges.Contains(0) && edges.Contains(1))
									isOnlyCylinder = false;
							}
							else if (firstFace.Surface is CylindricalSurf)
							{
								if (edges.Count >= 1)
									isOnlyCylinder = false;
							}

							// Walks the outer loop again and skips the edge being merged (index
							// i).
							foreach (var edgeCurves in firstFace.Loops[0].Segments)
							{
								if (edgeCurves.CurveIndex != i)
								{
									edgeCurve = clone.edgeItems[edgeCurves.CurveIndex].Curve;
									Plane plane1 = new Plane(((PlanarSurf)firstFace.Surface).Plane.Origin, ((PlanarSurf)firstFace.Surface).Plane.AxisX, ((PlanarSurf)firstFace.Surface).Plane.AxisZ);

									if ((edgeCurve is Circle && (firstFace.Surface is ToroidalSurf || firstFace.Surface is SphericalSurf))
										|| (edgeCurve is Line && firstFace.Surface is CylindricalSurf))
									{
										bool edgeExists = firstFace.Surface.LiesOn(edgeCurve, out int indCylinderToCheck);
										if (edgeExists)
										{
											// The walk stops at the first on-surface circle or
											// line when the surface is not toroidal, or when that
											// curve reports an index different from the one
											// already recorded. Otherwise the first reported index
											// is kept in indCylinder.
											if (indCylinder != -1 && indCylinder != indCylinderToCheck ||
												firstFace.Surface.GetType() != typeof(ToroidalSurf))
											{
												break;
											}
											else
											{
												indCylinder = indCylinderToCheck;
											}
										}
										else
										{
											// A curve that is not on the surface but satisfies
											// LiesAt with a different index drives the
											// realignment.
											bool edgeToBeChanged = firstFace.Surface.LiesAt(edgeCurve, out int indCylinderAtToChange);
											if (edgeToBeChanged && indCylinderAtToChange != indCylinder && isOnlyCylinder)
											{
												// The edge's start point is projected onto the
												// planar surface, and the unit vector from the plane
												// origin to it becomes the new X axis. If that
												// vector is zero and the curve is planar, the
												// curve's own plane is used instead.
												Point3D ptToPlane = ((PlanarSurf)firstFace.Surface).Plane.PointAt(((PlanarSurf)firstFace.Surface).Plane.Project(edgeCurve.StartPoint));
												Vector3D originVec = new Vector3D(plane1.Origin, ptToPlane);
												originVec.Normalize();
												Plane plane2;
												if (edgeCurve is PlanarEntity && originVec.IsZero)
												{
													originVec = ((PlanarEntity)edgeCurve).Plane.AxisX;
													plane2 = ((PlanarEntity)edgeCurve).Plane;
												}
												else
												{
													plane2 = new Plane(plane1.Origin, originVec, Vector3D.Cross(((PlanarSurf)firstFace.Surface).Plane.AxisZ, originVec));
												}

												// Rotates the surface from its current plane onto
												// plane2. If the merged edge's curve then lies on
												// the surface, the inverse transform is applied,
												// which puts the surface back as it was.
												Align3D xform = new Align3D(((PlanarSurf)firstFace.Surface).Plane, plane2);
												firstFace.Surface.TransformBy(xform);

												var edgeCurveTransf = clone.edgeItems[i].Curve;
												if (firstFace.Surface.LiesOn((ICurve)edgeCurveTransf, out int _))
												{
													xform.Invert();
													firstFace.Surface.TransformBy(xform);
												}
											}
										}
									}
								}
							}
						}
					}
					// Merges the second face's loops into the first face. It may mark more shared
					// edges done and raise nRemovedCurves, and it returns false when either face
					// is null.
					if (clone.RebuildFaceLoops(firstFace, secondFace2, secondHasParent1Index, secondHasParent2Index, ref curveDone, ref nRemovedCurves))
					{
						// When both parents are the same face, its loops are rebuilt but no face
						// is removed and no counter changes.
						if (secondHasParent1Index != secondHasParent2Index)
						{
							// The first face takes the second face's sense only when the shell
							// needs no sorting, the senses differ, and EdgesLieOnFace returns
							// false for the first face's index.
							if (shellHasToBeSorted == false && firstFace.Sense != secondFace2.Sense && !EdgesLieOnFace(clone, firstFace, secondHasParent1Index))
							{
								firstFace.Sense = secondFace2.Sense;
							}

							// The absorbed face slot becomes null. Reindex later compacts the
							// array and uses the faces map to redirect edges that still point at
							// it.
							if (edge.ShellIndex == 0)
								clone.faceArray[secondHasParent2Index] = null;
							else
								clone.inners[edge.ShellIndex - 1][secondHasParent2Index] = null;
							faceRemovedList[edge.ShellIndex]++;
						}
						// Records the redirect even when both indices match. For example, merging
						// face 5 into face 2 stores 5→2, and if face 2 is later merged into face
						// 1, Reindex follows 5→2→1.
						faces[edge.ShellIndex][secondHasParent2Index] = secondHasParent1Index;
					}
				}
			}

			// Passing false means JoinEdgesAtVertices does not reindex by itself, because the
			// Reindex call below must also receive curveDone and the faces map.
			int removedCurves = clone.JoinEdgesAtVertices(null, false);
			if (removedCurves == -1)
				return -1;

			nRemovedCurves += removedCurves;
			clone.Reindex(curveDone, faces, nRemovedCurves, faceRemovedList);

			// The clone's compacted arrays replace this Brep's topology, and RegenMode requests
			// that the entity be regenerated and compiled.
			this._vertices = clone.Vertices;
			this.edgeItems = clone.Edges;
			this.faceArray = clone.Faces;
			this.inners = clone.inners;
			RegenMode = regenType.RegenAndCompile;

			// The return value counts removed faces over all shells, not removed edges.
			return faceRemovedList.Sum();
		}

		/// <summary>
		/// Compacts the vertex, edge and face arrays and rewrites every index between them. It runs
		/// in a fixed order: vertices first, then edges, then faces, because each pass relies on
		/// the numbering the previous pass produced. Any of curveDone, faces and faceRemovedList
		/// may be null.
		/// </summary>
		private void Reindex(bool[] curveDone, int[][] faces, int nRemovedCurves, int[] faceRemovedList)
		{
			int i;

			List<Vertex> vertexList = new List<Vertex>(_vertices.Length);
			int removedVertices = 0;
			// A vertex with no parent edges is dropped. For example, with vertices [A, B with no
			// parents, C, D], C moves from 2 to 1 and D from 3 to 2, and each parent edge remaps
			// its point index from j to the new index.
			for (int j = 0; j < _vertices.Length; j++)
			{
				Vertex v = (Vertex)_vertices[j];
				if (v == null || v.Parents == null || v.Parents.Length == 0)
				{
					removedVertices++;
					continue;
				}

				int curr = j - removedVertices;
				vertexList.Add(v);
				foreach (int curveIndex in v.Parents)
				{
					if (curveIndex != -1 && edgeItems[curveIndex] != null)
						edgeItems[curveIndex].RemapPointIndex(j, curr);
				}
			}

			//Remove null Curves, Fix indexes and reset parent faces
			List<Edge> boundariesList = new List<Edge>(edgeItems.Length - nRemovedCurves);
			Dictionary<int, int> edgeIndexMap = new Dictionary<int, int>();
			int removedEdges = 0;
			int boundariesMemIndex;
			for (i = 0; i < edgeItems.Length; i++)
			{
				// Because && binds before ||, curveDone is read only when it is non-null. Edges
				// that are consumed, nulled by JoinEdgesAtVertices, or without parents are
				// dropped.
				if (curveDone != null && curveDone[i] || edgeItems[i] == null || edgeItems[i].Parents == null)
				{
					removedEdges++;
					continue;
				}

				// The new index is the old index minus the number dropped so far. For example,
				// with edge 1 consumed and edge 3 null, edges 0, 2 and 4 become 0, 1 and 2.
				// vertexList is already indexed by the new point numbers, which is why
				// ReplaceParent can use the edge's point indices directly.
				boundariesMemIndex = i - removedEdges;
				boundariesList.Add(edgeItems[i]);
				boundariesList[boundariesMemIndex].Curve.EdgeIndex = boundariesMemIndex;
				((Vertex)vertexList[boundariesList[boundariesMemIndex].StartPointIndex]).ReplaceParent(i, boundariesMemIndex);
				((Vertex)vertexList[boundariesList[boundariesMemIndex].EndPointIndex]).ReplaceParent(i, boundariesMemIndex);
				edgeIndexMap.Add(i, boundariesMemIndex);

				for (int j = 0; j < boundariesList[boundariesMemIndex].Parents.Length; j++)
				{
					int shellInd = boundariesList[boundariesMemIndex].ShellIndex;
					Face f = shellInd == 0 ? faceArray[boundariesList[boundariesMemIndex].Parents[j]] : inners[shellInd - 1][boundariesList[boundariesMemIndex].Parents[j]];
					if (faces != null)
					{
						// A parent that points at a merged-away face is walked along the faces map
						// until a live face is reached, and the edge's parent entry is overwritten
						// with that face.
						while (f == null)
						{
							boundariesList[boundariesMemIndex].Parents[j] = faces[boundariesList[boundariesMemIndex].ShellIndex][boundariesList[boundariesMemIndex].Parents[j]];
							f = shellInd == 0 ? faceArray[boundariesList[boundariesMemIndex].Parents[j]] : inners[shellInd - 1][boundariesList[boundariesMemIndex].Parents[j]];
						}
					}
					// edgeItems[i] is the same Edge object as the boundariesList entry, so indF is
					// the parent index just corrected. The face's loops are then switched from the
					// old curve index to the new one.
					int indF = edgeItems[i].Parents[j];
					f = shellInd == 0 ? faceArray[indF] : inners[shellInd - 1][indF];
					f.ReplaceCurveIndex(i, boundariesMemIndex, false);
				}
			}

			List<Face> facesList = new List<Face>(faceArray.Length - (faceRemovedList != null ? faceRemovedList[0] : 0));
			int facesMemIndex = 0;
			for (i = 0; i < faceArray.Length; i++)
			{
				if (faceArray[i] != null)
				{
					facesList.Add(faceArray[i]);
					//if the shift in the pointers is different than 0
					if (facesMemIndex != i)
					{
						// Shift the indexes of the boundaries belonging to the face
						for (int j = 0; j < faceArray[i].Loops.Length; j++)
						{
							for (int curveIndexInLoop = 0; curveIndexInLoop < faceArray[i].Loops[j].Segments.Length; curveIndexInLoop++)
							{
								// The loop segments already carry new edge indices from the step
								// above, so boundariesList can be indexed by them. Each such
								// edge's parent entry moves from old face index i to
								// facesMemIndex, but only when the face actually shifted.
								boundariesList[faceArray[i].Loops[j].Segments[curveIndexInLoop].CurveIndex].RemapParent(i, facesMemIndex);
							}
						}
					}

					// Trim data is remapped through the old-to-new edge map for every surviving
					// face, whether or not the face shifted.
					facesList[facesMemIndex].RemapTrimEdgeIndices(edgeIndexMap, mergeTolerance, false);
					facesMemIndex++;
				}
			}

			// Each inner shell is compacted on its own, with numbering restarting at 0, because an
			// edge's Parents index into the face array of its own ShellIndex.
			Face[][] surfLstNew = new Face[inners.Length][];

			for (int shellInd = 0; shellInd < surfLstNew.Length; shellInd++)
			{
				facesMemIndex = 0;
				List<Face> surfSHLList = new List<Face>(inners[shellInd].Length);
				for (i = 0; i < inners[shellInd].Length; i++)
				{
					if (inners[shellInd][i] != null)
					{
						surfSHLList.Add(inners[shellInd][i]);
						//if the shift in the pointers is different than 0
						if (facesMemIndex != i)
						{
							// Shift the indexes of the boundaries belonging to the face
							for (int j = 0; j < inners[shellInd][i].Loops.Length; j++)
							{
								for (int curveIndexInLoop = 0; curveIndexInLoop < inners[shellInd][i].Loops[j].Segments.Length; curveIndexInLoop++)
								{
									boundariesList[inners[shellInd][i].Loops[j].Segments[curveIndexInLoop].CurveIndex].RemapParent(i, facesMemIndex);
								}
							}
						}

						surfSHLList[facesMemIndex].RemapTrimEdgeIndices(edgeIndexMap, mergeTolerance, false);
						facesMemIndex++;
					}
				}

				surfLstNew[shellInd] = surfSHLList.ToArray();
			}

			// Installs the compacted arrays. Their order matches the indices written above.
			SetTopology(vertexList.ToArray(), boundariesList.ToArray(), facesList.ToArray(), surfLstNew);
		}

		/// <summary>
		/// Returns true only if, for every forward segment in every loop of face, both end points
		/// (taken from brp.Edges) project onto one of the trim curves of Faces[fidx]. A projection
		/// counts when its parameter is inside the curve's domain and its distance is under 1e-12.
		/// A face with no segments gives true.
		/// </summary>
		private bool EdgesLieOnFace(Brep brp, Face face, int fidx)
		{
			// Find boundaries of the faces
			List<Curve> FaceEdgesToCheck = new List<Curve>();
			// Faces and Edges here are read from the instance this method is called on. The trim
			// loops are split into single curves and converted to NURBS form so that Project and
			// PointAt can be used the same way on each.
			foreach (ICurve trimLoop in Faces[fidx].GetOrientedTrimLoops(Edges, true))
			{
				ICurve[] curves = trimLoop.GetIndividualCurves();
				for (int i = 0; i < curves.Length; i++)
				{
					FaceEdgesToCheck.Add(curves[i].GetNurbsForm());
				}
			}

			for (int i = 0; i < face.Loops.Length; i++)
			{
				foreach (OrientedEdge item in face.Loops[i].GetForwardSegments())
				{
					Point3D pNurbsStart = item.GetStartPoint(brp.Edges);
					Point3D pNurbsEnd = item.GetEndPoint(brp.Edges);
					bool edgeStartFound = false;
					bool edgeEndFound = false;
					foreach (Curve c in FaceEdgesToCheck)
					{
						double t;
						Interval intervl;
						if (!edgeStartFound)
						{
							// Each end point is searched for separately and stops being searched
							// once it is found. The curve loop ends as soon as both end points are
							// found.
							c.Project(pNurbsStart, out t);
							intervl = c.Domain;
							if (intervl.Includes(t) && Math.Abs(pNurbsStart.DistanceTo(c.PointAt(t))) < 1e-12)
							{
								edgeStartFound = true;
							}
						}

						if (!edgeEndFound)
						{
							c.Project(pNurbsEnd, out t);
							intervl = c.Domain;
							if (intervl.Includes(t) && Math.Abs(pNurbsEnd.DistanceTo(c.PointAt(t))) < 1e-12)
							{
								edgeEndFound = true;
							}
						}

						if (edgeStartFound && edgeEndFound)
							break;
					}

					// One segment end point that is not found decides the result as false.
					if (!edgeStartFound || !edgeEndFound)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Joins the loops of secondPar into firstPar, with the two faces sharing the edges that
		/// ConnectsFaces reports. The walk runs along one face's loop until it reaches an
		/// unconsumed shared edge. It removes that edge, continues in the other face after the same
		/// edge, and switches back at the next shared edge. Each chain whose first start vertex
		/// equals its last end vertex becomes a new Loop of firstPar.
		/// </summary>
		internal bool RebuildFaceLoops(Face firstPar, Face secondPar, int firstIndex, int secondIndex, ref bool[] curveDone, ref int nRemovedCurves)
		{
			// A caller may pass null for curveDone, and a fresh all-false array sized to the edge
			// count is then allocated.
			if (curveDone == null)
			{
				curveDone = new bool[edgeItems.Length];
			}

			if (firstPar == null || secondPar == null)
				return false;

			List<OrientedEdge> boundaryTemp;
			int i, j;
			List<Loop> boundaryList = new List<Loop>(1);
			boundaryTemp = new List<OrientedEdge>(firstPar.Loops[0].Segments.Length);
			OrientedEdge firstParBoundaryFirst;
			OrientedEdge[] firstParBoundaryOld;
			int startParameter = -1, finishFirstParameter, finishParameter = -1;
			int boundaryMemIndex = -1;
			OrientedEdge secondParBoundaryFirst;
			OrientedEdge[] secondParBoundaryOld;

			// This is the upper bound on passes of the outer do-loop. For example, two faces with
			// 4 segments each allow at most 9 passes, so a walk that never closes still ends.
			int firstParBoundaryCount = firstPar.Loops.Select(lm => lm.Segments).Sum(ln => ln.Length) + secondPar.Loops.Select(lm => lm.Segments).Sum(ln => ln.Length);
			int curr1 = -1;
			int curr2 = -1;
			int curr3 = -1;
			int n2 = 0;
			int n4 = 0;

			int n = 0;
			int iterations = 0;
			bool firstFlag = true;
			bool secondFlag = false;
			bool boundaryOuter = false;
			do
			{
				boundaryMemIndex = -1;
				// The first-face pass runs on the first iteration, and again whenever curr1 holds
				// the shared edge at which to resume.
				if (firstFlag || curr1 != -1)
				{
					for (n = 0; n < firstPar.Loops.Length; n++)
					{
						// n2 and n4 record how many loops of each face have been entered. The exit
						// test needs both to reach the face's loop count.
						if (n2 <= n)
							n2++;
						// After a closed chain has been stored as a loop, a new chain starts
						// empty.
						if (startParameter == finishParameter && boundaryOuter)
							boundaryTemp.Clear();
						firstParBoundaryOld = firstPar.Loops[n].GetForwardSegments();
						finishFirstParameter = 0;
						bool checkAll = true;
						for (j = 0; j < firstParBoundaryOld.Length; j++)
						{
							firstParBoundaryFirst = firstParBoundaryOld[j];
							// A CurveIndex of -1 marks a segment already taken into a chain. It is
							// counted so the pass can tell whether the loop is used up.
							if (firstParBoundaryFirst.CurveIndex == -1)
							{
								finishFirstParameter++;
								continue;
							}

							// Once the resume loop curr2 is known, the segments of every other
							// loop are appended to the chain unchanged and marked as taken.
							if (curr2 != -1 && n != curr2)
							{
								boundaryTemp.Add(firstParBoundaryFirst);
								firstParBoundaryOld[j].CurveIndex = -1;
								continue;
							}

							// Reaching the resume edge clears curr1, remembers its loop in curr2,
							// and starts taking segments after it.
							if (firstParBoundaryFirst.CurveIndex == curr1)
							{
								curr1 = -1;
								curr2 = n;
								firstFlag = true;
								continue;
							}

							if (firstFlag)
							{
								if (!curveDone[firstParBoundaryFirst.CurveIndex])
								{
									var crv = edgeItems[firstParBoundaryFirst.CurveIndex].Curve;
									bool firstParFound = firstPar.Surface.LiesOn((ICurve)crv, out _);
									// A segment is kept in the chain if its edge does not join the
									// two faces or lies on firstPar's surface. Otherwise it is a
									// shared edge still to be removed: it is marked done, unlinked
									// from its vertices, and stored in boundaryMemIndex to switch
									// to secondPar.
									if (!edgeItems[firstParBoundaryFirst.CurveIndex].ConnectsFaces(firstIndex, secondIndex) || firstParFound)
									{
										boundaryTemp.Add(firstParBoundaryFirst);
										firstParBoundaryOld[j].CurveIndex = -1;
										continue;
									}

									if (j > 0 && firstParBoundaryOld[j - 1].CurveIndex != -1 && curveDone[firstParBoundaryOld[j - 1].CurveIndex] || boundaryTemp.Count == 0)
										finishFirstParameter++;//Curve found shared by two faces and and is not surface support
									nRemovedCurves++;
									curveDone[firstParBoundaryFirst.CurveIndex] = true;
									((Vertex)this._vertices[edgeItems[firstParBoundaryFirst.CurveIndex].StartPointIndex]).RemoveParent(firstParBoundaryFirst.CurveIndex);
									((Vertex)this._vertices[edgeItems[firstParBoundaryFirst.CurveIndex].EndPointIndex]).RemoveParent(firstParBoundaryFirst.CurveIndex);
									boundaryMemIndex = firstParBoundaryFirst.CurveIndex;
									break;
								}

								// An already-consumed shared edge is a candidate switch point.
								// deleteHole is set when secondPar has several loops and its outer
								// loop is this edge alone.
								if (edgeItems[firstParBoundaryFirst.CurveIndex].ConnectsFaces(firstIndex, secondIndex))
								{
									bool deleteHole = false;
									if (secondPar.Loops.Length > 1)
									{
										if (secondPar.Loops[0].Segments.Length == 1)
										{
											if (secondPar.Loops[0].GetForwardSegments()[0].CurveIndex == firstParBoundaryFirst.CurveIndex)
											{
												deleteHole = true;
											}
										}
									}

									// The edge is skipped as a switch point when the previous
									// segment was also consumed, or when nothing is pending while
									// loops already exist and no hole is being deleted.
									if (j > 0 && firstParBoundaryOld[j - 1].CurveIndex != -1 && curveDone[firstParBoundaryOld[j - 1].CurveIndex] ||
										(boundaryTemp.Count == 0 && boundaryList.Count > 0 && !deleteHole))
									{
										finishFirstParameter++;//Curve found shared by two faces and and is not surface support
										continue;
									}
									else
									{
										boundaryMemIndex = firstParBoundaryFirst.CurveIndex;//Curve to merge found
										break;
									}
								}
								else
									checkAll = false;
							}
						}
						// Start and finish vertices follow each segment's Sense. For example, a
						// first segment with Sense true starts at its StartPointIndex, and a last
						// segment with Sense false finishes at its StartPointIndex. Equal indices
						// mean the chain is closed.
						if (boundaryTemp.Count > 0)
						{
							secondParBoundaryFirst = boundaryTemp.First();
							var secondParBoundaryLast = boundaryTemp.Last();
							startParameter = secondParBoundaryFirst.Sense ? edgeItems[secondParBoundaryFirst.CurveIndex].StartPointIndex : edgeItems[secondParBoundaryFirst.CurveIndex].EndPointIndex;
							finishParameter = secondParBoundaryLast.Sense ? edgeItems[secondParBoundaryLast.CurveIndex].EndPointIndex : edgeItems[secondParBoundaryLast.CurveIndex].StartPointIndex;
							if (startParameter == finishParameter)
							{
								boundaryOuter = false;
								bool containsEdge = false;
								// A closed chain becomes a loop only if no other live edge at that
								// vertex, outside the chain, belongs to either face. Otherwise the
								// walk keeps extending it.
								var parentsEdges = ((Vertex)_vertices[startParameter]).Parents;
								for (j = 0; j < parentsEdges.Length; j++)
								{
									int parentIndex = parentsEdges[j];
									for (i = 0; i < boundaryTemp.Count; i++)
									{
										if (boundaryTemp[i].CurveIndex == parentIndex)
											break;
									}
									if (i < boundaryTemp.Count)//Current curve
										continue;
									if (curveDone[parentIndex])
										continue;
									if (edgeItems[parentIndex].Parents.Contains(firstIndex) || edgeItems[parentIndex].Parents.Contains(secondIndex))
									{
										containsEdge = true;
										break;
									}
								}

								if (!containsEdge)
								{
									boundaryList.Add(new Loop(boundaryTemp.ToArray()));
									boundaryOuter = true;
								}
							}
						}

						// n-- rescans the same loop while it still has untaken segments and no
						// non-shared, unconsumed segment was met in first-face mode.
						if (firstFlag && finishFirstParameter < firstParBoundaryOld.Length && checkAll)
							n--;
						if (boundaryMemIndex != -1)
						{
							secondFlag = false;
							break;
						}
					}
				}

				// The second-face pass runs when a switch edge was just found, when the walk is
				// already in the second face, or when every first-face loop has been entered but
				// some second-face loop has not.
				if (boundaryMemIndex != -1 || secondFlag || n2 == firstPar.Loops.Length && n4 < secondPar.Loops.Length)
				{
					curr1 = -1;
					for (n = 0; n < secondPar.Loops.Length; n++)
					{
						if (n4 <= n)
							n4++;
						if (startParameter == finishParameter && boundaryOuter)
							boundaryTemp.Clear();

						secondParBoundaryOld = secondPar.Loops[n].GetForwardSegments();
						int finishSecondParameter1 = 0;

						for (j = 0; j < secondParBoundaryOld.Length; j++)
						{
							secondParBoundaryFirst = secondParBoundaryOld[j];
							if (secondParBoundaryFirst.CurveIndex == -1)
							{
								finishSecondParameter1++;
								continue;
							}

							if (curr3 != -1 && n != curr3)
							{
								boundaryTemp.Add(secondParBoundaryFirst);
								secondParBoundaryOld[j].CurveIndex = -1;
								// Segments taken from secondPar have their parent switched from
								// secondIndex to firstIndex, so they stay valid after the second
								// face slot is nulled.
								if (edgeItems[secondParBoundaryFirst.CurveIndex].Parents[0] == secondIndex)
								{
									edgeItems[secondParBoundaryFirst.CurveIndex].Parents[0] = firstIndex;
								}
								if (edgeItems[secondParBoundaryFirst.CurveIndex].Parents[1] == secondIndex)
								{
									edgeItems[secondParBoundaryFirst.CurveIndex].Parents[1] = firstIndex;
								}
								continue;
							}

							// Reaching the edge removed in the first face marks loop curr3 as the
							// resume loop and starts taking segments after it.
							if (secondParBoundaryFirst.CurveIndex == boundaryMemIndex)
							{
								boundaryMemIndex = -1;
								curr3 = n;
								secondFlag = true;
								continue;
							}

							if (secondFlag)
							{
								if (!curveDone[secondParBoundaryFirst.CurveIndex])
								{
									var crv = edgeItems[secondParBoundaryFirst.CurveIndex].Curve;
									bool firstParFound = firstPar.Surface.LiesOn((ICurve)crv, out _);
									if (!edgeItems[secondParBoundaryFirst.CurveIndex].ConnectsFaces(firstIndex, secondIndex) || firstParFound)
									{
										boundaryTemp.Add(secondParBoundaryFirst);
										secondParBoundaryOld[j].CurveIndex = -1;
										if (edgeItems[secondParBoundaryFirst.CurveIndex].Parents[0] == secondIndex)
										{
											edgeItems[secondParBoundaryFirst.CurveIndex].Parents[0] = firstIndex;
										}
										if (edgeItems[secondParBoundaryFirst.CurveIndex].Parents[1] == secondIndex)
										{
											edgeItems[secondParBoundaryFirst.CurveIndex].Parents[1] = firstIndex;
										}
										continue;
									}

									if (j > 0 && secondParBoundaryOld[j - 1].CurveIndex != -1 && curveDone[secondParBoundaryOld[j - 1].CurveIndex] || boundaryTemp.Count == 0 && boundaryList.Count > 0)
										finishSecondParameter1++;//Curve found shared by two faces and and is not surface support
									nRemovedCurves++;
									curveDone[secondParBoundaryFirst.CurveIndex] = true;
									((Vertex)this._vertices[edgeItems[secondParBoundaryFirst.CurveIndex].StartPointIndex]).RemoveParent(secondParBoundaryFirst.CurveIndex);
									((Vertex)this._vertices[edgeItems[secondParBoundaryFirst.CurveIndex].EndPointIndex]).RemoveParent(secondParBoundaryFirst.CurveIndex);
									// The next unconsumed shared edge is removed the same way, and
									// curr1 sends the walk back to firstPar.
									curr1 = secondParBoundaryFirst.CurveIndex;
									break;
								}

								if (edgeItems[secondParBoundaryFirst.CurveIndex].ConnectsFaces(firstIndex, secondIndex))
								{
									if (j > 0 && secondParBoundaryOld[j - 1].CurveIndex != -1 && curveDone[secondParBoundaryOld[j - 1].CurveIndex] || boundaryTemp.Count == 0)
										finishSecondParameter1++;
									else
									{
										curr1 = secondParBoundaryFirst.CurveIndex;
										break;
									}
								}
							}
						}
						if (boundaryTemp.Count > 0)
						{
							secondParBoundaryFirst = boundaryTemp.First();
							var secondParBoundaryLast = boundaryTemp.Last();
							startParameter = secondParBoundaryFirst.Sense ? edgeItems[secondParBoundaryFirst.CurveIndex].StartPointIndex : edgeItems[secondParBoundaryFirst.CurveIndex].EndPointIndex;
							finishParameter = secondParBoundaryLast.Sense ? edgeItems[secondParBoundaryLast.CurveIndex].EndPointIndex : edgeItems[secondParBoundaryLast.CurveIndex].StartPointIndex;
							if (startParameter == finishParameter)
							{
								boundaryOuter = false;
								bool containsEdge = false;
								var parentsEdges = ((Vertex)_vertices[startParameter]).Parents;
								for (j = 0; j < parentsEdges.Length; j++)
								{
									int parentIndex = parentsEdges[j];
									for (i = 0; i < boundaryTemp.Count; i++)
									{
										if (boundaryTemp[i].CurveIndex == parentIndex)
											break;
									}
									if (i < boundaryTemp.Count)//Current curve
										continue;
									if (curveDone[parentIndex])
										continue;
									if (edgeItems[parentIndex].Parents.Contains(firstIndex) || edgeItems[parentIndex].Parents.Contains(secondIndex))
									{
										containsEdge = true;
										break;
									}
								}

								if (!containsEdge)
								{
									boundaryList.Add(new Loop(boundaryTemp.ToArray()));
									boundaryOuter = true;
								}
							}
						}

						if (secondFlag && finishSecondParameter1 < secondParBoundaryOld.Length)
							n--;
						if (curr1 != -1)
						{
							firstFlag = false;
							break;
						}
					}
				}

				iterations++;
				// The walk stops once the chain is empty and closed, at least one loop exists,
				// both faces' loops have all been entered, and no switch is pending.
				if (startParameter == finishParameter && boundaryTemp.Count <= 0 && boundaryList.Count != 0 && n2 >= firstPar.Loops.Length && n4 >= secondPar.Loops.Length && curr1 == -1)
					break;
			} while (iterations <= firstParBoundaryCount);

			// With a boolean plane, the surface is replaced by a planar surface built from that
			// plane, and the face sense is reset to true.
			if (firstPar.BooleanPlane != null)
			{
				firstPar.Surface = new PlanarSurf(firstPar.BooleanPlane.Origin, firstPar.BooleanPlane.AxisZ, firstPar.BooleanPlane.AxisX, firstIndex);
				firstPar.Sense = true;
			}

			firstPar.Loops = boundaryList.ToArray();
			int indexLoop;
			// With several loops, the outer one is moved to index 0. With a boolean plane,
			// FindContainingCurveIndex chooses it from the oriented trim loops, using ten times
			// mergeTolerance. Without one, the first loop collected stays outer.
			if (boundaryList.Count > 1)
			{
				var trimmedLoops = firstPar.GetOrientedTrimLoops(this.edgeItems, true);
				if (firstPar.BooleanPlane != null)
				{
					FindContainingCurveIndex(trimmedLoops, out indexLoop, firstPar.BooleanPlane, mergeTolerance * 10);
				}
				else
				{
					indexLoop = 0;
				}

				firstPar.Loops[0] = boundaryList[indexLoop];
				int shellMemIndex2 = 1;
				for (i = 0; i < boundaryList.Count; i++)
				{
					if (i != indexLoop)
					{
						firstPar.Loops[shellMemIndex2] = boundaryList[i];
						shellMemIndex2++;
					}
				}
			}

			// Clears the cached parametric form and tessellation, which no longer match the new
			// loops. Colour and material fall back to the second face's values only when the first
			// face's are null.
			firstPar.SetParametric(null);
			firstPar.Tessellation = null;
			firstPar.Color = firstPar.Color ?? secondPar.Color;
			firstPar.MaterialName = firstPar.MaterialName ?? secondPar.MaterialName;
			firstPar.wasModified = true;
			return true;
		}

		/// <summary>
		/// Fuses the two edges meeting at each vertex that IsRemovableSeamVertex accepts into one
		/// curve. The first parent edge survives and the second is set to null. Faces touching a
		/// fused edge then have their null segments removed. It returns the number of edges
		/// removed, and when renewTessellation is true it also reindexes. sw, when non-null,
		/// receives one line per fusion.
		/// </summary>
		private int JoinEdgesAtVertices(StringBuilder sw, bool renewTessellation)
		{
			ICurve crv;
			Edge edge, f;
			int edges;
			int i, i2, shellMemberIndex, shellMemberIndex2, shellMemberIndex3, shellMemberIndex4;
			// curveChange[k] holds the edge that absorbed removed edge k, and -1 otherwise. Chains
			// arise when a surviving edge is itself absorbed at a later vertex.
			int[] curveChange = new int[edgeItems.Length];
			Curve baseCurve;
			Curve crv3;
			int shellInd;
			Face face;
			List<OrientedEdge> boundary;
			int edgeShifted = 0;

			for (i = 0; i < curveChange.Length; i++)
			{
				curveChange[i] = -1;
			}

			//Search and Remove Unmerged Curves
			Vertex v;
			Arc arc;
			EllipticalArc elliptArc;
			for (shellMemberIndex = 0; shellMemberIndex < _vertices.Length; shellMemberIndex++)
			{
				v = (Vertex)this._vertices[shellMemberIndex];
				if (v.IsRemovableSeamVertex(shellMemberIndex, edgeItems, faceArray))//First Check to find degenerated boundaries
				{
					// Both parent indices are followed through curveChange to live edges, because
					// earlier fusions may have nulled them.
					shellMemberIndex3 = v.Parents[0];
					shellMemberIndex2 = v.Parents[1];

					//Follow the replacement chain if the curve has already been removed
					while (edgeItems[shellMemberIndex3] == null)
					{
						shellMemberIndex3 = curveChange[shellMemberIndex3];
					}
					while (edgeItems[shellMemberIndex2] == null)
					{
						shellMemberIndex2 = curveChange[shellMemberIndex2];
					}

					edge = edgeItems[shellMemberIndex3];//Current boundaries will replace boundary1
					f = edgeItems[shellMemberIndex2];  //Boundary to be removed

					// The seam vertex loses its parents, so Reindex will drop it.
					v.Parents = null;

					////Degenerated boundaries is removed and its reference is saved into curveChange
					double nDFR1, nDFR2;
					int startPoint1 = edge.StartPointIndex;
					int endPoint1 = edge.EndPointIndex;
					// The surviving edge keeps its far end point and takes the far end of the
					// removed edge as its new end point. That far vertex's parent entry is
					// redirected from the removed edge to the survivor.
					if (edge.StartPointIndex == shellMemberIndex)
					{
						i2 = f.StartPointIndex == shellMemberIndex ? f.EndPointIndex : f.StartPointIndex;

						edges = edge.EndPointIndex;
						edge.StartPointIndex = i2;
						((Vertex)this._vertices[i2]).ReplaceParent(shellMemberIndex2, shellMemberIndex3);
					}
					else
					{
						i2 = edge.StartPointIndex;
						edges = f.StartPointIndex == shellMemberIndex ? f.EndPointIndex : f.StartPointIndex;

						edge.EndPointIndex = edges;
						((Vertex)this._vertices[edges]).ReplaceParent(shellMemberIndex2, shellMemberIndex3);

					}

					// Lines and arcs are rebuilt between the new end points. An arc keeps its
					// plane, centre and radii, and when both end points are the same vertex its
					// domain is widened to a full 2π turn.
					if (edge.Curve is Line)
						crv = new Line((Point3D)this._vertices[i2].Clone(), (Point3D)this._vertices[edges].Clone());
					else if (edgeItems[shellMemberIndex3].Curve is Arc)
					{
						arc = (Arc)edgeItems[shellMemberIndex3].Curve;
						crv = new Arc(arc.Plane, arc.Center, arc.Radius, this._vertices[i2], this._vertices[edges], false);
						if (i2 == edges)
							((Arc)crv).SetAngles(crv.Domain.t0, Math.PI * 2 + crv.Domain.t0);
					}
					else if (edgeItems[shellMemberIndex3].Curve is EllipticalArc)
					{
						elliptArc = (EllipticalArc)edgeItems[shellMemberIndex3].Curve;
						crv = new EllipticalArc(elliptArc.Plane, elliptArc.Center, elliptArc.RadiusX, elliptArc.RadiusY, this._vertices[i2], this._vertices[edges], false);
						if (i2 == edges)
							((EllipticalArc)crv).SetDomain(crv.Domain.t0, Math.PI * 2 + crv.Domain.t0);
					}
					else
					{
						crv3 = (Curve)edge.Curve;
						baseCurve = (Curve)f.Curve;
						// For a closed result, the removed curve is reversed if needed so that the
						// two curves join head to tail before Curve.Merge.
						if (i2 == edges)
						{
							bool startPointIndices = i2 != startPoint1;
							bool endPointIndices = edges != endPoint1;
							if (f.StartPointIndex == i2)
							{
								if (endPointIndices)
								{
									baseCurve.Reverse();
									crv = Curve.Merge(crv3, baseCurve);
								}
								else
								{
									crv = Curve.Merge(baseCurve, crv3);
								}
							}
							else if (startPointIndices)
							{
								baseCurve.Reverse();
								crv = Curve.Merge(baseCurve, crv3);
							}
							else
							{
								crv = Curve.Merge(crv3, baseCurve);
							}
						}
						else
						{
							// Open results are sorted and oriented, then merged. The merged curve
							// is reversed when its start is farther than its end from the new
							// start vertex (i2), as long as the two distances do not compare
							// equal.
							List<ICurve> boundariesListTemp = new List<ICurve> { crv3, baseCurve };
							UtilityEx.SortAndOrient(boundariesListTemp);
							crv = Curve.Merge(boundariesListTemp);
							nDFR1 = Point3D.DistanceSquared(crv.StartPoint, _vertices[i2]);
							nDFR2 = Point3D.DistanceSquared(crv.EndPoint, _vertices[i2]);
							if (Utility.Compare(nDFR1, nDFR2) != 0 && nDFR1 > nDFR2)
								crv.Reverse();
						}

					}
					if (sw != null)
					{
						string name = crv.GetType().ToString().Split('.').Last();
						sw.AppendLine($"Edge Nr: {shellMemberIndex3}-{shellMemberIndex2} merged to {name}-{shellMemberIndex}");
					}

					// Installs the new curve on the survivor, nulls the removed edge, counts it,
					// and records the redirect.
					edgeItems[shellMemberIndex3].Curve = crv;
					edgeItems[shellMemberIndex2] = null;
					edgeShifted++;
					curveChange[shellMemberIndex2] = shellMemberIndex3;
				}
			}

			// Marks edges already handled, so each chain is processed once.
			bool[] shellDone = new bool[edgeItems.Length];
			for (i = 0; i < edgeItems.Length; i++)
			{
				if (shellDone[i])
					continue;

				shellInd = i;
				shellMemberIndex3 = 0;
				// Follows a chain from a removed edge to its survivor, counting steps. An edge
				// with no redirect has a count of 0 and is skipped.
				for (; curveChange[shellInd] != -1; shellInd = curveChange[shellInd])
				{
					shellMemberIndex3++;
					shellDone[shellInd] = true;
				}
				if (shellMemberIndex3 == 0)
					continue;

				// Every parent face of the survivor has its parametric form cleared and is flagged
				// modified. Segments whose edge is now null are removed from each loop, scanning
				// backwards so RemoveAt does not shift indices still to be visited.
				f = edgeItems[shellInd];
				for (shellInd = 0; shellInd < f.Parents.Length; shellInd++)
				{
					face = f.ShellIndex == 0 ? faceArray[f.Parents[shellInd]] : inners[f.ShellIndex - 1][f.Parents[shellInd]];
					face.SetParametric(null);
					face.wasModified = true;
					for (shellMemberIndex = 0; shellMemberIndex < face.Loops.Length; shellMemberIndex++)
					{
						boundary = face.Loops[shellMemberIndex].Segments.ToList();
						for (shellMemberIndex4 = boundary.Count - 1; shellMemberIndex4 >= 0; shellMemberIndex4--)
						{
							if (edgeItems[boundary[shellMemberIndex4].CurveIndex] == null)
							{
								boundary.RemoveAt(shellMemberIndex4);
								continue;
							}
							shellDone[boundary[shellMemberIndex4].CurveIndex] = true;
						}
						face.Loops[shellMemberIndex].Segments = boundary.ToArray();
					}
				}
			}

			// MergeFaces passes false because it reindexes itself with its own curveDone and faces
			// map. Here both are null.
			if (renewTessellation)
			{
				Reindex(null, null, edgeShifted, null);
				RegenMode = regenType.RegenAndCompile;
			}
			// The count can be zero when no vertex qualifies.
			return edgeShifted;
		}
	}
}
