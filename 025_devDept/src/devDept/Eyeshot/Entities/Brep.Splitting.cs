/*
 * Splits a face's surface by curves, separates a B-rep into face-connected components, and merges
 * adjacent faces by deleting the edges they share. SplitSurfaceByCurves reparametrizes the
 * surface, puts curves lying on its boundary aside, splits by the rest, and rebuilds each piece on
 * a clone of the original surface. SplitIntoComponents grows each component outward from an
 * unvisited face through edge parents, copying faces, edges and vertices into freshly numbered
 * arrays. MergeFaces works on a clone: each eligible shared edge leads to TrimFaceLoops folding
 * one parent face's loops into the other. The mapping of merged faces is recorded in refChanger,
 * CompactTopology then drops dead items and renumbers the rest, and only after that do the clone's
 * arrays replace this instance's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	///<summary>
	///Represents a B-rep (boundary representation).
	///</summary>
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
		/// <summary>
		/// Returns 0 after a successful split, -2 when Split fails, 1 when there are no curves or
		/// none triggered the touch flag, and -1 when every curve lay on the boundary but at least
		/// one touched. Curves on the boundary fill adjEdges with surface edge index mapped to the
		/// curve's EdgeIndex.
		/// </summary>
		private int SplitSurfaceByCurves(Surface parametric, List<ICurve> curves, Dictionary<int, int> adjEdges, out double tolerance, out List<Surface> resultList)
		{
			Surface.SurfaceSplitState state = default(Surface.SurfaceSplitState);
			state.Original = parametric;

			// Reparametrize fills U1, U2 and Reparametrized in the state. U1 and U2 are handed
			// back to Rebuild at the end to restore the original parametrization.
			Surface.Reparametrize(state.Original, out state.U1, out state.U2, out state.Reparametrized);

			// The tolerance is 1e-5 of the parameter box diagonal, so a diagonal of 200 gives
			// 0.002.
			tolerance = state.Reparametrized.GetParameterBox().Diagonal * 1e-5;

			resultList = new List<Surface>();

			int result = 0;
			int k = 0;
			List<ICurve> insideCurves = new List<ICurve>();
			if (curves != null)
			{
				bool touched = false;
				int edgeIndex;
				for (int i = 0; i < curves.Count; i++)
				{
					// A curve lying on the surface boundary is not used for splitting; only its
					// matched edge is flagged. Curves that are not on the surface become split
					// curves.
					if (state.Reparametrized.IsOnSurface(curves[i], out bool tt, out edgeIndex, false))
					{
						// The edge is marked only when both the matched surface edge and the curve
						// carry an edge index.
						if (edgeIndex != -1 && curves[i].EdgeIndex != -1)
						{
							_edges[edgeIndex].SplitStatus = SplitEdgeStatus.NewEdge;
							_edges[edgeIndex].Visited = true;

							// The first curve matched to a surface edge wins. Later matches keep
							// the earlier entry in adjEdges.
							if (!adjEdges.ContainsKey(edgeIndex))
								adjEdges.Add(edgeIndex, curves[i].EdgeIndex);
						}
					}
					else
						insideCurves.Add((ICurve)curves[i]);

					// The touch flag is gathered from every curve, whichever branch it took.
					if (tt) 
						touched = true;	
				}

				// With nothing to split, the surface is still appended and rebuilt below, so the
				// caller receives one surface.
				if (insideCurves.Count == 0)
				{
					if (touched)
						result = -1;
					else
						result = 1;
				}
				else
				{
					// Before splitting, any trim curve without an edge index that is longer than
					// _rebuildTol throws. Shorter ones are tolerated.
					for (k = 0; k < state.Reparametrized.Trimming.ContourList.Count; k++)
					{
						foreach (TrimCurve c in state.Reparametrized.Trimming.ContourList[k].GetIndividualCurves())
							if (c.EdgeIndex == -1 && c.Edge.Length() > _rebuildTol)
								throw new EyeshotException(StringLookup.GetString(1159802021));
					}

					// Split adds the new pieces to resultList. On failure the method returns -2 at
					// once, leaving those pieces un-rebuilt.
					if (!state.Reparametrized.Split(insideCurves, false, resultList))
						return -2;
				}
			}
			else
				result = 1;

			// The reparametrized surface is appended after whatever Split produced, so the list is
			// never empty when the rebuild loop runs.
			resultList.Add(state.Reparametrized);

			// Each entry is replaced by a clone of the original surface rebuilt with U1, U2 and
			// that entry. The caller therefore gets surfaces of the original's type rather than
			// the reparametrized ones.
			for (int i = 0; i < resultList.Count; i++)
			{
				Surface parBuild = (Surface)state.Original.Clone();
				Surface.Rebuild(parBuild, state.U1, state.U2, state.ControlPoints, resultList[i], state.Bounds);
				resultList[i] = parBuild;
			}

			return result;
		}

		#region Static

		/// <summary>
		/// Separates in case of disjointed edges
		/// </summary>
		internal static Brep[] SplitIntoComponents(Brep g)
		{
			// Returns one Brep per set of faces linked through shared edges. It returns null if
			// any component fails to rebuild or construct, discarding the components already made.
			List<Brep> result = new List<Brep>();

			Edge e;

			// visited persists across components, so a face reached once is never started again as
			// a seed.
			bool[] visited = new bool[g.Faces.Length];
			List<int> adjacent;

			// Both maps hold -1 until the old edge or vertex is copied, and afterwards hold its
			// index in the component being built.
			Dictionary<int, int> edgeIndexes = new Dictionary<int, int>(g.Edges.Length);
			int[] vertexIndexes = new int[g.Vertices.Length];
			for (int i = 0; i < g.Edges.Length; i++)
			{
				edgeIndexes.Add(i, -1);
			}
			for (int i = 0; i < vertexIndexes.Length; i++)
			{
				vertexIndexes[i] = -1;
			}

			int index = 0;
			int counter;

			// Each pass builds one component seeded at face index, which is 0 on the first pass.
			do
			{
				List<Face> faces = new List<Face>(g.Faces.Length);
				List<Edge> edges = new List<Edge>(g.Edges.Length);
				List<Vertex> vertices = new List<Vertex>(g.Vertices.Length);
				adjacent = new List<int>(g.Faces.Length);

				if (visited[index] == false)
				{
					adjacent.Add(index);
					visited[index] = true;

					Face f;
					Loop l;
					OrientedEdge o;
					// adjacent works as a queue. The current entry is processed, then removed with
					// counter decremented so counter stays 0, and neighbours found through edge
					// parents are appended. The loop ends when the queue is empty.
					for (counter = 0; counter < adjacent.Count; counter++)
					{
						// The parametric surface array is cloned along with the face, and
						// needRebuild is copied with it.
						f = (Face)g.Faces[adjacent[counter]].Clone();
						if (g.Faces[adjacent[counter]].Parametric != null)
						{
							f.SetParametric((Surface[])g.Faces[adjacent[counter]].Parametric.Clone());
							f.needRebuild = g.Faces[adjacent[counter]].needRebuild;
						}

						for (int i = 0; i < f.Loops.Length; i++)
						{
							l = f.Loops[i];
							for (int j = 0; j < l.Segments.Length; j++)
							{
								o = l.Segments[j];

								// On first sight of an edge, it gets the next component index. Its
								// end vertices are copied and renumbered if new, and every
								// unvisited face sharing the edge is queued and marked visited.
								if (edgeIndexes[o.CurveIndex] == -1)
								{
									edgeIndexes[o.CurveIndex] = edges.Count;
									e = g.Edges[o.CurveIndex];
									if (vertexIndexes[e.StartPointIndex] == -1)
									{
										vertexIndexes[e.StartPointIndex] = vertices.Count;
										vertices.Add((Vertex)g.Vertices[e.StartPointIndex].Clone());
									}
									if (vertexIndexes[e.EndPointIndex] == -1)
									{
										vertexIndexes[e.EndPointIndex] = vertices.Count;
										vertices.Add((Vertex)g.Vertices[e.EndPointIndex].Clone());
									}
									Edge ne = (Edge)e.Clone();
									ne.StartPointIndex = vertexIndexes[e.StartPointIndex];
									ne.EndPointIndex = vertexIndexes[e.EndPointIndex];
									edges.Add(ne);

									for (int k = 0; k < e.Parents.Length; k++)
									{
										if (!visited[e.Parents[k]])
										{
											adjacent.Add(e.Parents[k]);
											visited[e.Parents[k]] = true;
										}
									}
								}

								// The segment is rewritten to the component's edge numbering,
								// keeping its sense.
								l.Segments[j] = new OrientedEdge(edgeIndexes[o.CurveIndex], o.Sense);
							}
						}

						// UpdateEdgeReferences applies the old-to-new edge map to the parametric
						// data as well.
						if (f.Parametric != null)
							f.UpdateEdgeReferences(edgeIndexes, g._rebuildTol, false);

						faces.Add(f);
						// The surface index follows the face's position inside the component.
						f.Surface.Index = faces.Count - 1;

						adjacent.RemoveAt(counter);
						counter--;
					}
				}

				Point3D[] vert = vertices.ToArray();
				Edge[] ed = edges.ToArray();
				Face[] fc = faces.ToArray();
				// Components are built from outer faces only. The constructor below receives null
				// inner shells.
				Face[][] innerFaces = new Face[0][];
				try
				{
					// Any exception here makes the whole method return null.
					Brep.RebuildTopology(vert, ed, fc, innerFaces, true);

					Brep dg = new Brep(vert, ed, fc, (Face[][])null, g.RebuildTolerance);
					dg.CopyAttributes(g);
					result.Add(dg);
				}
				catch (Exception)
				{
					return null;
				}

				faces.Clear();
				edges.Clear();
				vertices.Clear();

				// Looks for the next unvisited face. When none is left, index becomes
				// Faces.Length, which ends the do-while. A B-rep with a single face stops after
				// one pass because of the Faces.Length > 1 condition.
				for (int i = 0; i < visited.Length; ++i)
				{
					if (visited[i] == false)
					{
						index = i;
						break;
					}
					if (i == visited.Length - 1)
					{
						index = g.Faces.Length;
						break;
					}
				}
			}
			while (index < g.Faces.Length && g.Faces.Length > 1); // prevent endless loop

			return result.ToArray();
		}

		#endregion

		/// <summary>
		/// Merges producing a Brep with less faces
		/// </summary>
		public int MergeFaces()
		{
			// All edits happen on gClone. This instance's arrays are replaced only after
			// compaction succeeds, and the -1 early return skips that replacement.
			Brep gClone = (Brep)this.Clone();

			Face f;
			Edge vEdge;
			int ii, jj;

			// Maps: mergedFaceIndex => indexOfTheFaceItWasMergedInto
			int[][] refChanger;

			int commonEdgesRemoved = 0;
			// totalRemoved counts faces removed per shell: slot 0 is the outer shell and slot s is
			// inner shell s-1. Their sum is the return value.
			int[] totalRemoved = new int[gClone._inners.Length + 1];
			int indxRemoved = 0;

			// original faces collection preserving references
			refChanger = new int[gClone._inners.Length + 1][];
			// refChanger has one row per shell with one entry per face, starting at -1. An entry
			// later holds the face index the face was merged into.
			for (ii = 0; ii < refChanger.Length; ii++)
			{
				if (ii == 0)
				{
					refChanger[ii] = new int[gClone._faces.Length];
				}
				else
				{
					refChanger[ii] = new int[gClone._inners[ii - 1].Length];
				}

				for (jj = 0; jj < refChanger[ii].Length; jj++)
				{
					refChanger[ii][jj] = -1;

					if (ii == 0)
					{
						// The plane state of every face is copied onto the clone's faces.
						// TrimFaceLoops and the alignment block below read planeAlreadySet and
						// plane.
						mergeFaceReferences(_faces[jj], gClone._faces[jj], false, null, 0);
						gClone._faces[jj].planeAlreadySet = _faces[jj].planeAlreadySet;
						gClone._faces[jj].plane = (Plane)_faces[jj].plane?.Clone();
					}
					else
					{
						mergeFaceReferences(_inners[ii - 1][jj], gClone._inners[ii - 1][jj], false, null, 0);
						gClone._inners[ii - 1][jj].planeAlreadySet = _inners[ii - 1][jj].planeAlreadySet;
						gClone._inners[ii - 1][jj].plane = (Plane)_inners[ii - 1][jj].plane?.Clone();
					}
				}
			}


			#region Identify Common Edges; Find Edge Endpoints; Find Edge Ends

			// removedEdges is passed by ref into TrimFaceLoops, so edges removed there are skipped
			// by this loop as well.
			bool[] removedEdges = new bool[gClone._edges.Length];

			for (int i = 0; i < gClone._edges.Length; ++i)
			{
				vEdge = gClone._edges[i];

				// Only edges that are not yet removed and are accepted by checkAndSetEdgeEnds are
				// considered for merging.
				if (removedEdges[i] == false && vEdge.checkAndSetEdgeEnds(gClone._faces, gClone._inners))
				{
					f = vEdge.ShellIndex == 0 ? gClone._faces[vEdge.Parents[0]] : gClone._inners[vEdge.ShellIndex - 1][vEdge.Parents[0]];
					int edgeCircIndex;
					bool onCircleCylinder = false;
					if (f != null)
					{
						ICurve c = gClone._edges[i].Curve;
						onCircleCylinder = f.Surface.IsOnCircularCylinder(c, out edgeCircIndex);
					}

					// Edges lying on a circular cylinder of the first parent's surface are kept.
					// This splits the faces on either side of such an edge.
					if (onCircleCylinder == false)
					{
						removedEdges[i] = true;
						commonEdgesRemoved++;

						((Vertex)gClone._vertices[vEdge.StartPointIndex]).RemoveParent(i);
						((Vertex)gClone._vertices[vEdge.EndPointIndex]).RemoveParent(i);

						// The edge's two parents are merged: faceTwo is folded into faceOne, which
						// is the face kept.
						int faceOne = vEdge.Parents[0];
						int faceTwo = vEdge.Parents[1];

						Face indexRef = vEdge.ShellIndex == 0 ? gClone._faces[faceOne] : gClone._inners[vEdge.ShellIndex - 1][faceOne];
						Face newFace = vEdge.ShellIndex == 0 ? gClone._faces[faceTwo] : gClone._inners[vEdge.ShellIndex - 1][faceTwo];

						// For a face whose plane was checked but not stored, the concentric circle
						// indices of its boundary edges are gathered first. pos2A turns false for
						// a torus touching both circles 0 and 1, or for a cylinder touching any
						// circle. Only while pos2A is true may the surface frame be rotated below.
						if (indexRef != null && indexRef.planeAlreadySet == true && indexRef.plane == null)
						{
							int indxOfCirc = -1;
							bool pos2A = true;
							HashSet<int> hash = new HashSet<int>();
							OrientedEdge[] segs = indexRef.Loops[0].Segments;
							for (int wr = 0; wr < segs.Length; wr++)
							{
								OrientedEdge edge = segs[wr];
								ICurve c = (ICurve)gClone._edges[edge.CurveIndex].Curve;
								int concentricCircle;
								if (indexRef.Surface.IsOnCircularCylinder(c, out concentricCircle))
								{
									hash.Add(concentricCircle);
								}
							}
							if (indexRef.Surface is ToroidalSurf)
							{
								if (hash.Contains(0) && hash.Contains(1))
									pos2A = false;
							}
							else
							{
								if (indexRef.Surface is CylindricalSurf)
								{
									if (hash.Count >= 1)
										pos2A = false;
								}
							}

							segs = indexRef.Loops[0].Segments;
							for (int wr = 0; wr < segs.Length; wr++)
							{
								OrientedEdge edge = segs[wr];

								if (edge.CurveIndex != i)
								{
									ICurve c = (ICurve)gClone._edges[edge.CurveIndex].Curve;
									Plane pla = new Plane(((PlanarSurf)indexRef.Surface).Plane.Origin, ((PlanarSurf)indexRef.Surface).Plane.AxisX, ((PlanarSurf)indexRef.Surface).Plane.AxisZ);

									if ((c is Circle && (indexRef.Surface is ToroidalSurf || indexRef.Surface is SphericalSurf)) ||
										(c is Line && indexRef.Surface is CylindricalSurf))
									{
										if (!indexRef.Surface.IsOnCircularCylinder(c, out int concentricCircle))
										{
											// For a curve whose centre lies on the axis, the
											// surface frame is aligned so its X axis points from
											// the plane origin toward the projection of the
											// curve's start point. If that direction is zero, the
											// curve's own plane is used instead.
											if (indexRef.Surface.IsPointCenterOnCircularCylinder(c, out int sphereIndex))
											{
												if (sphereIndex != indxOfCirc)
												{
													if (pos2A == true)
													{
														PlanarSurf ps = ((PlanarSurf)indexRef.Surface);
														Point3D ptz = ps.Plane.PointAt(ps.Plane.Project(c.StartPoint));
														Vector3D vecX = new Vector3D(pla.Origin, ptz);
														vecX.Normalize();

														Plane pX;
														if (c is PlanarEntity curve && vecX.IsZero)
														{
															vecX = curve.Plane.AxisX;
															pX = curve.Plane;
														}
														else
															pX = new Plane(pla.Origin, vecX, Vector3D.Cross(ps.Plane.AxisZ, vecX));

														// Align3D moves the surface frame onto pX, which
														// shares the original origin, so the surface turns
														// about that origin.
														Align3D al3d = new Align3D(((PlanarSurf)indexRef.Surface).Plane, pX);
														indexRef.Surface.TransformBy(al3d);
													}
												}
											}
										}
										else
										{
											// The scan stops when a second, different concentric
											// circle appears, or when the surface is not exactly a
											// ToroidalSurf. Otherwise the circle index is
											// remembered.
											if ((indxOfCirc != -1 && concentricCircle != indxOfCirc) ||
												typeof(ToroidalSurf) != indexRef.Surface.GetType())
												break;

											indxOfCirc = concentricCircle;
										}
									}
								}
							}
						}

						// When the loops were merged and the parents differ, faceTwo's slot is
						// nulled and counted, and refChanger records faceTwo to faceOne. An edge
						// with the same face on both sides merges loops without removing a face.
						if (gClone.TrimFaceLoops(indexRef, newFace, faceOne, faceTwo, ref removedEdges, ref commonEdgesRemoved) == true)
						{
							if (faceOne != faceTwo)
							{
								if (vEdge.ShellIndex == 0)
									gClone._faces[faceTwo] = null;
								else
									gClone._inners[vEdge.ShellIndex - 1][faceTwo] = null;
								totalRemoved[vEdge.ShellIndex]++;
							}

							refChanger[vEdge.ShellIndex][faceTwo] = faceOne;
						}
					}
				}
			}

			#endregion

			#region Remove Common Edges

			// A -1 from removeOpenFacesCheck aborts before this instance is touched. Otherwise its
			// count adds to the removed-edge count used to size the compacted edge list.
			indxRemoved = gClone.removeOpenFacesCheck(false);
			if (indxRemoved == -1)
				return -1;
			else
				commonEdgesRemoved += indxRemoved;

			// reorganize vertices, edges, and faces
			gClone.CompactTopology(removedEdges, refChanger, commonEdgesRemoved, totalRemoved);

			// The compacted arrays of the clone become this B-rep's topology, and RegenAndCompile
			// forces the entity to be regenerated.
			this._vertices = gClone.Vertices;
			this._edges = gClone.Edges;
			this._faces = gClone.Faces;
			this._inners = gClone._inners;

			this.RegenMode = regenType.RegenAndCompile;

			// The result is the number of faces removed, summed over all shells.
			return totalRemoved.Sum();

			#endregion
		}

		/// <summary>
		/// Drops vertices with no parent edges, edges that are flagged, null or parentless, and
		/// null faces, then renumbers every reference. refChanger and removedFaces may be null.
		/// removedEdgesCounter only sizes the new edge list.
		/// </summary>
		private void CompactTopology(bool[] removedEdges, int[][] refChanger, int removedEdgesCounter, int[] removedFaces)
		{
			#region Reindex & Organize Vertices

			Vertex v;
			List<Point3D> finalVertices = new List<Point3D>(_vertices.Length);
			int movedVertIndexer = 0;
			for (int i = 0; i < _vertices.Length; i++)
			{
				v = (Vertex)_vertices[i];
				if (v == null || v.Parents == null || v.Parents.Length == 0)
				{
					movedVertIndexer++;
					continue;
				}

				// The new index is the old index minus the items skipped before it. For example,
				// with vertices 1 and 3 orphaned, vertex 2 becomes 1 and vertex 4 becomes 2. The
				// parent edges are updated through ReplaceVertex.
				int newVertIndex = i - movedVertIndexer;
				finalVertices.Add(v);

				foreach (int j in v.Parents)
				{
					if (j != -1 && _edges[j] != null)
						_edges[j].ReplaceVertex(i, newVertIndex);
				}
			}

			#endregion

			#region Reindex & Organize Edges

			var finalOtherFaceEdges = new List<Edge>(_edges.Length - removedEdgesCounter);
			var finalEdgeIndex = new Dictionary<int, int>();
			int movedEdgeIndexer = 0;
			Face curFace;
			int shellIndx;
			for (int i = 0; i < _edges.Length; i++)
			{
				if (removedEdges != null && removedEdges[i] ||
					(_edges[i] == null ||
					 _edges[i].Parents == null))
				{
					movedEdgeIndexer++;
					continue;
				}

				// Edges are shifted the same way. finalEdgeIndex keeps the old-to-new map for the
				// face pass below, and the curve and both end vertices learn the new index.
				int newEdgeIndex = i - movedEdgeIndexer;
				finalOtherFaceEdges.Add(_edges[i]);
				finalOtherFaceEdges[newEdgeIndex].Curve.EdgeIndex = newEdgeIndex;

				((Vertex)finalVertices[finalOtherFaceEdges[newEdgeIndex].StartPointIndex]).UpdateEdges(i, newEdgeIndex);
				((Vertex)finalVertices[finalOtherFaceEdges[newEdgeIndex].EndPointIndex]).UpdateEdges(i, newEdgeIndex);

				finalEdgeIndex.Add(i, newEdgeIndex);

				for (int j = 0; j < finalOtherFaceEdges[newEdgeIndex].Parents.Length; j++)
				{
					shellIndx = finalOtherFaceEdges[newEdgeIndex].ShellIndex;
					curFace = shellIndx == 0 ? _faces[finalOtherFaceEdges[newEdgeIndex].Parents[j]] : _inners[shellIndx - 1][finalOtherFaceEdges[newEdgeIndex].Parents[j]];

					if (refChanger != null)
					{
						// A parent face nulled by a merge is followed through refChanger until a
						// surviving face is reached. For example, if face 5 went into 3 and 3 went
						// into 1, the parent becomes 1.
						while (curFace == null)
						{
							finalOtherFaceEdges[newEdgeIndex].Parents[j] = refChanger[finalOtherFaceEdges[newEdgeIndex].ShellIndex][finalOtherFaceEdges[newEdgeIndex].Parents[j]];
							curFace = shellIndx == 0 ? _faces[finalOtherFaceEdges[newEdgeIndex].Parents[j]] : _inners[shellIndx - 1][finalOtherFaceEdges[newEdgeIndex].Parents[j]];
						}
					}

					// _edges[i] is the same object just added to the final list, so parnt already
					// holds the redirected parent. That face then swaps the old edge index for the
					// new one.
					int parnt = _edges[i].Parents[j];

					curFace = shellIndx == 0 ? _faces[parnt] : _inners[shellIndx - 1][parnt];
					curFace.UpdateEdgeReferences(i, newEdgeIndex, false);
				}
			}

			#endregion

			#region Reindex & Organize Faces

			// Surviving outer faces are packed to the front. When a face moves, every edge in its
			// loops has that parent index rewritten to the new slot.
			int movedFaceIndexer = 0;
			int substrFactor = removedFaces != null ? removedFaces[0] : 0;

			var finalOuterFaces = new List<Face>(_faces.Length - substrFactor);
			for (int i = 0; i < _faces.Length; i++)
			{
				if (_faces[i] != null)
				{
					finalOuterFaces.Add(_faces[i]);

					if (movedFaceIndexer != i)
					{
						for (int lp = 0; lp < _faces[i].Loops.Length; lp++)
							for (int os = 0; os < _faces[i].Loops[lp].Segments.Length; os++)
								finalOtherFaceEdges[_faces[i].Loops[lp].Segments[os].CurveIndex].ReplaceParentReferences(i, movedFaceIndexer);
					}

					finalOuterFaces[movedFaceIndexer].UpdateEdgeReferences(finalEdgeIndex, _rebuildTol, false);
					movedFaceIndexer++;
				}
			}

			// Inner shells are packed the same way, and the face counter restarts for each shell.
			var finalInterFacesTemp = new Face[_inners.Length][];
			for (int i = 0; i < finalInterFacesTemp.Length; i++)
			{
				movedFaceIndexer = 0;
				List<Face> tempFaceList = new List<Face>(_inners[i].Length);
				for (int j = 0; j < _inners[i].Length; j++)
				{
					if (_inners[i][j] != null)
					{
						tempFaceList.Add(_inners[i][j]);

						if (movedFaceIndexer != j)
						{
							for (int lp = 0; lp < _inners[i][j].Loops.Length; lp++)
								for (int os = 0; os < _inners[i][j].Loops[lp].Segments.Length; os++)
									finalOtherFaceEdges[_inners[i][j].Loops[lp].Segments[os].CurveIndex].ReplaceParentReferences(j, movedFaceIndexer);
						}

						tempFaceList[movedFaceIndexer].UpdateEdgeReferences(finalEdgeIndex, _rebuildTol, false);
						movedFaceIndexer++;
					}
				}

				finalInterFacesTemp[i] = tempFaceList.ToArray();
			}

			// Rebuilds the topology from the compacted vertices, edges, outer faces and inner
			// shells.
			RebuildTopology(finalVertices.ToArray(), finalOtherFaceEdges.ToArray(), finalOuterFaces.ToArray(), finalInterFacesTemp);

			#endregion
		}

		/// <summary>
		/// Merges the loops of "faceTwo" into "faceOne", removing the edges the two faces share.
		/// </summary>
		/// <param name="faceOne">The <see cref="Face">face</see> that is kept.</param>
		/// <param name="faceTwo">The <see cref="Face">face</see> that is merged into faceOne.</param>
		/// <param name="faceOneIndx">The index of faceOne.</param>
		/// <param name="faceTwoIndx">The index of faceTwo.</param>
		/// <param name="removedEdges">The flags of the edges removed so far.</param>
		/// <param name="commonEdgesRemoved">The count of removed edges, increased for each edge removed here.</param>
		/// <returns>False if one of the faces is null, true otherwise.</returns>
		internal bool TrimFaceLoops(Face faceOne, Face faceTwo, int faceOneIndx, int faceTwoIndx, ref bool[] removedEdges, ref int commonEdgesRemoved)
		{
			// A null flag array is created at full edge size, and the ref parameter hands it back
			// to the caller.
			if (removedEdges == null)
				removedEdges = new bool[_edges.Length];

			// Cannot join a non-existing face
			if (faceOne == null || faceTwo == null)
				return false;

			List<OrientedEdge> edgeLoop;
			OrientedEdge edge, vEdgeTwo;
			int i, j, row, counter, indx, pos, w, x;
			OrientedEdge[] orientedEdges, orientedEdgesMain;

			// edgeLoop gathers kept segments into the chain being built. outerLoop holds each
			// chain once it closes into a loop.
			List<Loop> outerLoop = new List<Loop>(1);
			edgeLoop = new List<OrientedEdge>(faceOne.Loops[0].Segments.Length);

			int startP, endP;
			int valEdges, valEdgesTwo;
			int fLoop = -1, uLoop = -1;
			bool unbrokenEdge;
			bool firstEval = true;
			bool doOnce = false;

			unbrokenEdge = false;
			startP = -1;
			endP = -1;
			valEdges = 0;
			valEdgesTwo = 0;

			int ranAlready = 0, ranAlreadyTwo = 0;
			int indxInner = -1;
			int indxOuter = -1;

			ICurve edgeCurve;
			bool onCircleCylinder;
			bool edgeOutLoop;
			int[] vparents;
			int edgeParent;
			OrientedEdge e1, e2;
			int evals;
			// maxIts is the total segment count of both faces. It caps the do-while at maxIts+1
			// passes, so faces with 4 and 6 segments get at most 11 passes.
			int maxIts = faceOne.Loops.Select(lp => lp.Segments).Sum(seg => seg.Length) + faceTwo.Loops.Select(lp => lp.Segments).Sum(seg => seg.Length);

			evals = 0;
			do
			{
				// Each pass walks faceOne, collecting kept segments until a shared edge is removed
				// (uLoop). It then walks faceTwo from where that edge appears, until its next
				// shared edge (fLoop), then returns to faceOne at that edge. Consumed segments get
				// CurveIndex -1 and are only counted on later passes.
				uLoop = -1;

				if (firstEval || fLoop != -1)
				{
					for (i = 0; i < faceOne.Loops.Length; i++)
					{
						// ranAlready and ranAlreadyTwo count the loops of each face entered at
						// least once. Both feed the switch to faceTwo and the exit test.
						if (ranAlready <= i)
							ranAlready++;

						if (startP == endP && unbrokenEdge == true)
						{
							edgeLoop.Clear();
						}
						orientedEdges = faceOne.Loops[i].GetSegments();

						valEdges = 0;
						for (j = 0; j < orientedEdges.Length; j++)
						{
							edge = orientedEdges[j];

							if (edge.CurveIndex == -1)
							{
								valEdges++;
								continue;
							}

							// Once the loop holding the return edge is known, segments of
							// faceOne's other loops are taken as they are.
							if (indxOuter != -1 && i != indxOuter)
							{
								edgeLoop.Add(edge);
								orientedEdges[j].CurveIndex = -1;
								continue;
							}

							// Meeting the edge where faceTwo stopped marks this as the return loop
							// and re-enables first evaluation, so collection continues past that
							// edge.
							if (edge.CurveIndex == fLoop)
							{
								fLoop = -1;
								indxOuter = i;
								firstEval = true;
							}
							else
							{
								if (firstEval)
								{
									if (removedEdges[edge.CurveIndex] == false)
									{
										edgeCurve = _edges[edge.CurveIndex].Curve;
										onCircleCylinder = faceOne.Surface.IsOnCircularCylinder(edgeCurve, out indx);

										// An edge not common to both faces, or lying on a circular
										// cylinder, is kept. A common edge is removed instead: it
										// is flagged, counted, and detached from both vertices,
										// and it becomes the point where the walk switches to
										// faceTwo.
										if (!_edges[edge.CurveIndex].CommonVerticesStatus(faceOneIndx, faceTwoIndx) ||
											onCircleCylinder)
										{
											edgeLoop.Add(edge);
											orientedEdges[j].CurveIndex = -1;

											continue;
										}

										if ((j > 0 && orientedEdges[j - 1].CurveIndex != -1 && removedEdges[orientedEdges[j - 1].CurveIndex]) || edgeLoop.Count == 0)
											valEdges++;

										commonEdgesRemoved++;
										removedEdges[edge.CurveIndex] = true;

										((Vertex)_vertices[_edges[edge.CurveIndex].StartPointIndex]).RemoveParent(edge.CurveIndex);
										((Vertex)_vertices[_edges[edge.CurveIndex].EndPointIndex]).RemoveParent(edge.CurveIndex);

										uLoop = edge.CurveIndex;
										break;
									}

									// A common edge that is already removed is counted when the
									// previous segment was also removed or nothing has been
									// gathered yet. Otherwise it becomes the switch point.
									if (_edges[edge.CurveIndex].CommonVerticesStatus(faceOneIndx, faceTwoIndx))
									{
										if ((j > 0 && orientedEdges[j - 1].CurveIndex != -1 && removedEdges[orientedEdges[j - 1].CurveIndex]) || edgeLoop.Count == 0)
											valEdges++;
										else
										{
											uLoop = edge.CurveIndex;
											break;
										}
									}
								}
							}
						}

						// The chain closes when the start vertex of its first segment equals the
						// end vertex of its last, taking Sense into account. It is stored as a
						// loop only if no other unremoved edge of either face meets that vertex.
						if (edgeLoop.Count > 0)
						{
							e1 = edgeLoop.First();
							e2 = edgeLoop.Last();
							startP = e1.Sense == true ? _edges[e1.CurveIndex].StartPointIndex : _edges[e1.CurveIndex].EndPointIndex;
							endP = e2.Sense == true ? _edges[e2.CurveIndex].EndPointIndex : _edges[e2.CurveIndex].StartPointIndex;

							// StartPoint = EndPoint
							if (startP == endP)
							{
								unbrokenEdge = false;
								vparents = ((Vertex)_vertices[startP]).Parents;

								edgeOutLoop = false;
								for (w = 0; w < vparents.Length; w++)
								{
									edgeParent = vparents[w];
									for (pos = 0; pos < edgeLoop.Count; pos++)
									{
										if (edgeLoop[pos].CurveIndex == edgeParent)
											break;
									}
									if (pos >= edgeLoop.Count && removedEdges[edgeParent] == false)
									{
										if (_edges[edgeParent].Parents.Contains(faceOneIndx) || _edges[edgeParent].Parents.Contains(faceTwoIndx))
										{
											edgeOutLoop = true;
											break;
										}
									}
								}

								if (!edgeOutLoop)
								{
									outerLoop.Add(new Loop(edgeLoop.ToArray()));
									unbrokenEdge = true;
								}
							}
						}

						// Without a switch point, a partly consumed loop is scanned again by
						// stepping i back.
						if (firstEval == true && valEdges < orientedEdges.Length)
						{
							i--;
						}

						if (uLoop != -1)
						{
							doOnce = false;
							break;
						}
					} // end loop for faceOne
				}

				// Walks faceTwo after a switch point is found, while continuing from an earlier
				// pass, or once all of faceOne's loops were entered but not all of faceTwo's.
				if (uLoop != -1 || doOnce == true || (ranAlready == faceOne.Loops.Length && ranAlreadyTwo < faceTwo.Loops.Length))
				{
					fLoop = -1;
					for (row = 0; row < faceTwo.Loops.Length; row++)
					{
						if (ranAlreadyTwo <= row)
							ranAlreadyTwo++;

						if (startP == endP && unbrokenEdge == true)
						{
							edgeLoop.Clear();
						}

						orientedEdgesMain = faceTwo.Loops[row].GetSegments();
						valEdgesTwo = 0;
						for (counter = 0; counter < orientedEdgesMain.Length; counter++)
						{
							vEdgeTwo = orientedEdgesMain[counter];
							if (vEdgeTwo.CurveIndex == -1)
							{
								valEdgesTwo++;
								continue;
							}

							if (indxInner != -1 && row != indxInner)
							{
								edgeLoop.Add(vEdgeTwo);
								orientedEdgesMain[counter].CurveIndex = -1;

								// Segments taken over from faceTwo now bound faceOne, so their
								// faceTwo parent index is replaced with faceOneIndx.
								if (_edges[vEdgeTwo.CurveIndex].Parents[0] == faceTwoIndx)
									_edges[vEdgeTwo.CurveIndex].Parents[0] = faceOneIndx;
								if (_edges[vEdgeTwo.CurveIndex].Parents[1] == faceTwoIndx)
									_edges[vEdgeTwo.CurveIndex].Parents[1] = faceOneIndx;

								continue;
							}

							// Mirrors the faceOne case: the removed edge marks the loop to
							// continue in, and doOnce starts collection after it.
							if (vEdgeTwo.CurveIndex == uLoop)
							{
								uLoop = -1;
								indxInner = row;
								doOnce = true;
							}
							else
							{
								if (doOnce == true)
								{
									if (removedEdges[vEdgeTwo.CurveIndex] == false)
									{
										edgeCurve = _edges[vEdgeTwo.CurveIndex].Curve;
										onCircleCylinder = faceOne.Surface.IsOnCircularCylinder(edgeCurve, out indx);

										if (!_edges[vEdgeTwo.CurveIndex].CommonVerticesStatus(faceOneIndx, faceTwoIndx) ||
											onCircleCylinder)
										{
											edgeLoop.Add(vEdgeTwo);
											orientedEdgesMain[counter].CurveIndex = -1;

											if (_edges[vEdgeTwo.CurveIndex].Parents[0] == faceTwoIndx)
												_edges[vEdgeTwo.CurveIndex].Parents[0] = faceOneIndx;
											if (_edges[vEdgeTwo.CurveIndex].Parents[1] == faceTwoIndx)
												_edges[vEdgeTwo.CurveIndex].Parents[1] = faceOneIndx;

											continue;
										}

										if ((counter > 0 && orientedEdgesMain[counter - 1].CurveIndex != -1 && removedEdges[orientedEdgesMain[counter - 1].CurveIndex]) || edgeLoop.Count == 0)
											valEdgesTwo++;

										commonEdgesRemoved++;
										removedEdges[vEdgeTwo.CurveIndex] = true;

										((Vertex)_vertices[_edges[vEdgeTwo.CurveIndex].StartPointIndex]).RemoveParent(vEdgeTwo.CurveIndex);
										((Vertex)_vertices[_edges[vEdgeTwo.CurveIndex].EndPointIndex]).RemoveParent(vEdgeTwo.CurveIndex);

										fLoop = vEdgeTwo.CurveIndex;
										break;
									}

									if (_edges[vEdgeTwo.CurveIndex].CommonVerticesStatus(faceOneIndx, faceTwoIndx))
									{
										if ((counter > 0 && orientedEdgesMain[counter - 1].CurveIndex != -1 && removedEdges[orientedEdgesMain[counter - 1].CurveIndex]) || edgeLoop.Count == 0)
											valEdgesTwo++;
										else
										{
											fLoop = vEdgeTwo.CurveIndex;
											break;
										}
									}
								}
							}
						}

						if (edgeLoop.Count > 0)
						{
							e1 = edgeLoop.First();
							e2 = edgeLoop.Last();
							startP = e1.Sense == true ? _edges[e1.CurveIndex].StartPointIndex : _edges[e1.CurveIndex].EndPointIndex;
							endP = e2.Sense == true ? _edges[e2.CurveIndex].EndPointIndex : _edges[e2.CurveIndex].StartPointIndex;

							if (startP == endP)
							{
								unbrokenEdge = false;
								vparents = ((Vertex)_vertices[startP]).Parents;

								edgeOutLoop = false;
								for (w = 0; w < vparents.Length; w++)
								{
									edgeParent = vparents[w];
									for (pos = 0; pos < edgeLoop.Count; pos++)
									{
										if (edgeLoop[pos].CurveIndex == edgeParent)
											break;
									}
									if (pos >= edgeLoop.Count && removedEdges[edgeParent] == false)
									{
										if (_edges[edgeParent].Parents.Contains(faceOneIndx) || _edges[edgeParent].Parents.Contains(faceTwoIndx))
										{
											edgeOutLoop = true;
											break;
										}
									}
								}

								if (!edgeOutLoop)
								{
									outerLoop.Add(new Loop(edgeLoop.ToArray()));
									unbrokenEdge = true;
								}
							}
						}

						if (doOnce == true && valEdgesTwo < orientedEdgesMain.Length)
						{
							row--;
						}

						if (fLoop != -1)
						{
							firstEval = false;
							break;
						}
					}  // end loop for faceTwo
				}

				// The walk stops once the last chain is closed and flushed, at least one loop
				// exists, and every loop of both faces was entered.
				evals++;
				if (startP == endP && edgeLoop.Count <= 0 && outerLoop.Count != 0 &&
					ranAlready >= faceOne.Loops.Length && ranAlreadyTwo >= faceTwo.Loops.Length)
					break;
			}
			while (evals <= maxIts);

			// A face with a stored plane gets a fresh planar surface built from that plane, with
			// positive sense.
			if (faceOne.plane != null)
			{
				faceOne.Surface = new PlanarSurf(faceOne.plane.Origin, faceOne.plane.AxisZ, faceOne.plane.AxisX, faceOneIndx);
				faceOne.Sense = true;
			}

			faceOne.Loops = outerLoop.ToArray();

			// if there is more than 1 outer loop, that means there are holes (interior loops) in the planar object being worked on.
			// the largest contour is set as the main contour.
			if (outerLoop.Count > 1)
			{
				// With several loops, the largest contour, measured at ten times _rebuildTol,
				// becomes loop 0, and the rest keep their order. For example, three loops with the
				// largest at index 2 end up as 2, 0, 1. Without a plane, the first loop stays
				// first.
				ICurve[] trimLoops = faceOne.GetOrientedTrimLoops(_edges);

				int mainNumd;
				if (faceOne.plane != null)
					GetLargestContourIndex(trimLoops, out mainNumd, faceOne.plane, _rebuildTol * 10);
				else
					mainNumd = 0;

				faceOne.Loops[0] = outerLoop[mainNumd];

				int newNum = 1;
				for (x = 0; x < outerLoop.Count; ++x)
				{
					if (x != mainNumd)
					{
						faceOne.Loops[newNum] = outerLoop[x];
						newNum++;
					}
				}
			}

			// The old parametric data and tessellation no longer match the new loops, so both are
			// cleared and needRebuild is set. A null colour or material on faceOne falls back to
			// faceTwo's.
			faceOne.SetParametric(null);
			faceOne.Tessellation = null;

			faceOne.Color = faceOne.Color ?? faceTwo.Color;
			faceOne.MaterialName = faceOne.MaterialName ?? faceTwo.MaterialName;

			faceOne.needRebuild = true;

			return true;
		}
	}
}
