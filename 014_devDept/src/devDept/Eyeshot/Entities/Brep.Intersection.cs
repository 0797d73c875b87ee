/*
 * Builds brep geometry in two ways: it intersects two breps into 3D curves with matching trim
 * curves, and it extrudes or sweeps closed contours along a path curve. intersectBreps first
 * rejects pairs whose boxes and convex hulls do not touch. It then rebuilds both breps at a shared
 * tolerance and collects seed points for each surface pair through findPartners and the two
 * findPartnersUsingProjections overloads. Those pairs are traced in parallel, and the curves are
 * moved back to object space. extrude splits the path into subcurves, builds each run with the
 * line, arc or general builders, and merges the runs with AddSurface when capped; sweep assembles
 * vertices, edges and faces directly.
 */
using devDept.Geometry;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep
	{
		#region internal static ssiFailureType intersectBreps(Brep a, Brep b, out ICurve[] output, out ICurve[] uvOnA, out ICurve[] uvOnB, bool boolean, bool showDividedFaces)

		/// <summary>
		/// In boolean mode the method only reports whether any surface pair has seed points:
		/// Success or DontTouch, with all three outputs left empty. Otherwise it returns Success,
		/// DontTouch, InvalidIntersectionCurves or UnknownFailure. Both breps are rebuilt, and
		/// their RegenMode is changed temporarily, so the call mutates its inputs.
		/// </summary>
		internal static ssiFailureType intersectBreps(Brep a, Brep b, out ICurve[] output, out ICurve[] uvOnA, out ICurve[] uvOnB, bool boolean, bool showDividedFaces)
		{
			#region Find Intersections

			// The outputs are set to empty arrays first, so every early return hands back non-null
			// arrays.
			output = new ICurve[0];
			uvOnA = new ICurve[0];
			uvOnB = new ICurve[0];

			// This is the smaller of the two rebuild tolerances, despite the name. For example,
			// 0.01 and 0.001 give 0.001, which is used both for rebuilding and for joining curves.
			double greaterRebuildTol = Math.Min(a._rebuildTol, b._rebuildTol);

			Point3D boxMinA, boxMaxA;
			// The cached box is reused only when both corners exist and the brep is in
			// RegenAndCompile mode; in every other case the box is recomputed.
			if (a.BoxMin != null && a.BoxMax != null && a.RegenMode == regenType.RegenAndCompile)
			{ boxMinA = a.BoxMin; boxMaxA = a.BoxMax; }
			else
			{ a.getBoundingBox(out boxMinA, out boxMaxA); }

			Point3D boxMinB, boxMaxB;
			if (b.BoxMin != null && b.BoxMax != null && b.RegenMode == regenType.RegenAndCompile)
			{ boxMinB = b.BoxMin; boxMaxB = b.BoxMax; }
			else
			{ b.getBoundingBox(out boxMinB, out boxMaxB); }

			// The convex hulls must be current before the overlap test below reads them.
			a.updateConvexHull();
			b.updateConvexHull();

			// The early exit needs both tests to fail. A box overlap or a hull overlap on its own
			// is enough to continue.
			if (!UtilityEx.DoOverlapOrTouch((Point2D)boxMinA, (Point2D)boxMaxA, (Point2D)boxMinB, (Point2D)boxMaxB) && !UtilityEx.DoOverlapOrTouch(a.ConvexHull, b.ConvexHull))
				return ssiFailureType.DontTouch;

			// A brep whose own tolerance is coarser than the shared one is rebuilt at the shared
			// value. The other brep gets Rebuild(0, true). With a = 0.01 and b = 0.001, a is
			// rebuilt at 0.001 and b takes the second branch.
			if (greaterRebuildTol < a._rebuildTol)
				a.Rebuild(greaterRebuildTol, false);
			else
				a.Rebuild(0, true);

			if (greaterRebuildTol < b._rebuildTol)
				b.Rebuild(greaterRebuildTol, false);
			else
				b.Rebuild(0, true);

			// Surfaces of both breps are taken relative to A's box minimum. Every curve traced
			// later lies in that frame and is moved back by this same vector.
			Vector3D translation = new Vector3D(((Point2D)boxMinA).X, ((Point2D)boxMinA).Y, boxMinA.Z);

			Surface[][][] earrBrepA;
			Surface[][][] earrBrepB;

			earrBrepA = a.getSurfaces(translation, true);
			earrBrepB = b.getSurfaces(translation, true);

			Dictionary<SurfacePairKey, List<Point3D>> pointPairsDict;
			// With boolean set, the search stops at the first pair that yields points. The
			// dictionary is therefore incomplete in that mode, which is why the method returns
			// straight after.
			bool hasIntersections = findPartners(a, b, translation, earrBrepA, earrBrepB, boolean, out pointPairsDict);

			if (boolean)
			{
				return hasIntersections ? ssiFailureType.Success : ssiFailureType.DontTouch;
			}
			#endregion

			// Each entry pairs one surface of A with one surface of B and holds their seed points.
			// One slot of each per-pair array below belongs to one entry.
			KeyValuePair<SurfacePairKey, List<Point3D>>[] pointPairs = pointPairsDict.ToArray();
			int k = pointPairs.Length;

			if (k == 0)
				return ssiFailureType.DontTouch;

			// Worker threads fill these slots by pair index. A slot can stay null, and the
			// collection loop below checks for that.
			List<ICurve>[] intersCurvesLists = new List<ICurve>[k];
			List<ICurve>[] uvCurvesALists = new List<ICurve>[k];
			List<ICurve>[] uvCurvesBLists = new List<ICurve>[k];
			bool[] verifyResultArr = new bool[k];
			regenType regenTypeBackupA, regenTypeBackupB;

			regenTypeBackupA = a.RegenMode;
			regenTypeBackupB = b.RegenMode;

			// RegenMode is forced for the duration of the parallel tracing and restored from these
			// backups afterwards.
			a.RegenMode = regenType.RegenAndCompile;
			b.RegenMode = regenType.RegenAndCompile;

			int groupCurvesInGroupsOf, groupCurvesInRemainingGroupOf;
			// The k pairs are split across the returned thread count. The two out values give the
			// group size for the regular groups and for the remaining one, and each worker uses
			// them to find its slice of pointPairs.
			int cpuNum = UtilityEx.GetCpuCount(k, out groupCurvesInGroupsOf, out groupCurvesInRemainingGroupOf);
			int[] numbersOfIntersectionsInThreads = new int[cpuNum];

			Parallel.For(0, cpuNum, (threadIndex, loopState) => fillIntersCurvesListsInThread(threadIndex, loopState, a, b, translation, earrBrepA, earrBrepB,
				pointPairs, groupCurvesInGroupsOf, groupCurvesInRemainingGroupOf, greaterRebuildTol, numbersOfIntersectionsInThreads,
				intersCurvesLists, uvCurvesALists, uvCurvesBLists, verifyResultArr));

			a.RegenMode = regenTypeBackupA;
			b.RegenMode = regenTypeBackupB;

			#region Collecting curves from all threads and transforming ICurves from auxiliary coordinate system back to object space
			List<ICurve> intersCurvesUnified, intersCurvesUnifiedA, intersCurvesUnifiedB;
			intersCurvesUnified = new List<ICurve>();
			intersCurvesUnifiedA = new List<ICurve>();
			intersCurvesUnifiedB = new List<ICurve>();

			// The loop flattens the per-pair lists in pair order, so the combined 3D and UV lists
			// stay aligned with each other.
			for (int i = 0; i < intersCurvesLists.Length; i++)
			{
				if (intersCurvesLists[i] != null)
				{
					for (int j = 0; j < intersCurvesLists[i].Count; j++)
					{
						// The same vector used to extract the surfaces moves each 3D curve back,
						// along with the Edge of its trim curves on A and B.
						Translation trans = new Translation(translation);
						((Entity)intersCurvesLists[i][j]).TransformBy(trans);

						// The UV lists may be shorter than the 3D list for a pair. Only indices
						// present in both are transformed, but all UV curves are still appended
						// below.
						if (j < uvCurvesALists[i].Count)
						{
							((Entity)((TrimCurve)uvCurvesALists[i][j]).Edge).TransformBy(trans);
							((Entity)((TrimCurve)uvCurvesBLists[i][j]).Edge).TransformBy(trans);
						}

						intersCurvesUnified.Add(intersCurvesLists[i][j]);
					}

					intersCurvesUnifiedA.AddRange(uvCurvesALists[i]);
					intersCurvesUnifiedB.AddRange(uvCurvesBLists[i]);
				}
			}
			#endregion

			if (intersCurvesUnified.Count > 0)
			{
				// The verification may replace the three lists through ref before they are joined.
				// Its result is only acted on after the outputs are filled, so callers still
				// receive curves on failure.
				bool verifyResult = verifyResultOfIntersection(ref intersCurvesUnified, ref intersCurvesUnifiedA, 
					ref intersCurvesUnifiedB, greaterRebuildTol);
				// Curves are joined at a tenth of the shared tolerance; for example, 0.001 gives
				// 0.0001. If joining yields nothing, the unjoined curves are returned instead.
				output = UtilityEx.GetConnectedCurves(intersCurvesUnified, greaterRebuildTol / 10.0);

				if (output.Length == 0)
					output = intersCurvesUnified.ToArray();

				uvOnA = intersCurvesUnifiedA.ToArray();
				uvOnB = intersCurvesUnifiedB.ToArray();

				if (!verifyResult)
				{
					return ssiFailureType.InvalidIntersectionCurves;
				}
			}


			// Any pair whose worker flagged a failed verification turns the whole result into
			// UnknownFailure. This is checked even when no curves were found at all.
			for (int i = 0; i < verifyResultArr.Length; i++)
			{
				if (!verifyResultArr[i])
				{
					return ssiFailureType.UnknownFailure;
				}
			}

			return ssiFailureType.Success;
		}


		/// <summary>
		/// Instance method on the brep that owns the edge and face tables, with indA and indB as
		/// face indices in this brep. When trimA projects onto an edge of uvSurfB, each other
		/// parent face of that edge is checked for indB in its coplanar list. On the first match
		/// both trims are marked coplanar, the opposite flag at the same list position is copied,
		/// and the pair of faces is stored. It returns false if no such face is found.
		/// </summary>
		bool trimCurveOnCoplanarFaces(Surface uvSurfB, int indA, int indB, TrimCurve trimA, TrimCurve trimB)
		{
			bool isInA;
			int edgeLocation;

			//Intersect curve and edge
			if (uvSurfB.getProjectedPointsUsingCurve(trimA, uvSurfB.GetBoundingBox().Diagonal * 1e-6, false, out isInA, out edgeLocation))
			{
				if (edgeLocation != -1)
				{
					int[] facesOnEdge = _edges[edgeLocation].Parents;
					for (int h = 0; h < facesOnEdge.Length; h++)
					{
						if (facesOnEdge[h] != indA)
						{
							Face faceA = _faces[facesOnEdge[h]];
							if (faceA.coplanarFacesIndices != null)
							{
								for (int l = 0; l < faceA.coplanarFacesIndices.Count; l++)
								{
									if (faceA.coplanarFacesIndices[l] == indB)
									{
										trimA.onCoplanar = true;
										// coplanarFacesOpposite is read at the same index as
										// coplanarFacesIndices, so the two lists must stay
										// parallel.
										trimA.onCoplanarOpposite = faceA.coplanarFacesOpposite[l];
										trimA.onCoplanarFaces = new int[] { facesOnEdge[h], indB };

										trimB.onCoplanar = true;
										trimB.onCoplanarOpposite = faceA.coplanarFacesOpposite[l];
										trimB.onCoplanarFaces = new int[] { facesOnEdge[h], indB };

										return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Shell index 0 is the outer shell and i + 1 is Inners[i]. Each shell of B is searched
		/// from all of A's surfaces, then each shell of A from all of B's surfaces. Keys are always
		/// built as (A-side, B-side), so both directions add to the same dictionary entry.
		/// </summary>
		static bool findPartners(Brep a, Brep b, Vector3D translation, Surface[][][] earrBrepA, Surface[][][] earrBrepB, bool findOnlyOne, out Dictionary<SurfacePairKey, List<Point3D>> pointPairsDict)
		{
			pointPairsDict = new Dictionary<SurfacePairKey, List<Point3D>>();

			bool ret = findPartnersUsingProjections(a, b, 0, translation, earrBrepA, earrBrepB[0], ref pointPairsDict, findOnlyOne);

			// The |= operator does not short-circuit. Even in findOnlyOne mode every remaining
			// call still runs, and each one can stop after its own first hit.
			for (int i = 0; i < b.Inners.Length; i++)
				ret |= findPartnersUsingProjections(a, b, i + 1, translation, earrBrepA, earrBrepB[i + 1], ref pointPairsDict, findOnlyOne);

			ret |= findPartnersUsingProjections(b, a, 0, translation, earrBrepA[0], earrBrepB, ref pointPairsDict, findOnlyOne);

			for (int i = 0; i < a.Inners.Length; i++)
				ret |= findPartnersUsingProjections(b, a, i + 1, translation, earrBrepA[i + 1], earrBrepB, ref pointPairsDict, findOnlyOne);

			return ret;
		}

		/// <summary>
		/// Takes the surfaces of one shell on the A side and searches the full shell array on the
		/// other side. Here the a parameter is the brep that owns earrBrepB. New points for a pair
		/// are merged into a copy of the stored list through Surface.Circumcicle, and that copy
		/// replaces the stored entry.
		/// </summary>
		static bool findPartnersUsingProjections(Brep a, Brep b, int indexAFlag, Vector3D translation, Surface[][] earrBrepA, Surface[][][] earrBrepB, ref Dictionary<SurfacePairKey, List<Point3D>> pointPairsDict, bool findOnlyOne)
		{
			bool pairsWereFound = false;
			for (int i = 0; i < earrBrepA.Length; i++)
			{
				Surface[] islandA = earrBrepA[i];
				for (int funcIndexA = 0; funcIndexA < islandA.Length; funcIndexA++)
				{
					Surface earrFuncA = islandA[funcIndexA];

					Dictionary<SurfaceKey, List<Point3D>> projPointsDict;
					// projectSurface fills the dictionary with one point list per surface of
					// earrBrepB that this surface projects onto, keyed by shell, island and
					// surface index.
					a.projectSurface(earrFuncA, b, i, earrBrepB, translation, out projPointsDict, false);

					SurfaceKey surfPairKeyA = new SurfaceKey
					{
						ShellIndex = indexAFlag,
						IslandIndex = i,
						SurfaceIndex = funcIndexA
					};

					foreach (SurfaceKey surfPairKeyB in projPointsDict.Keys)
					{
						Surface earrFuncB = earrBrepB[surfPairKeyB.ShellIndex][surfPairKeyB.IslandIndex][surfPairKeyB.SurfaceIndex];

						SurfacePairKey newPairKey = new SurfacePairKey(surfPairKeyA, surfPairKeyB);

						bool pointsPresent = pointPairsDict.ContainsKey(newPairKey);

						List<Point3D> finalPointsList = pointsPresent ? pointPairsDict[newPairKey] : new List<Point3D>();
						List<Point3D> pointsOnSurfsList = new List<Point3D>();
						// The size bound passed here is the smaller of the two surface diagonals.
						// Diagonals of 10 and 4 give 4.
						a.findIntersectionPoints(projPointsDict[surfPairKeyB], earrFuncA, earrFuncB, Math.Min(
							earrFuncA.GetBoundingBox().Diagonal, earrFuncB.GetBoundingBox().Diagonal), translation,
							projPointsDict, true, ref pointsOnSurfsList, surfPairKeyB.IslandIndex);

						// The stored list is copied, so the dictionary entry changes only through
						// the replace or add below.
						List<Point3D> addFinalPoints = new List<Point3D>();
						addFinalPoints.AddRange(finalPointsList);
						for (int i1 = 0; i1 < pointsOnSurfsList.Count; i1++)
						{
							Surface.Circumcicle(pointsOnSurfsList[i1], addFinalPoints, Math.Min(earrFuncA.GetBoundingBox().Diagonal,
								earrFuncB.GetBoundingBox().Diagonal), earrFuncA, earrFuncB);
						}

						if (addFinalPoints.Count > 0)
						{
							pairsWereFound = true;

							if (!pointsPresent)
								pointPairsDict.Add(newPairKey, addFinalPoints);
							else
								pointPairsDict[newPairKey] = addFinalPoints;

							if (findOnlyOne)
								return true;
						}
					}
				}
			}
			return pairsWereFound;
		}

		/// <summary>
		/// Mirror of the other overload: one shell of B's surfaces is projected onto all of A. It
		/// uses the larger of the two diagonals as the size bound, and it passes the stored point
		/// list itself by ref.
		/// </summary>
		static bool findPartnersUsingProjections(Brep a, Brep b, int indexAFlag, Vector3D translation, Surface[][][] earrBrepA, Surface[][] earrBrepB, ref Dictionary<SurfacePairKey, List<Point3D>> pointPairsDict, bool findOnlyOne)
		{
			bool pairsWereFound = false;
			for (int i = 0; i < earrBrepB.Length; i++)
			{
				Surface[] island = earrBrepB[i];
				for (int funcIndex = 0; funcIndex < island.Length; funcIndex++)
				{
					Surface earrFunc = island[funcIndex];

					Dictionary<SurfaceKey, List<Point3D>> projPointsDict;
					a.projectSurface(earrFunc, b, i, earrBrepA, translation, out projPointsDict, true);

					SurfaceKey surfPairKeyB = new SurfaceKey
					{
						ShellIndex = indexAFlag,
						IslandIndex = i,
						SurfaceIndex = funcIndex
					};

					foreach (SurfaceKey surfPairKeyA in projPointsDict.Keys)
					{
						Surface earrFuncA = earrBrepA[surfPairKeyA.ShellIndex][surfPairKeyA.IslandIndex][surfPairKeyA.SurfaceIndex];

						SurfacePairKey newPairKey = new SurfacePairKey(surfPairKeyA, surfPairKeyB);

						bool pointsPresent = pointPairsDict.ContainsKey(newPairKey);
						List<Point3D> finalPointsList = pointsPresent ? pointPairsDict[newPairKey] : new List<Point3D>();
						// Because the stored list is passed by ref, new points land directly in
						// the existing dictionary entry. That is why only a missing key needs an
						// Add below.
						a.findIntersectionPoints(projPointsDict[surfPairKeyA], earrFuncA, earrFunc, Math.Max(earrFuncA.GetBoundingBox().Diagonal,
							earrFunc.GetBoundingBox().Diagonal), translation, projPointsDict, false, ref finalPointsList, surfPairKeyA.IslandIndex);

						if (finalPointsList.Count > 0)
						{
							pairsWereFound = true;

							if (!pointsPresent)
								pointPairsDict.Add(newPairKey, finalPointsList);

							if (findOnlyOne)
								return true;
						}
					}
				}
			}
			return pairsWereFound;
		}
		#endregion

		#region internal static Brep[] extrude(ICurve curve, Region r, double tol, bool capped, sweepMethodType sweepType)

		/// <summary>
		/// Clones the region's contours, with the first as the outer contour and the rest as holes,
		/// and colours the outer clone like the region. When the path's start tangent makes a dot
		/// product below 1e-6 with the region normal, every clone is reversed. With normal (0,0,1),
		/// a tangent of (0,0,-1) gives -1 and reverses the contours, and a tangent of (1,0,0) gives
		/// 0 and reverses them too.
		/// </summary>
		internal static Brep[] extrude(ICurve curve, Region r, double tol, bool capped, sweepMethodType sweepType)
		{
			ICurve baseContour = (ICurve)((Entity)r.ContourList[0]).Clone();
			((Entity)baseContour).Color = r.Color;

			System.Collections.Generic.IList<ICurve> innerContours = null;
			if (r.ContourList.Count > 1)
			{
				innerContours = new List<ICurve>();
				for (int i = 1; i < r.ContourList.Count; i++)
					innerContours.Add((ICurve)((Entity)r.ContourList[i]).Clone());
			}

			if (Vector3D.Dot(r.Plane.AxisZ, curve.StartTangent) < 1e-6)
			{
				baseContour.Reverse();
				for (int i = 0; innerContours != null && i < innerContours.Count; i++)
					innerContours[i].Reverse();
			}

			return extrude(curve, baseContour, innerContours, tol, true, capped, sweepType);
		}


		/// <summary>Extrudes a closed contour along a curve.</summary>
		internal static Brep[] extrude(ICurve curve, ICurve baseContour, System.Collections.Generic.IList<ICurve> innerContours, double tol, bool invertContours, bool capped, sweepMethodType sweepType)
		{
			#region Move curve to set it as extrusion axis

			// The contours are handled in place here, before the copies below are cloned, so the
			// copies carry whatever these calls change.
			UtilityEx.wbs(baseContour, curve, tol, invertContours, true);

			if (innerContours != null)
			{
				foreach (ICurve innerContour in innerContours)
					UtilityEx.wbs(innerContour, curve, tol, invertContours, true);
			}
			#endregion

			#region Break curve
			ICurve[] subcurves;
			UtilityEx.wbc(curve, tol, true, out subcurves, false);
			#endregion

			ICurve[] innerContoursCopy;
			// The per-subcurve calls further down change these copies step by step. baseContour
			// itself is read again only for its colour.
			ICurve baseContourCopy = (ICurve)((Entity)baseContour).Clone();
			innerContoursCopy = null;
			if (innerContours != null)
			{
				innerContoursCopy = new ICurve[innerContours.Count];
				for (int i = 0; i < innerContours.Count; i++)
					innerContoursCopy[i] = (ICurve)((Entity)innerContours[i]).Clone();
			}

			List<Brep> ret = new List<Brep>();

			List<ICurve> subsubcurveList = new List<ICurve>();
			bool thereIsConnected = false;

			Plane prevPlane = null;

			// When capped, subcurves whose end and start tangents coincide are gathered into one
			// run before building. For example, take L1, A1, L2 where only the L1 to A1 joint is
			// tangent. At i = 0, L1 is stored and the loop continues. At i = 1, A1 is added and
			// the run becomes CompositeCurve(L1, A1). At i = 2, the list is cleared and L2 is
			// built on its own.
			for (int i = 0; i < subcurves.Length; i++)
			{
				ICurve subcurve = subcurves[i];
				ICurve nextSubcurve;

				ICurve subsubcurve = subcurve;
				if (capped)
				{
					if (!thereIsConnected)
						subsubcurveList.Clear();

					int index = (i < subcurves.Length - 1) ? i + 1 : -1;

					bool nextIsTangent = index != -1 && Vector3D.AreCoincident(subcurve.EndTangent, subcurves[index].StartTangent);

					if (subsubcurveList.Count == 0 || nextIsTangent || thereIsConnected)
					{
						subsubcurveList.Add(subcurve);
						thereIsConnected = nextIsTangent;
					}

					if (nextIsTangent)
						continue;

					if (subsubcurveList.Count > 1)
						subsubcurve = new CompositeCurve(subsubcurveList);
				}

				Brep[] brepExtrusions = null;
				// A Line or Arc is reached only when the run is a single subcurve, or when not
				// capped. In that case subsubcurve is the subcurve itself.
				if (subsubcurve is Line)
					brepExtrusions = new Brep[] { extrudeLine(subcurves, i, baseContourCopy, innerContoursCopy, tol, invertContours, curve.IsClosed, capped) };
				else if (subsubcurve is Arc)
				{
					if (capped)
						brepExtrusions = extrudeArc(subcurves, i, baseContourCopy, innerContoursCopy, tol, invertContours, curve.IsClosed, capped);
					else
						brepExtrusions = extrudeArcConvertTo3NurbsAndExtrude(subcurves, i, baseContourCopy, innerContoursCopy, tol / 10.0, invertContours, curve.IsClosed, capped);
				}
				else
				{
					// This is the index of the first subcurve in the run. For a run of two pieces
					// ending at i = 1, it is 0.
					int bigIndex = i - (subsubcurve.GetIndividualCurves().Length - 1);
					brepExtrusions = new Brep[] { extrudeSubcurve(subcurves, bigIndex, subsubcurve, baseContourCopy, innerContoursCopy, tol, invertContours, capped, sweepType) };
				}

				#region Fill trims for base contour
				// Every piece of the run advances the contour copies together with its successor:
				// the next piece in the run, otherwise the next subcurve, otherwise null.
				// prevPlane carries over between calls and across subcurves. Holes are advanced
				// before the outer contour.
				if (subsubcurve is CompositeCurve)
				{
					CompositeCurve subsubcurve3 = (CompositeCurve)subsubcurve;
					for (int j = 0; j < subsubcurve3.CurveList.Count; j++)
					{
						ICurve nextSubsubcurve = null;
						if (j + 1 < subsubcurve3.CurveList.Count)
							nextSubsubcurve = subsubcurve3.CurveList[j + 1];
						else
						{
							if (i + 1 < subcurves.Length)
								nextSubsubcurve = subcurves[i + 1];
						}

						if (innerContoursCopy != null)
						{
							for (int k = 0; k < innerContoursCopy.Length; k++)
								UtilityEx.wba(innerContoursCopy[k], subsubcurve3.CurveList[j], nextSubsubcurve, ref prevPlane, sweepType, false);
						}

						UtilityEx.wba(baseContourCopy, subsubcurve3.CurveList[j], nextSubsubcurve, ref prevPlane, sweepType, true);
					}
				}
				else
				{
					nextSubcurve = null;
					if (i + 1 < subcurves.Length)
						nextSubcurve = subcurves[i + 1];

					if (innerContoursCopy != null)
					{
						for (int k = 0; k < innerContoursCopy.Length; k++)
							UtilityEx.wba(innerContoursCopy[k], subcurve, nextSubcurve, ref prevPlane, sweepType, false);
					}

					UtilityEx.wba(baseContourCopy, subcurve, nextSubcurve, ref prevPlane, sweepType, true);
				}


				#endregion

				if (brepExtrusions != null && brepExtrusions.Length != 0)
				{
					// A failed first piece aborts the whole extrusion with null.
					if (brepExtrusions[0] == null)
						return null;

					brepExtrusions[0].Color = ((Entity)baseContour).Color;
					brepExtrusions[0].ColorMethod = colorMethodType.byEntity;

					if (brepExtrusions.Length > 1)
					{
						brepExtrusions[1].Color = ((Entity)baseContour).Color;
						brepExtrusions[1].ColorMethod = colorMethodType.byEntity;
					}

					if (ret.Count == 0)
					{
						ret.AddRange(brepExtrusions);
					}
					else
					{
						// When capped, each new piece is merged into the last brep so the result
						// stays a single solid, and a failed merge returns null. Uncapped pieces
						// are simply appended.
						if (capped)
						{
							Brep mixedBrep = AddSurface(ret[ret.Count - 1], brepExtrusions[0]);

							if (mixedBrep != null)
								ret[ret.Count - 1] = mixedBrep;
							else
								return null;
						}
						else
							ret.AddRange(brepExtrusions);
					}
				}
			}
			return ret.ToArray();
		}

		#endregion

		#region internal static Brep sweep(ICurve curve, ICurve baseContour, IList<ICurve> innerContours, double tol, bool invertContours, sweepMethodType sweepType, bool closed)

		/// <summary>
		/// Builds the brep directly from sweepSubcurve pieces. The running vertex and edge counts
		/// are passed as offsets so that new indices continue the shared numbering. Loop slot 0
		/// holds the outer contour and slot j + 1 holds inner contour j. innerloops take the
		/// aligned edges of the first subcurve, and loops take the inverted edges of the last one.
		/// </summary>
		internal static Brep sweep(ICurve curve, ICurve baseContour, System.Collections.Generic.IList<ICurve> innerContours, double tol, bool invertContours, sweepMethodType sweepType, bool closed)
		{
			List<Point3D> newVertices;
			List<Edge> newEdges;

			ICurve[] subcurves;

			UtilityEx.wbc(curve, tol, true, out subcurves, closed);

			ICurve baseContourCopy = (ICurve)((Entity)baseContour).Clone();

			List<ICurve> innerContoursCopy = new List<ICurve>();

			if (innerContours != null)
			{
				foreach (ICurve innerContour in innerContours)
					innerContoursCopy.Add((ICurve)((Entity)innerContour).Clone());
			}

			// Caps are added only for an open path with invertContours set.
			bool weHaveSolidCap = !curve.IsClosed && invertContours;


			newVertices = new List<Point3D>();
			newEdges = new List<Edge>();

			List<Face> newFaces = new List<Face>();
			List<Face[]> newInners = new List<Face[]>();

			Loop[] loops = new Loop[innerContoursCopy.Count + 1];
			Loop[] innerloops = new Loop[innerContoursCopy.Count + 1];

			// This planarity tolerance is 0.1% of the outer contour's box diagonal. A diagonal of
			// 50 gives 0.05.
			double tol2 = Surface.XXSurfsBoundingBox(new ICurve[] { baseContourCopy }).Diagonal * 0.001;

			Plane basePlane;
			baseContourCopy.IsPlanar(tol2, out basePlane);

			#region Add non-closed surfaces
			for (int i = 0; i < subcurves.Length; i++)
			{
				Point3D[] newVerticesArray;
				Edge[] newEdgesArray;
				Face[] newFacesArray;
				OrientedEdge[] loopEdgesAlligned, loopEdgesInverted;

				sweepSubcurve(subcurves, i, baseContourCopy, tol, newVertices.Count, newEdges.Count, sweepType, out newVerticesArray,
					out newEdgesArray, out newFacesArray, out loopEdgesAlligned, out loopEdgesInverted);

				// sweepSubcurve can leave null slots in its arrays, so only real vertices and
				// edges are kept. This keeps the counts used as offsets correct.
				newVertices.AddRange(newVerticesArray.Where(pt => pt != null));
				newEdges.AddRange(newEdgesArray.Where(edge => edge != null));
				newFaces.AddRange(newFacesArray);

				if (i == 0)
				{
					innerloops[0] = new Loop(loopEdgesAlligned, false);
				}
				if (i == subcurves.Length - 1)
				{
					loops[0] = new Loop(loopEdgesInverted);
				}
			}

			// For a closed path, the seam between the last and first pieces is closed using the
			// final vertex and edge counts.
			if (curve.IsClosed)
			{
				Face[] faces = newFaces.ToArray();
				closeSweep(newVertices.Count, newEdges.Count, ref newEdges, ref faces);
			}
			#endregion

			#region Add closed surfaces
			int innerFacesIndexBegin;
			// Every hole contour is swept over all subcurves. On a closed path its faces are kept
			// as separate groups in newInners and closed from innerFacesIndexBegin onward; on an
			// open path they join the outer faces.
			for (int j = 0; j < innerContoursCopy.Count; j++)
			{
				innerFacesIndexBegin = newInners.Count;
				for (int i = 0; i < subcurves.Length; i++)
				{
					Point3D[] newVerticesArray;
					Edge[] newEdgesArray;
					Face[] newFacesArray;
					OrientedEdge[] loopEdgesAlligned, loopEdgesInverted;

					//add closed surfaces
					sweepSubcurve(subcurves, i, innerContoursCopy[j], tol,
						newVertices.Count, newEdges.Count, sweepType,
						out newVerticesArray, out newEdgesArray, out newFacesArray,
						out loopEdgesAlligned, out loopEdgesInverted);

					newVertices.AddRange(newVerticesArray.Where(pt => pt != null));
					newEdges.AddRange(newEdgesArray.Where(edge => edge != null));

					if (curve.IsClosed)
						newInners.Add(newFacesArray);
					else
						newFaces.AddRange(newFacesArray);

					#region filling lists of loops for brep
					if (i == 0)
					{
						innerloops[j + 1] = new Loop(loopEdgesAlligned, false);
					}

					if (i == subcurves.Length - 1)
					{
						loops[j + 1] = new Loop(loopEdgesInverted);
					}
					#endregion
				}

				if (curve.IsClosed)
				{
					for (int k = innerFacesIndexBegin; k < newInners.Count; k++)
					{
						Face[] faces = newInners[k];
						closeSweep(newVertices.Count, newEdges.Count, ref newEdges, ref faces);
					}
				}
			}
			#endregion


			#region Make solid caps
			if (weHaveSolidCap)
			{
				Plane cutPlane;
				baseContourCopy.IsPlanar(tol2, out cutPlane);

				// Cap face indices follow the swept faces: newFaces.Count for the first cap and
				// that count plus one for the second.
				PlanarSurf untrimmedCapA = new PlanarSurf
					((Point3D)((Point2D)newVertices[0]).Clone(), basePlane.AxisZ, basePlane.AxisX, newFaces.Count);
				PlanarSurf untrimmedCapB = new PlanarSurf
					((Point3D)((Point2D)baseContourCopy.StartPoint).Clone(), cutPlane.AxisZ, cutPlane.AxisX, newFaces.Count + 1);

				AddCap(newFaces, newEdges, untrimmedCapA, untrimmedCapB, innerloops, loops, false);
			}
			#endregion

			return new Brep(newVertices.ToArray(), newEdges.ToArray(), newFaces.ToArray(), newInners.ToArray(), false, tol);
		}
		#endregion

		#region private static Brep[] extrudeArc(ICurve[] subcurves, int subcurveIndex, ICurve baseContour, IList<ICurve> innerContours, double tol, bool invertContours, bool closed, bool capped)

		/// <summary>
		/// Splits an arc segment when neighbouring geometry produces cut planes. With no cuts, the
		/// whole arc is revolved and returned as a single brep. Otherwise the arc is split at its
		/// domain midpoint into a half toward the low end and a half toward the high end. Each half
		/// is swept along its arc plus the cut line, or revolved where its side has no cut, and
		/// both halves are merged with AddSurface after their caps pass checkCap.
		/// </summary>
		static Brep[] extrudeArc(ICurve[] subcurves, int subcurveIndex, ICurve baseContour, System.Collections.Generic.IList<ICurve> innerContours, double tol, bool invertContours, bool closed, bool capped)
		{
			Arc subcurve = (Arc)subcurves[subcurveIndex];
			Plane[] cut = new Plane[2];

			Brep part0Brep = null;
			Brep part1Brep;

			// Half of this distance is the size handed to the split helper that returns the side
			// lines and cut planes.
			double distBaseContour = UtilityEx.wbb(baseContour);

			Line linesLeft, linesRight;
			ICurve baseContourTmp;
			IList<ICurve> innerContoursTmp;
			UtilityEx.wbg(subcurves, subcurveIndex, baseContour, innerContours, distBaseContour / 2.0, out linesLeft, out linesRight, out cut[0], out cut[1], out baseContourTmp, out innerContoursTmp,
								  closed);
			ICurve extrCurve = new CompositeCurve(subcurve);

			// Neither cut plane is present, so fresh contour clones are revolved through the full
			// arc angle. The result is returned after the first cap check.
			if (cut[0] == null && cut[1] == null)
			{
				baseContourTmp = (ICurve)((Entity)baseContour).Clone();

				if (innerContours != null)
				{
					innerContoursTmp = new ICurve[innerContours.Count];
					for (int i = 0; i < innerContours.Count; i++)
						innerContoursTmp[i] = (ICurve)((Entity)innerContours[i]).Clone();
				}
				else
					innerContoursTmp = innerContours;

				part0Brep = revolve(baseContourTmp, innerContoursTmp, 0, subcurve.AngleInRadians, subcurve.Plane.AxisZ, subcurve.Center, capped || invertContours, tol);

				//flip normal by sure
				part0Brep.FlipNormal();
			}
			else
			{
				// The contours are re-placed using half the arc angle, so both halves start from
				// the midpoint section.
				UtilityEx.wbe(baseContour, innerContours, subcurve.AngleInRadians / 2.0, subcurve,
			out baseContourTmp, out innerContoursTmp);

				Plane leftSubcurvePlane = subcurve.Plane;
				Point3D leftSubcurveCenter = subcurve.Center;
				double leftSubcurveRadius = subcurve.Radius;
				Interval leftSubcurveDomain = subcurve.Domain;

				Arc leftSubcurve = new Arc(leftSubcurvePlane, leftSubcurveCenter, leftSubcurveRadius, leftSubcurveDomain.Mid, leftSubcurveDomain.Low);

				extrCurve = new CompositeCurve(leftSubcurve);

				#region create first cut
				linesLeft.Reverse();
				if (cut[0] != null)
					((CompositeCurve)extrCurve).CurveList.Add(linesLeft);
				#endregion

				#region extrude first part
				if (((CompositeCurve)extrCurve).CurveList.Count > 1)
				{
					// A half that has a cut line is swept along the surface curve made from the
					// arc plus that line, rather than revolved.
					extrCurve = Surface.GetSurfaceFromCurve(new List<ICurve>() { extrCurve })[0];
					part0Brep = sweep(extrCurve, baseContourTmp, innerContoursTmp, tol, true, sweepMethodType.RotationMinimizingFrames, true);

					//flip normal by sure
					part0Brep.FlipNormal();
				}
				else
				{
					part0Brep = revolve(baseContourTmp, innerContoursTmp, 0, leftSubcurve.AngleInRadians, leftSubcurve.Plane.AxisZ, leftSubcurve.Center, true, tol);
				}
				#endregion
			}

			#region check first cap of first part
			bool secondTest = checkCap(part0Brep, new Plane[] { cut[0], null }, capped || invertContours);
			#endregion

			if (cut[0] == null && cut[1] == null)
				return new Brep[] { part0Brep };

			#region create second cut
			Plane leftSubcurvePlane2 = subcurve.Plane;
			Point3D leftSubcurveCenter2 = subcurve.Center;
			double leftSubcurveRadius2 = subcurve.Radius;
			Interval leftSubcurveDomain2 = subcurve.Domain;
			Arc leftSubcurve2 = new Arc(leftSubcurvePlane2, leftSubcurveCenter2, leftSubcurveRadius2, leftSubcurveDomain2.Mid, leftSubcurveDomain2.High);

			ICurve extrCurve2 = new CompositeCurve(leftSubcurve2);

			if (cut[1] != null)
			{
				((CompositeCurve)extrCurve2).CurveList.Add(linesRight);

				extrCurve2 = Surface.GetSurfaceFromCurve(new List<ICurve>() { extrCurve2 })[0];
				part1Brep = sweep(extrCurve2, baseContourTmp, innerContoursTmp, tol, true, sweepMethodType.RotationMinimizingFrames, true);
			}
			else
			{
				part1Brep = revolve(baseContourTmp, innerContoursTmp, 0, leftSubcurve2.AngleInRadians, leftSubcurve2.Plane.AxisZ, leftSubcurve2.Center, true, tol);

				part1Brep.FlipNormal();
			}

			#endregion

			// Without a right cut and without inverted contours, the last face of the second half
			// is dropped. Every edge's Parents is cleared first, so edge-to-face links do not
			// point past the shortened face array.
			if ((cut[1] == null) && (invertContours == false))
			{
				//we need to remove last cap from part1Brep;
				Face[] ff = part1Brep.Faces;
				foreach (Edge e in part1Brep.Edges)
					e.Parents = null;

				Array.Resize<Face>(ref ff, ff.Length - 1);
				part1Brep.Faces = ff;
			}

			#region automatic fix

			bool firstTest = checkCap(part1Brep, new Plane[] { null, cut[1] }, capped || invertContours);

			#endregion

			{
				bool finalBrepValidationTest1 = firstTest && secondTest;
				{
					Brep finalBrep = null;
					// The halves are merged only if both cap checks pass. An uncapped failure
					// returns both halves separately. A capped failure returns a single null
					// element, which makes extrude return null.
					if (part1Brep != null)
					{
						if (finalBrepValidationTest1)
							finalBrep = AddSurface(part0Brep, part1Brep);

						if (finalBrep == null && capped == false)
							return new Brep[] { part0Brep, part1Brep };
					}

					return new Brep[] { finalBrep };
				}
			}
		}

		/// <summary>
		/// Same split-and-merge scheme as extrudeArc, but both parts are always revolved. When no
		/// top arc comes back, the bottom part alone is flipped and returned. capped2 forces caps
		/// on the revolved parts whenever a top arc exists, so that both parts can be trimmed and
		/// joined.
		/// </summary>
		static Brep[] extrudeArcConvertTo3NurbsAndExtrude(ICurve[] subcurves, int subcurveIndex, ICurve baseContour, IList<ICurve> innerContours, double tol, bool invertContours, bool closed, bool capped)
		{
			Plane[] cut = new Plane[2];

			Brep part1Brep, part2Brep;

			Arc bottomArc;
			Arc topArc;
			ICurve baseContourTmp;
			IList<ICurve> innerContoursTmp;
			UtilityEx.wbd(subcurves, subcurveIndex, baseContour, innerContours, tol, out bottomArc, out topArc, out cut[0], out cut[1], out baseContourTmp, out innerContoursTmp,
								  closed, false);

			var capped2 = topArc != null || capped || invertContours;

			part1Brep = revolve(baseContourTmp, innerContoursTmp, 0, bottomArc.AngleInRadians, bottomArc.Plane.AxisZ, bottomArc.Center, capped2, tol);

			bool secondTest = checkCap(part1Brep, new Plane[] { cut[0], topArc == null ? cut[1] : null }, capped || invertContours);

			if (topArc == null)
			{
				part1Brep.FlipNormal();
				return new Brep[] { part1Brep };
			}

			// The bottom part loses its last face only when there is no first cut and the contours
			// are not inverted. Edge Parents are cleared before the array is shortened.
			if ((invertContours == false) && (cut[0] == null))
			{
				//we need to remove last cap from part1Brep;
				Face[] ff = part1Brep.Faces;
				foreach (Edge e in part1Brep.Edges)
					e.Parents = null;

				Array.Resize<Face>(ref ff, ff.Length - 1);
				part1Brep.Faces = ff;
			}

			part2Brep = revolve(baseContourTmp, innerContoursTmp, 0, topArc.AngleInRadians, topArc.Plane.AxisZ, topArc.Center, capped2, tol);
			part2Brep.FlipNormal();

			if ((invertContours == false) && (cut[1] == null))
			{
				//we need to remove last cap from part2Brep;
				Face[] ff = part2Brep.Faces;
				foreach (Edge e in part2Brep.Edges)
					e.Parents = null;

				Array.Resize<Face>(ref ff, ff.Length - 1);
				part2Brep.Faces = ff;
			}

			// Merging follows the same rules as extrudeArc: both cap checks must pass, an uncapped
			// merge failure returns both parts, and otherwise a single element is returned, which
			// may be null.
			bool firstTest = checkCap(part2Brep, new Plane[] { null, cut[1] }, capped || invertContours);

			{
				Brep finalBrep = null;
				{
					if (part2Brep != null)
					{
						var finalBrepValidationTest1 = firstTest && secondTest;

						if (finalBrepValidationTest1)
							finalBrep = AddSurface(part1Brep, part2Brep);

						if (finalBrep == null && capped == false)
							return new Brep[] { part1Brep, part2Brep };
					}

					return new Brep[] { finalBrep };
				}
			}
		}
		#endregion
	}
}
