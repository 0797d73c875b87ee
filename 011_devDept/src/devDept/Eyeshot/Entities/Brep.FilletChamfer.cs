using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Boundary representation (B-Rep) entity.
	/// </summary>
	public partial class Brep : Entity, IFace, System.ICloneable, ISelectableSubItems, IFaceSelectable
	{
		#region BuildSweepTopology(ICurve[], int, ICurve, double, int, int, sweepMethodType, out Point3D[] , out Edge[] , out Face[], out OrientedEdge[], out OrientedEdge[])

		private static void BuildSweepTopology(ICurve[] curves, int option, ICurve axis, double angle, int firstVertexIndex, int firstEdgeIndex, sweepMethodType sweepMethod, out Point3D[] vertexes, out Edge[] edges, out Face[] faces, out OrientedEdge[] plusLoops, out OrientedEdge[] minusLoops)
		{
			ICurve cur = curves[option];

			// The generator counts as closed only when processing the first profile curve, because
			// only then can the last curve's end meet a vertex row not yet built.
			bool isGeneratorClosed = curves[curves.Length - 1].EndPoint.Equals(curves[0].StartPoint) && option == 0;

			bool isCurveArcOrCircle = cur is Arc || cur is Circle;

			Surface[] srf = Surface.FromSweep(axis, new List<ICurve>(), new ICurve[] {cur}, cur.IsClosed, angle, false, sweepMethod).ToArray();

			int facesNo = srf.Length;
			ICurve[] plusProfiles = new ICurve[facesNo];
			ICurve[] minusProfiles = new ICurve[facesNo];
			ICurve[] rails0 = new ICurve[facesNo];

			for (int i = 0; i < facesNo; i++)
			{
				// correcting the direction of the surface normal
				if (isCurveArcOrCircle)
				{
					// Arcs and circles sweep with U and V swapped compared with other curves, so U
					// is reversed and the isocurve directions are swapped to keep the profiles and
					// rails running the same way.
					srf[i].ReverseU();
					plusProfiles[i] = srf[i].IsocurveV(srf[i].KnotVectorU.First());
					minusProfiles[i] = srf[i].IsocurveV(srf[i].KnotVectorU.Last());
					rails0[i] = srf[i].IsocurveU(srf[i].KnotVectorV.First());
				}
				else
				{
					plusProfiles[i] = srf[i].IsocurveU(srf[i].KnotVectorV.First());
					minusProfiles[i] = srf[i].IsocurveU(srf[i].KnotVectorV.Last());
					rails0[i] = srf[i].IsocurveV(srf[i].KnotVectorU.First());
				}
			}

			int cCount = facesNo;

			// Number of vertices along the sweep
			int vCount;

			OrientedEdge[][] loopSegments;

			if (axis.IsClosed)
			{
				vCount = facesNo;
				// Open generators need a plus row and a minus row of vertices; later curves reuse
				// the previous minus row, so only one row is stored.
				vertexes = new Brep.Vertex[vCount*(option > 0 ? 1 : 2)];
				// Per face: plus-profile, rail and minus-profile edges, or only rail and
				// minus-profile edges when the plus side is shared.
				edges = new Edge[vCount*(option > 0 ? 2 : 3)];
				loopSegments = new OrientedEdge[vCount][];
				plusLoops = new OrientedEdge[vCount];
				minusLoops = new OrientedEdge[vCount];
				faces = new Face[vCount];
			}
			else
			{
				// An open axis has one more vertex row than faces, plus a closing rail edge taken
				// from the end of the last surface.
				vCount = facesNo + 1;
				vertexes = new Brep.Vertex[vCount*(option > 0 ? 1 : 2)];
				edges = new Edge[facesNo*(option > 0 ? 2 : 3) + 1];
				loopSegments = new OrientedEdge[facesNo][];
				plusLoops = new OrientedEdge[vCount - 1];
				minusLoops = new OrientedEdge[vCount - 1];
				faces = new Face[facesNo];
			}

			if (option > 0 || isGeneratorClosed)
			{
				// When only one profile is swept or the generator closes on itself, the plus-side
				// vertices and the plus-profile edges are shared with the previous sweep, so the
				// base indices are moved back by one row to point at them.
				firstVertexIndex -= vCount;
				firstEdgeIndex -= cCount;
			}

			for (int j = 0; j < vCount; j++)
			{
				if (axis.IsClosed || j < vCount - 1)
				{
					// On a closed axis the last face wraps back to vertex 0; on an open axis j + 1
					// never reaches vCount here.
					int c2 = (j + 1)%vCount;

					int e2 = firstVertexIndex + vCount;
					// Index of the minus-profile edge in the closed-generator branch; with an open
					// axis the rails are shifted by one because the first rail slot at cCount
					// holds no profile edge.
					int e3 = j + (!axis.IsClosed ? 1 : 0);

					if (option == 0 && !isGeneratorClosed)
					{
						Point3D p = (Point3D) (plusProfiles[j].StartPoint.Clone());
						vertexes[j] = new Brep.Vertex(p.X, p.Y, p.Z);

						p = (Point3D) (minusProfiles[j].StartPoint.Clone());
						vertexes[vCount + j] = new Brep.Vertex(p.X, p.Y, p.Z);

						edges[j] = new Brep.Edge(plusProfiles[j], firstVertexIndex + j, firstVertexIndex + c2);
						edges[cCount + j] = new Brep.Edge(rails0[j], firstVertexIndex + j, (e2) + j);
						edges[cCount + vCount + j] = new Brep.Edge(minusProfiles[j], (e2) + j, (e2) + c2);
					}
					else // closedGenerator
					{
						Point3D p = (Point3D) (minusProfiles[j].StartPoint.Clone());
						vertexes[j] = new Brep.Vertex(p.X, p.Y, p.Z);

						// With a closed generator the start vertex index is negative (j - vCount);
						// OffsetIndices later adds the total vertex count to turn it into a
						// reference to the first sweep's vertices.
						edges[j] = new Brep.Edge(rails0[j], (j + (isGeneratorClosed ? -vCount : firstVertexIndex)), (e2) + j);
						edges[cCount + e3] = new Brep.Edge(minusProfiles[j], (e2) + j, (e2) + c2);
					}
				}
				else // last
				{
					int e2 = firstVertexIndex + vCount;

					ICurve bottomLine;

					if (isCurveArcOrCircle)
						bottomLine = srf[facesNo - 1].IsocurveU(srf[facesNo - 1].KnotVectorV.Last());
					else
						bottomLine = srf[facesNo - 1].IsocurveV(srf[facesNo - 1].KnotVectorU.Last());


					if (option == 0 && !isGeneratorClosed)
					{
						Point3D p = (Point3D) (plusProfiles[j - 1].EndPoint.Clone());
						vertexes[j] = new Brep.Vertex(p.X, p.Y, p.Z);

						p = (Point3D) (minusProfiles[j - 1].EndPoint.Clone());
						vertexes[vCount + j] = new Brep.Vertex(p.X, p.Y, p.Z);

						edges[cCount + j] = new Brep.Edge(bottomLine, (firstVertexIndex + j), (e2) + j);
					}
					else
					{
						Point3D p = (Point3D) (minusProfiles[j - 1].EndPoint.Clone());
						vertexes[j] = new Brep.Vertex(p.X, p.Y, p.Z);

						edges[j] = new Brep.Edge(bottomLine, (j + (isGeneratorClosed ? -vCount : firstVertexIndex)), (e2) + j);
					}
				}
			}

			for (int i = 0; i < cCount; i++)
			{
				OrientedEdge[] loopSegment = new OrientedEdge[4];
				loopSegments[i] = loopSegment;

				if (!isGeneratorClosed)
					loopSegment[0] = new OrientedEdge(firstEdgeIndex + i, true);
				else
					loopSegment[0] = new OrientedEdge(i - cCount, true);
				// Loop order is plus profile, next rail, minus profile reversed, current rail
				// reversed, which closes the quad counter-clockwise relative to faceSense.
				loopSegment[1] = new OrientedEdge(firstEdgeIndex + cCount + (i + 1)%vCount, true);
				loopSegment[2] = new OrientedEdge(firstEdgeIndex + cCount*2 + i + (!axis.IsClosed ? 1 : 0), false);
				loopSegment[3] = new OrientedEdge(firstEdgeIndex + cCount + i, false);

				plusLoops[i] = new OrientedEdge(loopSegment[0].CurveIndex, true);
				minusLoops[i] = new OrientedEdge(loopSegment[2].CurveIndex, true);

				AnalyticSurf srf_i;
				bool faceSense;

				if (srf[i] is RevolvedSurface)
				{
					// trying to revert back to planar surface when possible
					RevolvedSurface crs = (RevolvedSurface) srf[i];
					// The sweep axis of a revolve is the normal of the circle's plane through its
					// centre; this branch assumes the generator is a Circle whenever a
					// RevolvedSurface comes back.
					Segment3D axisRotationSegment = new Segment3D(((Circle) cur).Center, ((Circle) cur).Center + ((Circle) cur).Plane.AxisZ);

					double len;
					Vector3D secondPlaneAxis = plusProfiles[i].GetNurbsForm().ComputeMaxDeviationDirection(axisRotationSegment, out len);

					Plane secondPlane = new Plane(plusProfiles[i].StartPoint, secondPlaneAxis, (Vector3D) axisRotationSegment);

					// check to see if the profile is a line orthogonal to rotation axis
					bool isRailOrthogonal = false;
					bool isSecondPlaneCoincident = false;

					if (UtilityEx.IsLine(plusProfiles[i]))
					{
						Vector3D railDir = plusProfiles[i].StartTangent;
						isRailOrthogonal = Vector3D.AreOrthogonal(railDir, crs.Axis) && Vector3D.AreParallel(railDir, secondPlaneAxis);
						if (isRailOrthogonal)
							isSecondPlaneCoincident = !Vector3D.AreOpposite(secondPlaneAxis, railDir);
					}


					// The revolved face is turned back into a plane only when the profile is a
					// straight line perpendicular to the axis, because then the revolution sweeps
					// out a flat disc or ring.
					if (plusProfiles[i].IsInPlane(secondPlane, len*Utility.DefaultTolerance) & isRailOrthogonal)
					{
						Vector3D secondPlaneNormal;

						// The plane normal follows the circle normal when the profile points away
						// along the deviation direction, and is flipped otherwise, so the face
						// keeps the sweep orientation.
						if (isSecondPlaneCoincident)
						{
							secondPlaneNormal = ((Circle) cur).Plane.AxisZ;
						}
						else
						{
							secondPlaneNormal = ((Circle) cur).Plane.AxisZ*-1;
						}

						srf_i = new PlanarSurf(plusProfiles[i].StartPoint, secondPlaneNormal, secondPlaneAxis, 0);
						faceSense = true;
					}
					else
					{
						RevolvedSurface temp = ((RevolvedSurface) (srf[i]));
						srf_i = new RevolvedSurf((Point3D) temp.Center.Clone(), (Vector3D) temp.Axis.Clone(), (Vector3D) temp.Plane.AxisX.Clone(), (ICurve) temp.Generatrix.Clone(), 0);
						faceSense = false;
					}
				}
				else
				{
					srf_i = srf[i].ConvertToAccurate();
					// Arc and circle profiles have their U reversed above, so their faces use the
					// opposite sense.
					faceSense = !isCurveArcOrCircle;
				}

				faces[i] = new Face(srf_i, new Brep.Loop[] {new Brep.Loop(loopSegments[i])}, faceSense);
			}
		}

		#endregion

		#region OffsetIndices(int, int, ref List<Edge>, ref Face[])

		/// <summary>
		/// Resolves the negative back-references left by BuildSweepTopology. Example: with 20
		/// vertices in total, index -4 becomes 16. Only the first loop and its first four segments
		/// are visited, which matches the four-sided faces built by the sweep.
		/// </summary>
		private static void OffsetIndices(int vertexCount, int edgeCount, ref List<Edge> edges, ref Face[] faces)
		{
			foreach (Edge edge in edges)
			{
				if (edge.StartPointIndex < 0)
					edge.StartPointIndex = vertexCount + edge.StartPointIndex;

				if (edge.EndPointIndex < 0)
					edge.EndPointIndex = vertexCount + edge.EndPointIndex;
			}

			foreach (Face face in faces)
			{
				for (int k = 0; k < 4; k++)
				{
					if (face.Loops[0].Segments[k].CurveIndex < 0)
						face.Loops[0].Segments[k].CurveIndex = edgeCount + face.Loops[0].Segments[k].CurveIndex;
				}
			}
		}

		#endregion

		#region ExtractOverlap(Brep, Brep)

		/// <summary>
		/// Returns null when no face of brep2 lies exactly on a face of brep1; otherwise builds the
		/// merge result with the matched faces removed. The keys of facesToDelete are brep2 face
		/// indices and the values are brep1 face indices.
		/// </summary>
		private static Brep ExtractOverlap(Brep brep1, Brep brep2)
		{
			Dictionary<int, int> facesToDelete = new Dictionary<int, int>(brep1.Faces.Length);

			Dictionary<int, int> edgesMap = new Dictionary<int, int>(brep1.Edges.Length);
			Dictionary<int, int> verticesMap = new Dictionary<int, int>(brep1.Vertices.Length);

			LinkIntersectingFaces(brep1, brep2, true);

			for (int i0 = 0; i0 < brep2.Faces.Length; i0++)
			{
				Face f0 = brep2.Faces[i0];

				// Faces with no intersection candidates from LinkIntersectingFaces are skipped.
				if (f0.continuityList == null) continue;

				for (int i1 = 0; i1 < f0.continuityList.Count; i1++)
				{
					if (f0.continuityList[i1] == Face.FaceRelation.Removed) continue;

					int i2 = f0.adjacentFaces[i1];

					Face f1 = brep1.Faces[i2];

					if (TryMatchFaces(brep1, brep2, f1, f0, brep1.mergeTolerance, ref edgesMap, ref verticesMap, true))
					{
						// Dictionary.Add throws if one brep2 face matches two brep1 faces.
						facesToDelete.Add(i0, i2);
					}
				}
			}

			if (facesToDelete.Count > 0)
			{
				return BuildBooleanResult(brep1, brep2, false, facesToDelete, verticesMap, edgesMap, -1, -1, false);
			}
			else
			{
				return null;
			}
		}

		private static bool TryMatchFaces(Brep b1, Brep b2, Face face0, Face face1, double chainingTolerance, ref Dictionary<int, int> edgesMap, ref Dictionary<int, int> verticesMap, bool reversed)
		{
			// Trimming data is needed for the contour comparison and is generated on demand.
			if (face0.Parametric == null) b1.RegenerateEdgesParallel(new List<Face>() {face0}, chainingTolerance);

			if (face1.Parametric == null) b2.RegenerateEdgesParallel(new List<Face>() {face1}, chainingTolerance);

			if (!AllContoursMatch(face0, face1, chainingTolerance, ref edgesMap, reversed)) return false;

			// Called only after every contour has matched, so the vertex map never holds entries
			// for a face that failed.
			MapEdgeEndpoints(b1, b2, face1, edgesMap, verticesMap);

			return true;
		}

		/// <summary>
		/// Matches the trimming contours of the first face with the ones of the second face, filling the edges map.
		/// </summary>
		private static bool AllContoursMatch(Face face0,
			Face face1,
			double tol,
			ref Dictionary<int, int> edgesMap,
			bool reversed)
		{
            List<ICurve> f0Inners = face1.Parametric[0].Trimming.ContourList.ToList();

            for (int j0 = 0; j0 < face0.Parametric[0].Trimming.ContourList.Count; j0++)
            {
                List<ICurve> b1 = new List<ICurve>();

                foreach (TrimCurve cInner0 in face0.Parametric[0].Trimming.ContourList[j0].GetIndividualCurves())
                {
                    b1.Add((ICurve) (cInner0.Clone()));
                }

                if (f0Inners.Count == 0)
                    return false;

                for (int j1 = 0; j1 < f0Inners.Count; j1++)
                {
                    List<ICurve> b2 = new List<ICurve>();

                    foreach (TrimCurve cInner1 in f0Inners[j1].GetIndividualCurves())
                    {
                        b2.Add((ICurve) (cInner1.Clone()));
                    }

                    if (!ContoursOverlap(tol, edgesMap, reversed, b2, b1))
                    {
                        // The outer contour, and the last remaining inner contour, have to find a
                        // partner; if any other inner contour fails, the next candidate is tried.
                        if (j0 == 0 || j1 == f0Inners.Count - 1) // for the first face the outer and the last inner have to reccur.
                            return false;

                        continue;
                    }

                    // A matched contour is taken out so it cannot pair with a second contour of
                    // face0.
                    f0Inners.RemoveAt(j1);

                    break;
                }
            }

            return true;
		}

        /// <summary>
        /// Every trim curve of b1 has to coincide with some curve of f0Inner, in the direction set
        /// by reversed. The first pairing for each edge is kept in edgesMap.
        /// </summary>
        private static bool ContoursOverlap(double tol, Dictionary<int, int> edgesMap, bool reversed, List<ICurve> f0Inner, List<ICurve> b1)
        {
            bool isFound;

            foreach (TrimCurve inner1 in b1)
            {
                isFound = false;

                foreach (TrimCurve inner0 in f0Inner)
                {
                    Curve curve1 = inner1.Edge.GetNurbsForm();
                    Curve curve0 = inner0.Edge.GetNurbsForm();

                    Curve.CoincidenceResult cc = Curve.ComputeOverlap(curve1, curve0, out Point3D aa, out Point3D bb, out _, 1);

                    bool overlappingDirection = !reversed;

                    bool valid;
                    if (overlappingDirection && ((cc == Curve.CoincidenceResult.Overlapping) || (cc == Curve.CoincidenceResult.Inner)))
                        valid = true;
                    else
                        valid = false;

                    if (!valid && !overlappingDirection && ((cc == Curve.CoincidenceResult.Overlapping_inverse) || (cc == Curve.CoincidenceResult.Inner_inverse)))
                        valid = true;

                    if (valid)
                    {
                        isFound = true;

                        // An edge already mapped keeps its first partner.
                        if (!edgesMap.ContainsKey(inner0.EdgeIndex))
                            edgesMap.Add(inner0.EdgeIndex, inner1.EdgeIndex);

                        break;
                    }
                }

                if (!isFound)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Chamfer(Edge, double, double)

        /// <summary>
        /// Chamfers an edge of the Brep.
        /// </summary>
        /// <param name="edge">Edge to apply chamfer to.</param>
        /// <param name="radius">Chamfer radius. </param>
        /// <param name="chainingTolerance">Tolerance for face to edge continuity for inner edges only. Can be 0 if original surfaces match exactly at the boundaries. Otherwise use small values like 0.01 - 0.1 depending on how good is the original surface matching.</param>
        /// <returns></returns>
        /// <remarks>
        /// Chamfering and filleting are performed in realtime using function <see cref="Chamfer(int,double,double)"/>.<br/>
        /// Overall solid dimensions must not be excessively large in order to support adjacent surface-fillets.<br/>
        /// Regenerating the model in a single step when multiple fillets and/or chamfers are applied is not yet possible.
        /// </remarks>
        /// <example>
        /// Cube with 10 consecutive fillets.
        /// <code source='Examples/VB.NET/Entities/Brep.vb' region='ChamferAndFillet' lang='VB.NET' />
        /// <code source='Examples/CS/Entities/Brep.cs' region='ChamferAndFillet' lang='C#' />
        /// </example>
        public ssiFailureType Chamfer(Edge edge, double radius, double chainingTolerance = 0)
		{
			ssiFailureType lrt = Chamfer(edge.Curve.EdgeIndex, radius, chainingTolerance);

			if (lrt != ssiFailureType.Success) return lrt;

			RegenMode = regenType.RegenAndCompile;

			return lrt;
		}

		#endregion

		#region Chamfer(int, double, double)

		/// <summary>
		/// Chamfers an edge of the Brep.
		/// </summary>
		/// <param name="edgeIndex">Index of the edge to apply chamfer to.</param>
		/// <param name="radius">Chamfer radius. </param>
		/// <param name="chainingTolerance">Tolerance for face to edge continuity for inner edges only. Can be 0 if original surfaces match exactly at the boundaries. Otherwise use small values like 0.01 - 0.1 depending on how good is the original surface matching.</param>
		/// <returns></returns>
		/// <remarks>
		/// Chamfering and filleting are performed in realtime using function <see cref="Chamfer(int,double,double)"/>.<br/>
		/// Overall solid dimensions must not be excessively large in order to support adjacent surface-fillets.<br/>
		/// Regenerating the model in a single step when multiple fillets and/or chamfers are applied is not yet possible.
		/// </remarks>
		public ssiFailureType Chamfer(int edgeIndex, double radius, double chainingTolerance = 0)
		{
			ssiFailureType lrt = ApplyEdgeBlend(edgeIndex, radius, true, chainingTolerance);

			if (lrt != ssiFailureType.Success) return lrt;

			RegenMode = regenType.RegenAndCompile;

			return lrt;
		}

		#endregion

		#region Fillet(Edge, double, double)

		/// <summary>
		/// Fillets an edge of the Brep.
		/// </summary>
		/// <param name="edge">Edge to apply fillet to.</param>
		/// <param name="radius">Fillet radius. </param>
		/// <param name="chainingTolerance">Tolerance for face to edge continuity for inner edges only. Can be 0 if original surfaces match exactly at the boundaries. Otherwise use small values like 0.01 - 0.1 depending on how good is the original surface matching.</param>
		/// <returns></returns>
		/// <remarks>
		/// Chamfering and filleting are performed in realtime using function <see cref="Chamfer(int,double,double)"/>.<br/>
		/// Overall solid dimensions must not be excessively large in order to support adjacent surface-fillets.<br/>
		/// Regenerating the model in a single step when multiple fillets and/or chamfers are applied is not yet possible.
		/// </remarks>
		/// <example>
		/// Cube with 10 consecutive fillets.
		/// <code source='Examples/VB.NET/Entities/Brep.vb' region='ChamferAndFillet' lang='VB.NET' />
		/// <code source='Examples/CS/Entities/Brep.cs' region='ChamferAndFillet' lang='C#' />
		/// </example>
		public ssiFailureType Fillet(Edge edge, double radius, double chainingTolerance = 0)
		{
			ssiFailureType lrt = Fillet(edge.Curve.EdgeIndex, radius, chainingTolerance);

			if (lrt != ssiFailureType.Success) return lrt;

			RegenMode = regenType.RegenAndCompile;

			return lrt;
		}

		#endregion

		#region Fillet(int, double, double)

		/// <summary>
		/// Fillets an edge of the Brep.
		/// </summary>
		/// <param name="edgeIndex">Index of the edge to apply fillet to.</param>
		/// <param name="radius">Fillet radius. </param>
		/// <param name="chainingTolerance">Tolerance for face to edge continuity for inner edges only. Can be 0 if original surfaces match exactly at the boundaries. Otherwise use small values like 0.01 - 0.1 depending on how good is the original surface matching.</param>
		/// <returns></returns>
		/// <remarks>
		/// Chamfering and filleting are performed in realtime using function <see cref="Chamfer(int,double,double)"/>.<br/>
		/// Overall solid dimensions must not be excessively large in order to support adjacent surface-fillets.<br/>
		/// Regenerating the model in a single step when multiple fillets and/or chamfers are applied is not yet possible.
		/// </remarks>
		public ssiFailureType Fillet(int edgeIndex, double radius, double chainingTolerance = 0)
		{
			ssiFailureType lrt = ApplyEdgeBlend(edgeIndex, radius, false, chainingTolerance);

			if (lrt != ssiFailureType.Success) return lrt;

			RegenMode = regenType.RegenAndCompile;

			return lrt;
		}

		#endregion

		#region ResetEdgeIndices()

		private void ResetEdgeIndices()
		{
			for (int i = 0; i < edgeItems.Length; i++)
				edgeItems[i].Curve.EdgeIndex = i;
		}

		#endregion

		#region ApplyEdgeBlend(int, double, bool, double)

		/// <summary>
		/// Applies a chamfer or a fillet to the chain of tangent edges containing the given edge.
		/// </summary>
		/// <param name="edgeIndex">Index of the selected edge.</param>
		/// <param name="radius">Blend radius.</param>
		/// <param name="isChamfer">true to apply a chamfer, false to apply a fillet</param>
		/// <param name="chainingTolerance">tolerance used for chaining edges with quasi-tangent edges.</param>
		/// <returns></returns>
		private ssiFailureType ApplyEdgeBlend(int edgeIndex, double radius, bool isChamfer, double chainingTolerance)
		{
			// -1 marks an edge with no index, for example one reached through an Edge object whose
			// curve was never indexed.
			if (edgeIndex == -1)
				return ssiFailureType.InvalidFillet;

			List<int> chainedEdgesIndexes = new List<int>();
			List<bool> startToStart = new List<bool>();

			chainedEdgesIndexes.Add(edgeIndex);
			startToStart.Add(false);

			// Rebuild runs before chaining because ChainTangentEdges needs vertex parents and edge
			// curves to be current.
			Rebuild(0, true);

			// Curve edge indices can be cleared by Rebuild; they are renumbered so they match
			// positions in Edges again.
			if (Edges[edgeIndex].Curve.EdgeIndex == -1)
				ResetEdgeIndices();

			if (chainingTolerance == 0)
				chainingTolerance = Utility.DefaultTolerance;

			ssiFailureType lrt;

			ChainTangentEdges(edgeIndex, chainedEdgesIndexes, startToStart, chainingTolerance, true, true);

			// startToStart flips which endpoint is the outer end of the chain. When the first and
			// last outer endpoints are the same vertex, the chain is closed.
			int refPointIndex = startToStart[0] ? Edges[chainedEdgesIndexes[0]].EndPointIndex : Edges[chainedEdgesIndexes[0]].StartPointIndex;
			int refPointIndex2 = startToStart[startToStart.Count - 1] ? Edges[chainedEdgesIndexes[chainedEdgesIndexes.Count - 1]].StartPointIndex : Edges[chainedEdgesIndexes[chainedEdgesIndexes.Count - 1]].EndPointIndex;

			bool referencePointsAreCoincident = refPointIndex == refPointIndex2;

			if (referencePointsAreCoincident)
			{
				#region closed chain - start from the selected edge

				// Rotates the closed chain so the selected edge comes first; each edge moved to
				// the back keeps its flag, since the chain still runs the same way.
				while (chainedEdgesIndexes[0] != edgeIndex)
				{
					// shift start
					int ci = chainedEdgesIndexes[0];
					bool sts = startToStart[0];
					chainedEdgesIndexes.RemoveAt(0);
					startToStart.RemoveAt(0);
					chainedEdgesIndexes.Add(ci);
					startToStart.Add(sts);
				}

				#endregion
			}
			else if (chainedEdgesIndexes.Last() == edgeIndex)
			{
				// invert order so to avoid discontinuities in StartRadius and EndRadius between contiguous edges

				chainedEdgesIndexes.Reverse();
				startToStart.Reverse();

				for (int j = 0; j < startToStart.Count; j++)
				{
					startToStart[j] = !startToStart[j];
				}
			}

			bool closedWithGConstraint = false;

			if (referencePointsAreCoincident)
			{
				Vector3D vi = !startToStart[0] ? Edges[chainedEdgesIndexes[0]].Curve.StartTangent : Edges[chainedEdgesIndexes[0]].Curve.EndTangent;
				Vector3D vf = startToStart[startToStart.Count - 1] ? Edges[chainedEdgesIndexes[chainedEdgesIndexes.Count - 1]].Curve.StartTangent : Edges[chainedEdgesIndexes[chainedEdgesIndexes.Count - 1]].Curve.EndTangent;

				// A closed chain whose end tangents are parallel is treated as smooth all the way
				// round, so no edge gets start or end fixing.
				closedWithGConstraint = referencePointsAreCoincident && Vector3D.AreParallel(vi, vf, chainingTolerance);
			}

			// The blend runs on a clone, so a failing edge throws before this Brep's topology is
			// replaced.
			Brep clone = (Brep) Clone();

			// ShellIndex 0 is the outer shell; a value of n means Inners[n - 1].
			int si0 = Edges[edgeIndex].ShellIndex - 1;

			if (si0 == -1)
			{
				// outer shell
				for (int i = 0; i < Faces.Length; i++)
					CopyFaceParametric(Faces[i], clone.Faces[i]);
			}
			else
			{
				// inner shell
				for (int i = 0; i < Inners[si0].Length; i++)
					CopyFaceParametric(Inners[si0][i], clone.Inners[si0][i]);
			}

			for (int i = 0; i < chainedEdgesIndexes.Count; i++)
			{
				bool isFirstEdgeInClosedLoop = false;
				bool isLastEdgeInClosedLoop = false;

				if (!(referencePointsAreCoincident && closedWithGConstraint))
				{
					// if closed and not closedWithGConstraint it means that the chain is managed edge->edge, not start->end
					// thus not requiring the virtual fix since both the faces are already built full.

					isFirstEdgeInClosedLoop = startToStart[i] ? i == 0 : i == chainedEdgesIndexes.Count - 1;
					isLastEdgeInClosedLoop = startToStart[i] ? i == chainedEdgesIndexes.Count - 1 : i == 0;
				}

				// Every edge except the last receives the chain list so that its neighbours in the
				// chain can be recognised while the face is built.
				lrt = clone.BuildBlendSurface(chainedEdgesIndexes[i], radius, isChamfer, chainingTolerance, isLastEdgeInClosedLoop, isFirstEdgeInClosedLoop, i == chainedEdgesIndexes.Count - 1 ? null : chainedEdgesIndexes);

				if (lrt != ssiFailureType.Success)
				{
					if (lrt == ssiFailureType.BoundaryProcessingFailed)
						throw new EyeshotException($"Boundary processing to identify faces to blend failed for edge {chainedEdgesIndexes[i]}");

					throw new EyeshotException(lrt + $"Blending failed for edge {chainedEdgesIndexes[i]}");
				}
			}

			foreach (Face f in clone.Faces)
			{
				// Faces touched by a blend, or bordering a chained edge, drop their cached
				// parametric data so it is rebuilt from the new topology.
				if (f.parametricDirty)
					f.SetParametric(null);

				if (f.Parametric == null)
					continue;

				foreach (Loop loop in f.Loops)
				{
					foreach (OrientedEdge oe in loop.Segments)
					{
						if (chainedEdgesIndexes.Contains(oe.CurveIndex))
						{
							// If a face is blended it doesn't need to keep its parametric data because it is rebuilt anyway.
							f.SetParametric(null);
							break;
						}
					}

					if (f.Parametric == null)
						break;
				}
			}

			// The topology is rebuilt on the clone before it is copied back, so this Brep is only
			// updated after every edge has blended.
			ClearTopologyFlags(clone.Vertices, clone.Edges, clone.Faces, clone.Inners, true);
			clone.RebuildVertexParents();
			clone.AssignEdgeOwnership();
			clone.Reindex(null, null, 0, null);
			SetTopology(clone.Vertices, clone.Edges, clone.Faces, clone.Inners);

            return ssiFailureType.Success;
		}
		#endregion

		#region ChainTangentEdges(int, List<int>, List<bool>, double, bool, bool)

		private void ChainTangentEdges(int edgeIndex, List<int> chainedEdgesIndexes, List<bool> startToStart, double chainingTolerance, bool searchStart, bool searchEnd)
		{
			int current = edgeIndex;

			if (searchEnd)
			{
				// The chain grows in both directions by recursion, and each step takes only the
				// first tangent neighbour that passes every test. A neighbour with a different
				// convexity, or one that fails ProcessEdgeFaces, stops the search at that end.
				int endIndex = Edges[current].EndPointIndex;
				int[] parents = ((Vertex) Vertices[endIndex]).Parents;
				Vector3D endTangent = Edges[current].Curve.EndTangent;

				foreach (int other in parents)
				{
					if (other == current)
						continue;

					bool otherStarts = Edges[other].StartPointIndex == endIndex;
					Vector3D otherTangent = otherStarts ? Edges[other].Curve.StartTangent : Edges[other].Curve.EndTangent;

					if (!Vector3D.AreParallel(endTangent, otherTangent, chainingTolerance))
						continue;

					bool otherConvex, currentConvex;
					if (!ProcessEdgeFaces(other, mergeTolerance, out otherConvex) || !ProcessEdgeFaces(current, mergeTolerance, out currentConvex) || otherConvex != currentConvex)
						break;

					int pos = chainedEdgesIndexes.FindIndex(p => p == current);
					int next = (pos + 1)%chainedEdgesIndexes.Count;
					int prev = (chainedEdgesIndexes.Count + pos - 1)%chainedEdgesIndexes.Count;

					// Reaching an edge that is already next to the current one means the chain has
					// closed on itself.
					if (chainedEdgesIndexes[next] == other || chainedEdgesIndexes[prev] == other)
						break;

					if (pos == chainedEdgesIndexes.Count - 1)
					{
						chainedEdgesIndexes.Insert(pos + 1, other);
						startToStart.Insert(pos + 1, !otherStarts);
					}
					else
					{
						chainedEdgesIndexes.Insert(0, other);
						startToStart.Insert(0, otherStarts);
					}

					ChainTangentEdges(other, chainedEdgesIndexes, startToStart, chainingTolerance, !otherStarts, otherStarts);
					break;
				}
			}

			if (searchStart)
			{
				int startIndex = Edges[current].StartPointIndex;
				int[] parents = ((Vertex) Vertices[startIndex]).Parents;
				Vector3D startTangent = Edges[current].Curve.StartTangent;

				foreach (int other in parents)
				{
					if (other == current)
						continue;

					bool otherStarts = Edges[other].StartPointIndex == startIndex;
					Vector3D otherTangent = otherStarts ? Edges[other].Curve.StartTangent : Edges[other].Curve.EndTangent;

					if (!Vector3D.AreParallel(startTangent, otherTangent, chainingTolerance))
						continue;

					bool otherConvex;
					// Unlike the end-side search, a false result from ProcessEdgeFaces is not
					// checked here, so only the convexity flags are compared.
					ProcessEdgeFaces(other, mergeTolerance, out otherConvex);
					bool currentConvex;
					ProcessEdgeFaces(current, mergeTolerance, out currentConvex);

					if (otherConvex != currentConvex)
						break;

					int pos = chainedEdgesIndexes.FindIndex(p => p == current);
					int next = (pos + 1)%chainedEdgesIndexes.Count;
					int prev = (chainedEdgesIndexes.Count + pos - 1)%chainedEdgesIndexes.Count;

					if (chainedEdgesIndexes[next] == other || chainedEdgesIndexes[prev] == other)
						break;

					// A chain holding one edge always grows at the front when searching from its
					// start vertex.
					if (chainedEdgesIndexes.Count > 1 && pos == chainedEdgesIndexes.Count - 1)
					{
						chainedEdgesIndexes.Insert(pos + 1, other);
						startToStart.Insert(pos + 1, !otherStarts);
					}
					else
					{
						chainedEdgesIndexes.Insert(0, other);
						startToStart.Insert(0, otherStarts);
					}

					ChainTangentEdges(other, chainedEdgesIndexes, startToStart, chainingTolerance, !otherStarts, otherStarts);
					return;
				}
			}
		}

		#endregion

		#region BuildBlendSurface(int, double, bool, double, bool, bool, List<int>)

		/// <summary>
		/// Builds the blend surface along a single edge and updates vertices, edges and faces of the Brep.
		/// </summary>
		/// <param name="independentEdgeIndex">Index of the edge to blend.</param>
		/// <param name="radius">Blend radius.</param>
		/// <param name="isChamfer">true to create chamfer, false to create fillet.</param>
		/// <param name="chainingTolerance">Tolerance used to chain edges and to join faces.</param>
		/// <param name="isFixingStart">True to fix the start of the blend on the adjacent faces.</param>
		/// <param name="isFixingEnd">True to fix the end of the blend on the adjacent faces.</param>
		/// <param name="chainedEdgeIndexes">Indexes of the chained edges, null for the last one.</param>
		/// <returns></returns>
		private ssiFailureType BuildBlendSurface(int independentEdgeIndex, double radius, bool isChamfer, double chainingTolerance, bool isFixingStart, bool isFixingEnd, List<int> chainedEdgeIndexes)
		{
			BlendContext instance = new BlendContext();
			instance.From = this;

			ssiFailureType lrt;
			bool isReversed;

			bool trimOption = true;
			bool extendOption = true;
			bool splitOption = false;
			bool closeOption = true;

			Brep.Edge edgeReferenceA = edgeItems[independentEdgeIndex];
			edgeReferenceA.Curve.EdgeIndex = independentEdgeIndex;

			// The blend tolerances are derived from mergeTolerance. Example: mergeTolerance 0.01
			// and edge length 50 give a semiradius of 0.001 and a limit of 0.001/100*50 = 0.0005.
			double limiteFixStart_semiradius = this.mergeTolerance/10d;
			double limiteFixStart_semiradius_limite = limiteFixStart_semiradius/100d*edgeReferenceA.Curve.Length();

			#region Ensure that the selected edge borders exactly two faces

			if (!TryGetEdgeFaceOrientation(edgeReferenceA, limiteFixStart_semiradius, out bool isEdgeReferenceASeam))
				return ssiFailureType.InvalidFillet;

			Surface[] surfaceAlist = null;
			Surface[] surfaceBlist = null;
			instance.indS0 = -1;
			instance.StartVertex = -1;

			// For a seam edge the two face roles are swapped, so A and B keep a consistent side
			// relative to the blend direction.
			if (!isEdgeReferenceASeam && !TryGetAdjacentFaceSurfaces(edgeReferenceA, out surfaceAlist, out surfaceBlist, out instance.indS0, out instance.StartVertex) ||
				 isEdgeReferenceASeam && !TryGetAdjacentFaceSurfaces(edgeReferenceA, out surfaceBlist, out surfaceAlist, out instance.StartVertex, out instance.indS0))
				return ssiFailureType.UnknownFailure;

			int[] edgeBIndexesa = ((Vertex) Vertices[edgeReferenceA.StartPointIndex]).Parents.Where(instance.IsSingleAdjacent).Distinct().ToArray();
			int[] edgeBIndexesb = ((Vertex) Vertices[edgeReferenceA.EndPointIndex]).Parents.Where(instance.HasSingleAdjacent).Distinct().ToArray();

			int[] edgeAIndexesStart = edgeBIndexesa.Select(v => instance.GetOtherParents(v)).SelectMany(on => on).Distinct().ToArray();
			int[] edgeAIndexesEnd = edgeBIndexesb.Select(v => instance.EnumerateOtherParents(v)).SelectMany(on => on).Except(edgeAIndexesStart).Distinct().ToArray();

			bool[] onBoundary0 = new bool[edgeAIndexesStart.Length];
			bool[] onBoundary1 = new bool[edgeAIndexesEnd.Length];

			bool fixStart = isFixingStart && edgeAIndexesStart.Length != 0;
			bool fixEnd = isFixingEnd && edgeAIndexesEnd.Length != 0;

			Face[] shellFaces = edgeReferenceA.ShellIndex == 0 ? Faces : Inners[edgeReferenceA.ShellIndex - 1];

			int trimIndex0 = FindTrimSurfaceIndex(independentEdgeIndex, shellFaces[instance.indS0]);
			int trimIndex1 = FindTrimSurfaceIndex(independentEdgeIndex, shellFaces[instance.StartVertex]);

			ResolveEdgeReversal(independentEdgeIndex, shellFaces[instance.indS0], shellFaces[instance.StartVertex], trimIndex0, trimIndex1, out isReversed);

			bool startUpdated = false;
			bool endUpdated = false;

			if (isFixingStart)
				startUpdated = UpdateEdgeSenseFlags(edgeAIndexesStart, edgeBIndexesa, shellFaces, isReversed, limiteFixStart_semiradius, onBoundary0);

			if (isFixingEnd)
				endUpdated = UpdateEdgeSenseFlags(edgeAIndexesEnd, edgeBIndexesb, shellFaces, isReversed, limiteFixStart_semiradius, onBoundary1);

			#endregion

			#region Calculate edge blending surface

			Surface.ReparamState[] statesA, statesB;
			Surface.PrepareBlendSupports(surfaceAlist, surfaceBlist, isReversed, isReversed, out statesA, out statesB);

			List<Surface> supportsA, supportsB;
			Surface.ExtractSupportSurfaces(statesA, statesB, out supportsA, out supportsB);

			int id_V, id_W;
			Surface.JoinBoundary joinBoundary;
			List<SurfaceBlendData> blendData = ComputeBlendSections(edgeReferenceA, supportsA, supportsB, chainingTolerance, isEdgeReferenceASeam, isReversed, radius, isChamfer, out id_V, out id_W, out joinBoundary);

			Surface[] blendSurfaces, resultA, resultB;
			bool relinkA, relinkB;
			lrt = Surface.CreateVariableBlend(statesA, statesB, blendData, radius, radius, Surface.JoinMode.Default, isChamfer, limiteFixStart_semiradius_limite, extendOption, trimOption, closeOption, splitOption, isFixingStart, isFixingEnd, id_V, id_W, out blendSurfaces, out resultA, out resultB, out relinkA, out relinkB);

			// BoundaryProcessingFailed still lets the build go on; only other failures, or an
			// empty result, stop it.
			if (lrt != ssiFailureType.Success && lrt != ssiFailureType.BoundaryProcessingFailed || blendSurfaces.Length == 0)
				return lrt == ssiFailureType.Success ? ssiFailureType.UnknownFailure : lrt;

			lrt = ssiFailureType.Success;

			Surface blend = blendSurfaces[0];
			ICurve[] trimCurves = blend.Trimming.ContourList[0].GetIndividualCurves();
			Dictionary<int, int> chainedEdgesMap = new Dictionary<int, int>();

			// The blend surface is oriented opposite to the edge direction unless the edge is
			// reversed, so its normal points out of the solid.
			if (!isReversed)
				blend.ReverseU();

			// Records which existing face each blend boundary curve runs along, so the new edges
			// can be linked to those faces.
			chainedEdgesMap.Add(trimCurves[id_W].EdgeIndex, instance.StartVertex);
			chainedEdgesMap.Add(trimCurves[id_V].EdgeIndex, instance.indS0);

			for (int t = trimCurves.Length - 1; t >= 0; t--)
			{
				TrimCurve tc = (TrimCurve) trimCurves[t];

				// Trim curves that do not come from a boolean intersection are marked -2, meaning
				// new edges still to be created.
				if (tc.EdgeIndex == -1 || !tc.FromBooleanIntersection)
					tc.EdgeIndex = -2;
			}

			if (fixStart)
				lrt = ScanEdgeFailures(edgeAIndexesStart, shellFaces, instance.indS0, instance.StartVertex, onBoundary0, blend, limiteFixStart_semiradius_limite, isReversed, chainedEdgesMap);

			// The end side is scanned with the opposite orientation because it lies at the other
			// end of the edge.
			if (fixEnd)
			{
				ssiFailureType lrtEnd = ScanEdgeFailures(edgeAIndexesEnd, shellFaces, instance.indS0, instance.StartVertex, onBoundary1, blend, limiteFixStart_semiradius_limite, !isReversed, chainedEdgesMap);
				if (lrt == ssiFailureType.Success || lrt == ssiFailureType.BoundaryProcessingFailed && lrtEnd != ssiFailureType.Success)
					lrt = lrtEnd;
			}

			if (lrt != ssiFailureType.BoundaryProcessingFailed && lrt != ssiFailureType.Success)
				return lrt;

			#endregion

			#region Call to face blend builder

			List<Point3D> resVertexes = Vertices.ToList();
			List<Edge> resEdges = Edges.ToList();
			List<Face> resFaces = shellFaces.ToList();
			List<int> resActiveIndexes = new List<int>(2);
			List<int> resDeletedIndexes = new List<int>(1);

			// When a support face is consumed entirely it is removed and its neighbours are
			// relinked; otherwise its parametric data is only marked for a rebuild.
			if (relinkA)
				RemoveFaceAndRelink((TrimCurve) trimCurves[id_V], resFaces, instance.indS0, resEdges, independentEdgeIndex, limiteFixStart_semiradius, chainedEdgesMap, resDeletedIndexes);
			else
				resFaces[instance.indS0].parametricDirty = true;

			if (relinkB)
				RemoveFaceAndRelink((TrimCurve) trimCurves[id_W], resFaces, instance.StartVertex, resEdges, independentEdgeIndex, limiteFixStart_semiradius, chainedEdgesMap, resDeletedIndexes);
			else
				resFaces[instance.StartVertex].parametricDirty = true;

			PruneEdgeEndpoints(edgeReferenceA, isFixingStart, startUpdated, isFixingEnd, endUpdated, resVertexes, independentEdgeIndex, resActiveIndexes);

			// The blended edge is set to null rather than removed, so indices stay valid until
			// Reindex compacts them.
			resEdges[independentEdgeIndex] = null;
			resDeletedIndexes.Add(independentEdgeIndex);

			if (isChamfer)
			{
				SplitVertexWithPlanarFace(edgeReferenceA, true, resVertexes, resEdges, resFaces, limiteFixStart_semiradius, trimCurves, isReversed);
				SplitVertexWithPlanarFace(edgeReferenceA, false, resVertexes, resEdges, resFaces, limiteFixStart_semiradius, trimCurves, isReversed);
			}

			BuildTrimmedFace(blend, resVertexes, resEdges, resFaces, limiteFixStart_semiradius, resActiveIndexes, resDeletedIndexes, chainedEdgesMap, chainedEdgeIndexes, independentEdgeIndex, isReversed);

			// Adjacent faces whose boundary was moved are extended to fit their new trim loops, so
			// the blend edges lie inside their surfaces.
			if (isFixingStart & startUpdated)
			{
				foreach (int index in edgeAIndexesStart)
				{
					if (resFaces[index].parametricDirty)
					{
						ICurve[] loops = resFaces[index].GetOrientedTrimLoops(resEdges, true);
						resFaces[index].Surface = resFaces[index].Surface.GetExtended(loops);
					}
				}
			}

			if (isFixingEnd & endUpdated)
			{
				foreach (int index in edgeAIndexesEnd)
				{
					if (resFaces[index].parametricDirty)
					{
						ICurve[] loops = resFaces[index].GetOrientedTrimLoops(resEdges, true);
						resFaces[index].Surface = resFaces[index].Surface.GetExtended(loops);
					}
				}
			}

			#endregion

			#region Update data

			_vertices = resVertexes.ToArray();
			edgeItems = resEdges.ToArray();

			if (edgeReferenceA.ShellIndex == 0)
				faceArray = resFaces.ToArray();
			else
				inners[edgeReferenceA.ShellIndex - 1] = resFaces.ToArray();

			// The parent and ownership tables are rebuilt after the arrays are replaced, because
			// the indices stored in them are out of date.
			ClearTopologyFlags(_vertices, edgeItems, faceArray, inners, true);
			RebuildVertexParents();
			AssignEdgeOwnership();
			Reindex(null, null, 0, null);

			#endregion

			return lrt;
		}

		#endregion
	}
}
