/*
 * Intersects a Brep with a projection surface, or with a ruled surface built from a plane, and
 * returns the resulting curves joined into chains. The work is done in a frame shifted by minus
 * the Brep's bounding-box minimum. computeInitialPoints walks the Brep edges to collect seed
 * points for each face box. The main method then either intersects each box surface directly or
 * marches from its seeds in parallel. The results are shifted back, duplicates are removed and the
 * pieces are connected. processInitialPoints classifies and connects seeds on one face,
 * initialPointsInternal pairs a seed with a matching one on the neighbouring face, and touch and
 * isCoaxialCircle are standalone geometric tests.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using System.Threading.Tasks;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, IFaceSelectable
	{
		/// <summary>
		/// Returns the connected intersection curves, or an empty array when the boxes and hulls do
		/// not meet or no face box yields seed points. brepCurves and projectionCurves receive the
		/// matching trim curves only when both lists have the same length after duplicate removal;
		/// otherwise they stay empty. With projectSingleCurve false, each face box first tries a
		/// direct surface intersection before falling back to marching.
		/// </summary>
		private ICurve[] projectionIntersection(Surface projection, Plane projectionPlane, bool projectSingleCurve, out ICurve[] brepCurves, out ICurve[] projectionCurves)
		{
			projectionCurves = new ICurve[0];
			brepCurves = projectionCurves;
			#region Rebuilding vertices along edges
			Rebuild (0d, true);
			#endregion

			Point3D mini;
			Point3D maxi;

			// The cached box is used unless the regen mode is RegenAndCompile, in which case the
			// box is recomputed from the control points.
			if (cachedBoxMin != null && regenMode != regenType.RegenAndCompile)
			{
				mini = cachedBoxMin;
				maxi = cachedBoxMax;
			}
			else
			{
				ControlBoundingBox(out mini, out maxi);
			}

			#region Dealing with given projection

			Surface projectionOnXy;
			if (projection == null)
			{
				// With no projection surface given, the cutter is a ruled surface spanned by the
				// plane over the Brep box, so it covers the whole Brep.
				projectionOnXy = Surface.RuledSurface(projectionPlane, mini, maxi);
			}
			else
			{
				projectionOnXy = projection;
			}

			// adjustProjection takes the plane by ref, so projectionPlane may be replaced here
			// before it is cloned below.
			adjustProjection(projectionOnXy, ref projectionPlane);

			// Later steps translate and convert projTrans, so a clone is used to leave the
			// caller's surface unchanged.
			Surface projTrans = (Surface)projectionOnXy.Clone();
			projTrans.CopyDataFrom(projectionOnXy);

			Surface.ConversionData conversion = default(Surface.ConversionData);
			// projTrans is replaced by the converted result; all later intersection calls use this
			// form.
			Surface.ConvertForIntersection(projTrans, out conversion.First, out conversion.Second, out conversion.Result);
			projTrans = conversion.Result;

			Point3D projMin;
			Point3D projMax;
			// These projection bounds are taken before the translation, so they are in the same
			// world frame as mini and maxi for the overlap test below.
			projTrans.ControlBoundingBox(out projMin, out projMax);

			// we need this below to build the planar surfaces on each face box
			// so we copy by value not by reference
			Plane projectionPlaneTranslated = projectionPlane == null ? null : (Plane)projectionPlane.Clone();

			// Every later computation subtracts this vector so the Brep box minimum sits at the
			// origin. For example, a box from (10,20,0) to (15,25,5) becomes (0,0,0) to (5,5,5).
			// The results are shifted back by +movement at the end.
			Vector3D movement = new Vector3D(mini.X, mini.Y, mini.Z);

			if (projectionPlaneTranslated != null)
				projectionPlaneTranslated.TransformBy(new Translation(-1 * movement));

			Surface.TranslateSurface(projTrans, -1 * movement);

			#endregion

			// The result is indexed as [shell][face][box], and the FaceBox keys below use the same
			// three indices.
			Surface[][][] boxTransformations = getBoundingBoxTransformations(movement, true);

			UpdateConvexHull();
			projTrans.UpdateConvexHull();

			// Check if projection overlap the Brep
			if (!UtilityEx.DoOverlapOrTouch((Point2D)mini, (Point2D)maxi, (Point2D)projMin, (Point2D)projMax) &&
				!UtilityEx.DoOverlapOrTouch(ConvexHull, projTrans.ConvexHull))
			{
				return new ICurve[0];
			}

			Dictionary<FaceBox, List<Point3D>> initialPointsDictionary;

			// The bounds are recomputed after the translation, so projMin and projMax are in the
			// shifted frame from here on.
			projTrans.ControlBoundingBox(out projMin, out projMax);
			computeInitialPoints(projTrans, null, -1, boxTransformations, movement, out initialPointsDictionary, true);

			// initialPointsDictionary is a dictionary of <face box, list of points>
			KeyValuePair<FaceBox, List<Point3D>>[] initialPointsArray = initialPointsDictionary.ToArray();
			// There is one entry for each face box that received at least one seed point. Every
			// per-face array below is indexed the same way.
			int numberOfFacesForIntersection = initialPointsArray.Length;

			if (numberOfFacesForIntersection == 0)
				return new ICurve[0];

			List<ICurve>[] edgeCurves = new List<ICurve>[numberOfFacesForIntersection];
			List<ICurve>[] brepTrimCurves = new List<ICurve>[numberOfFacesForIntersection];
			List<ICurve>[] projTrimCurves = new List<ICurve>[numberOfFacesForIntersection];

			bool[] intersected = new bool[numberOfFacesForIntersection];

			for (int i = 0; i < initialPointsArray.Length; i++)
			{
				KeyValuePair<FaceBox, List<Point3D>> pair = initialPointsArray[i];

				List<Point3D> facePoints = pair.Value;

				FaceBox key = pair.Key;
				// The surface of this face box, already in the shifted frame.
				Surface srf = boxTransformations[key.shellId][key.faceId][key.boxId];

				Point3D knowledgePoint1;
				Point3D knowledgePoint2;

				srf.ControlBoundingBox(out knowledgePoint1, out knowledgePoint2);

				edgeCurves[i] = new List<ICurve>();
				brepTrimCurves[i] = new List<ICurve>();
				projTrimCurves[i] = new List<ICurve>();

				intersected[i] = true;

				if (!projectSingleCurve)
				{
					ICurve[] v = new ICurve[0];
					ICurve[] w = new ICurve[0];

					Surface cutter;
					// When only a plane was given, a fresh ruled surface is built just over this
					// box's extent, instead of the large surface covering the whole Brep.
					if (projection == null && projectionPlaneTranslated != null)
						cutter = Surface.RuledSurface(projectionPlaneTranslated, knowledgePoint1, knowledgePoint2);
					else
						cutter = projTrans;

					Point3D cutterMin, cutterMax;
					cutter.ControlBoundingBox(out cutterMin, out cutterMax);
					Point3D commonMin, commonMax;
					Utility.IntersectionBox(knowledgePoint1, knowledgePoint2, cutterMin, cutterMax, out commonMin, out commonMax);
					// The tolerance is the common box diagonal times 1e-6. For example, a 3 by 4
					// by 0 overlap gives a diagonal of 5 and a tolerance of 5e-6.
					double tolerance = new Size3D(commonMin, commonMax).Diagonal * 0.000001;

					// The argument order, the bool flag and the order of the out parameters are
					// swapped between branches so that v always receives the Brep-side trims and w
					// the projection-side trims. When neither surface is planar, v and w stay
					// empty and intersected keeps its value.
					if (cutter is PlanarSurface)
					{
						intersected[i] = Surface.Intersect(srf, cutter, projectionPlaneTranslated, false, tolerance, out v, out w);
					}
					else if (srf is PlanarSurface)
					{
						intersected[i] = Surface.Intersect(cutter, srf, ((PlanarSurface)srf).Plane, true, tolerance, out w, out v);
					}

					PlanarSurface brepPlane = null;
					PlanarSurface projectPlane = null;
					bool b1 = false;
					bool b2 = false;

					Transformation brepTrasn = null;
					Transformation projTrasn = null;

					if (intersected[i])
					{
						// Tabulated surfaces are replaced by a planar surface plus a
						// transformation. Curves found on that plane are then mapped back with the
						// inverted transformation inside the loop.
						b1 = srf is TabulatedSurface && srf.SplitTabulatedSurfaceForIntersection(out brepPlane, out brepTrasn);
						b2 = projTrans is TabulatedSurface && projTrans.SplitTabulatedSurfaceForIntersection(out projectPlane, out projTrasn);
					}

					if (b1 && b2)
					{
						intersected[i] = Surface.Intersect(projectPlane, brepPlane, brepPlane.Plane, true, tolerance, out w, out v);
					}
					else if (b1)
					{
						intersected[i] = Surface.Intersect(projTrans, brepPlane, brepPlane.Plane, true, tolerance, out w, out v);
					}
					else if (b2)
					{
						intersected[i] = Surface.Intersect(srf, projectPlane, projectPlane.Plane, false, tolerance, out v, out w);
					}

					// Any direct result makes this face box complete: its curves are stored, and
					// intersected is cleared so the marching pass below and the parallel loop skip
					// it.
					if (v.Length > 0)
					{
						if (brepTrasn != null)
							brepTrasn.Invert();
						if (projTrasn != null)
							projTrasn.Invert();

						for (int j = 0; j < v.Length; j++)
						{

							TrimCurve curve = (TrimCurve)v[j];
							TrimCurve curveOnPs = (TrimCurve)w[j];
							// The 3D edge of the Brep-side trim is taken before any
							// transformation; this object is what goes into edgeCurves.
							ICurve nurbsCrv = curve.Edge;

							if (curve != null && curveOnPs != null)
							{

								if (brepTrasn != null)
								{
									// Invert changes the transformation in place, so it is
									// inverted once before the loop and reused for every curve.
									curve.TransformBy(brepTrasn);
								}

								if (srf.UnderlyingSurface() is Surface)
								{
									curve.originalSurface = (Surface)srf.UnderlyingSurface();
								}
								else
								{
									curve.originalSurface = srf;
								}

								if (projTrasn != null)
								{
									curveOnPs.TransformBy(projTrasn);
								}

								if (projTrans.UnderlyingSurface() is Surface)
								{
									curveOnPs.originalSurface = (Surface)projTrans.UnderlyingSurface();
								}
								else
								{
									curveOnPs.originalSurface = projTrans;
								}

								curve.FaceInfo = key;

								// Both trims get identical endpoint records: the 3D point from the
								// edge, then the Brep parameter pair, then the projection
								// parameter pair. Later steps can then pair the two sides by their
								// ends.
								curve.startIp = new InitialPoint(nurbsCrv.StartPoint.X,
																	nurbsCrv.StartPoint.Y,
																	nurbsCrv.StartPoint.Z,
																   curve.StartPoint.X,
																   curve.StartPoint.Y,
																   curveOnPs.StartPoint.X,
																   curveOnPs.StartPoint.Y);
								curve.endIp = new InitialPoint(nurbsCrv.EndPoint.X,
																	nurbsCrv.EndPoint.Y,
																	nurbsCrv.EndPoint.Z,
																	curve.EndPoint.X,
																	curve.EndPoint.Y,
																	curveOnPs.EndPoint.X,
																	curveOnPs.EndPoint.Y);

								curveOnPs.startIp = new InitialPoint(nurbsCrv.StartPoint.X,
																	nurbsCrv.StartPoint.Y,
																	nurbsCrv.StartPoint.Z,
																	curve.StartPoint.X,
																	curve.StartPoint.Y,
																	curveOnPs.StartPoint.X,
																	curveOnPs.StartPoint.Y);

								curveOnPs.endIp = new InitialPoint(nurbsCrv.EndPoint.X,
																	nurbsCrv.EndPoint.Y,
																	nurbsCrv.EndPoint.Z,
																	curve.EndPoint.X,
																	curve.EndPoint.Y,
																	curveOnPs.EndPoint.X,
																	curveOnPs.EndPoint.Y);

								findSurfaceInSurfacePosition(srf, key.faceId, -1, curve, curveOnPs);

								edgeCurves[i].Add(nurbsCrv);
								brepTrimCurves[i].Add(curve);
								projTrimCurves[i].Add(curveOnPs);
							}

						}
						intersected[i] = false;
						continue;
					}

				}

				// Marching path. It is reached when direct intersection was skipped
				// (projectSingleCurve) or returned true without producing curves.
				if (intersected[i])
				{
					Point3D bPoint3, bPoint4;
					Utility.IntersectionBox(knowledgePoint1, knowledgePoint2, projMin, projMax, out bPoint3, out bPoint4);

					double faceTolerance = new Size3D(bPoint3, bPoint4).Diagonal;

					Face face = key.shellId == 0 ? _faces[key.faceId] : Inners[key.shellId - 1][key.faceId];

					Plane planeSurface = null;
					// A face's plane is tested only once. planeAlreadySet is set even when the
					// surface is not planar, so later calls reuse a null plane instead of
					// retesting.
					if (face.planeAlreadySet)
					{
						planeSurface = face.plane;
					}
					else
					{
						// The planarity tolerance is the overlap diagonal times 1e-9. A diagonal
						// of 10 gives 1e-8.
						if (srf.IsPlanar(faceTolerance * 1e-9, out planeSurface))
						{
							face.plane = planeSurface;
						}

						face.planeAlreadySet = true;
					}

					// This refines facePoints in place, and it may leave the list empty.
					Surface.IntersectUsingInitialPoints(srf, projTrans, planeSurface, _rebuildTol, facePoints, faceTolerance);

					if (facePoints.Count > 0)
					{
						#region processing initial points

						List<Point3D> initialPoints = new List<Point3D>();
						processInitialPoints(facePoints, srf, projTrans, faceTolerance, movement, initialPointsDictionary, false, ref initialPoints, key.faceId);

						#endregion

						// Update initial point on brep surface
						initialPointsArray[i] = new KeyValuePair<FaceBox, List<Point3D>>(pair.Key, initialPoints);
					}
				}
			}

			regenType restore = RegenMode;
			// The regen mode is forced to RegenAndCompile for the duration of the parallel
			// marching and restored right after it.
			RegenMode = regenType.RegenAndCompile;

			int[] startIndex;
			int[] endIndex;
			// Each worker k walks the indices from startIndex[k] up to, but not including,
			// endIndex[k], keeping its cursor in indices[k].
			int cpuCount = UtilityEx.GetCpuCount(numberOfFacesForIntersection, out startIndex, out endIndex);
			int[] indices = new int[cpuCount];

			Parallel.For(0, cpuCount, delegate(int k, ParallelLoopState state)
			{
				indices[k] = startIndex[k];
				while (indices[k] < endIndex[k])
				{
					int j = indices[k];

					if (intersected[j])
					{
						KeyValuePair<FaceBox, List<Point3D>> curveEntry = initialPointsArray[j];
						List<Point3D> points = curveEntry.Value;
						FaceBox faceIndex = curveEntry.Key;
						Surface box = boxTransformations[faceIndex.shellId][faceIndex.faceId][faceIndex.boxId];

						// Marching needs at least two seed points, so a face box with one or none
						// adds no curves here.
						if (points.Count > 1)
						{
							Point3D boxLow;
							Point3D boxHigh;

							box.ControlBoundingBox(out boxLow, out boxHigh);

							Point3D commonLow;
							Point3D commonHigh;
							Utility.IntersectionBox(boxLow, boxHigh, projMin, projMax, out commonLow, out commonHigh);

							// Unlike the 1e-6 tolerance of the direct path, the marching tolerance
							// here is the full common box diagonal.
							double tolerance = new Size3D(commonLow, commonHigh).Diagonal;

							List<PointTangent[]> tangents;
							double maxError;

							// Two planar surfaces are marched only when their planes are not
							// parallel within 1e-12; parallel planes produce no curves.
							if (box is PlanarSurface && projTrans is PlanarSurface)
							{
								Point3D planesPoint;
								Vector3D planesDirection;
								if (Plane.Intersection(((PlanarSurface)box).Plane, ((PlanarSurface)projTrans).Plane, 1e-12, out planesPoint, out planesDirection) != planeIntersectionType.Parallel)
								{
									// Curves are appended to brepTrimCurves[j] and
									// projTrimCurves[j] in pairs, so index c refers to matching
									// curves in both lists.
									Surface.IntersectFromInitialPoints(points, box, projTrans, movement, tolerance, _rebuildTol, brepTrimCurves[j], projTrimCurves[j], false, 0d, 0d, null, Surface.MarchingMode.Default, out tangents, out maxError);
								}
							}
							else
							{
								Surface.IntersectFromInitialPoints(points, box, projTrans, movement, tolerance, _rebuildTol, brepTrimCurves[j], projTrimCurves[j], false, 0d, 0d, null, Surface.MarchingMode.Default, out tangents, out maxError);
							}

							for (int c = 0; c < brepTrimCurves[j].Count; c++)
							{
								TrimCurve brepTrim = (TrimCurve)brepTrimCurves[j][c];
								TrimCurve projTrim = (TrimCurve)projTrimCurves[j][c];

								Curve xy = (Curve)brepTrim.Edge;

								brepTrim.FaceInfo = faceIndex;
								edgeCurves[j].Add(xy);

								InitialPoint iPoint1 = brepTrim.startIp;
								InitialPoint iPoint2 = brepTrim.endIp;

								// A curve whose two ends both lie on tangent edges is first marked
								// coplanar. It then takes the first opposite tangent type found on
								// a neighbouring face across any edge of this face's loops, and
								// the search stops at that first match.
								if (iPoint1.onTangentEdge && iPoint2.onTangentEdge)
								{
									Face currentFace = faceIndex.shellId == 0 ? _faces[faceIndex.faceId] : _inners[faceIndex.shellId - 1][faceIndex.faceId];

									projTrim.onTangentType = Face.tangentType.coplanar;

									bool found = false;
									for (int loop = 0; loop < currentFace.Loops.Length; loop++)
									{
										for (int seg = 0; seg < currentFace.Loops[loop].Segments.Length; seg++)
										{
											OrientedEdge segment = currentFace.Loops[loop].Segments[seg];
											Edge edge = _edges[segment.CurveIndex];

											for (int parent = 0; parent < edge.Parents.Length; parent++)
											{
												if (edge.Parents[parent] != faceIndex.faceId)
												{
													Face neighbourFace = faceIndex.shellId == 0 ? _faces[edge.Parents[parent]] : _inners[faceIndex.shellId - 1][edge.Parents[parent]];
													if (neighbourFace.tangentFacesType != null)
													{
														// Only the first entry of the neighbour's
														// tangentFacesType is checked.
														if (neighbourFace.tangentFacesType[0] == Face.tangentType.coplanarOpposite ||
															neighbourFace.tangentFacesType[0] == Face.tangentType.coincidentOpposite)
														{
															found = true;
															projTrim.onTangentType = neighbourFace.tangentFacesType[0];
															break;
														}
													}
												}
											}
											if (found)
												break;
										}
										if (found)
											break;
									}

									// This is the edge just added for this trim, so the tangent
									// classification is copied onto the returned curve as well.
									Curve lastCurve = (Curve)edgeCurves[j][edgeCurves[j].Count - 1];
									lastCurve.onTangentType = projTrim.onTangentType;
									lastCurve.onTangentFaces = projTrim.onTangentFaces;
								}
							}
						}
					}
					indices[k]++;
				}

				return;
			});
			RegenMode = restore;

			List<ICurve> curves = new List<ICurve>();
			List<ICurve> brepTrims = new List<ICurve>();
			List<ICurve> projTrims = new List<ICurve>();

			for (int oo = 0; oo < edgeCurves.Length; oo++)
			{
				if (edgeCurves[oo] != null)
				{

					for (int rur = 0; rur < edgeCurves[oo].Count; rur++)
					{

						// The entries of edgeCurves were taken from these trims' Edge objects.
						// Translating the Edges by +movement therefore moves the returned curves
						// back to world coordinates as well.
						Translation trnTry = new Translation(movement);

						curves.Add(edgeCurves[oo][rur]);

						if (brepTrimCurves[oo] != null && brepTrimCurves[oo].Count > 0)
						{
							// Index rur is valid in both trim lists because every edge curve was
							// added together with its pair of trims.
							TrimCurve brepTrm = (TrimCurve)brepTrimCurves[oo][rur];
							((Entity)brepTrm.Edge).TransformBy(trnTry);
							brepTrims.Add(brepTrm);

							TrimCurve projTrm = (TrimCurve)projTrimCurves[oo][rur];
							((Entity)projTrm.Edge).TransformBy(trnTry);
							projTrims.Add(projTrm);
						}

					}
				}
			}

			if (curves.Count > 0)
			{

				#region p. 1 Deleting equal trimming curves

				DeleteCurveDuplicates(ref curves, ref brepTrims, ref projTrims, _rebuildTol);

				#endregion

				if (brepTrims.Count == projTrims.Count)
				{
					brepCurves = brepTrims.ToArray();
					projectionCurves = projTrims.ToArray();
				}

				#region p.2 Connecting edges

				// Curves whose ends meet within _rebuildTol are grouped into chains. A
				// single-curve chain is returned as is. Longer chains are flattened into their
				// individual curves and wrapped in one CompositeCurve.
				List<List<ICurve>> chains = UtilityEx.ConnectEdges(curves, _rebuildTol, false, true);

				ICurve[] returnValue = new ICurve[chains.Count];

				for (int rur = 0; rur < chains.Count; rur++)
				{
					List<ICurve> listone = chains[rur];

					if (listone.Count == 1)
					{
						returnValue[rur] = listone[0];
					}
					else
					{
						List<ICurve> unfoldedCurves = new List<ICurve>();
						foreach (ICurve crv in listone)
						{
							foreach (ICurve crv2 in crv.GetIndividualCurves())
							{
								unfoldedCurves.Add(crv2);
							}
						}

						returnValue[rur] = new CompositeCurve(unfoldedCurves, false);
					}

				}

				return returnValue;

				#endregion
			}

			return new ICurve[0];
		}

		/// <summary>
		/// Returns false for a null curve. Otherwise it inverts the curve start point on both
		/// surfaces, takes the cross product of the two normals there, and returns true when its
		/// dot product with the start tangent is below 1e-9. For example, normals (0,0,1) and
		/// (1,0,0) give a cross of (0,1,0): a tangent of (0,1,0) gives 1 and the result is false,
		/// while a tangent of (1,0,0) gives 0 and the result is true. No absolute value is taken,
		/// so a negative dot product also yields true.
		/// </summary>
		private static bool touch(ICurve plan, Surface from, Surface to, double tolerance)
		{
			bool to_return = false;

			if (plan != null)
			{
				Point3D fakePoint;
				double u1;
				double v1;

				double u2;
				double v2;

				Vector3D depNormal;
				Vector3D depNormalPlan;

				fakePoint = plan.StartPoint;
				from.PointInversion(fakePoint, tolerance, out u1, out v1);
				to.PointInversion(fakePoint, tolerance, out u2, out v2);

				depNormal = from.Normal(u1, v1);
				depNormalPlan = to.Normal(u2, v2);

				Vector3D xprod = Vector3D.Cross(depNormal, depNormalPlan);
				xprod.Normalize();

				plan.StartTangent.Normalize();

				double angle = Vector3D.Dot(xprod,plan.StartTangent);

				to_return = angle < (1* Math.Pow(10, -9));
			}

			return to_return;
		}

		/// <summary>
		/// Runs every seed of one face box through the boundary and interception tests, collecting
		/// the resulting points in pointList. TryAndConnectCurves then builds the connected list
		/// written to result.
		/// </summary>
		private void processInitialPoints(List<Point3D> points, Surface surface, Surface projection, double tolerance, Vector3D movement, Dictionary<FaceBox, List<Point3D>> pointsDictionary, bool forceOwner, ref List<Point3D> result, int faceIndex)
		{
			List<Point3D> pointList = new List<Point3D>();

			for (int j = 0; j < points.Count; j++)
			{
				InitialPoint k = (InitialPoint)points[j];

				bool s = true;

				if (k.edgeIndex > -1)
				{
					Edge edge = Edges[k.edgeIndex];
					// s stays true for a seed not on an edge. For an edge seed, it is true only
					// when the edge has two parents that are the same face.
					s = edge.Parents.Length > 1 && edge.Parents[0] == edge.Parents[1];
				}

				// The cast to object makes this a reference comparison against the projection's
				// underlying surface, or against the projection itself when it has none.
				bool ownedByProjection = forceOwner || (object)k.startPointCurveOwner == (projection.UnderlyingSurface() ?? projection);

				if (!k.processed)
				{
					#region StartPoint part

					// The first visit to a seed decides whether it lies on a boundary, using touch
					// or current_touch depending on ownership. Later visits pass true for
					// onBoundary.
					bool onBoundary = ownedByProjection ?
						Surface.touch(k, surface, projection, tolerance) == Surface.touch_enum.onBoundary :
						Surface.current_touch(k, surface, projection, tolerance) == Surface.touch_enum.onBoundary;

					Surface.internalSurfaceInterceptionTouch(k, surface, projection, pointList, tolerance, ownedByProjection, onBoundary, s);
					k.processed = true;

					#endregion
				}
				else
				{
					Surface.internalSurfaceInterceptionTouch(k, surface, projection, pointList, tolerance, ownedByProjection, true, s);
				}

				Surface.setOnEdge(k, surface, true, tolerance);
				Surface.setOnEdge(k, projection, false, tolerance);

			}

			Surface.TryAndConnectCurves(surface, projection, tolerance, pointList, movement, true, ref result);
		}

		/// <summary>
		/// Looks on the neighbouring face for an unprocessed seed on the same edge and at the same
		/// spot as sadi. When one is found, it is marked processed and its parameter data is filled
		/// in through getPdata, from the first derivatives of both surfaces.
		/// </summary>
		private void initialPointsInternal(InitialPoint sadi, Point3D pisu, Surface surface, Dictionary<FaceBox, List<Point3D>> kl, bool isFirstFace, int cffId)
		{
			// need to be two parents
			if (Edges[sadi.edgeIndex].Parents.Length < 2)
				return;

			// Picks the parent face that is not cffId. For example, with parents {3,7}, cffId 3
			// gives 7 and cffId 7 gives 3. Any other cffId gives 3.
			int neighbourId = cffId == Edges[sadi.edgeIndex].Parents[0] ? Edges[sadi.edgeIndex].Parents[1] : Edges[sadi.edgeIndex].Parents[0];
			Point3D boxLow;
			Point3D boxHigh;

			if (sadi.owningSurface != null)
				sadi.owningSurface.ControlBoundingBox(out boxLow, out boxHigh);
			else
				surface.ControlBoundingBox(out boxLow, out boxHigh);

			Size3D bounding = new Size3D(boxLow, boxHigh);

			// The match distance is the owning surface box diagonal times 1e-9. A box diagonal of
			// 100 gives 1e-7.
			double disten = bounding.Diagonal * 0.000000001;
			bool esiste = false;
			InitialPoint found = null;

			foreach (KeyValuePair<FaceBox, List<Point3D>> kvp in kl)
			{
				// All keys with the neighbour's faceId are scanned, whatever their shell or box.
				// The break leaves only the inner loop, so a later matching box replaces the
				// earlier match.
				if (kvp.Key.faceId == neighbourId)
				{
					foreach (InitialPoint prop in kvp.Value)
					{

						if (prop.edgeIndex == sadi.edgeIndex && Point3D.Distance(prop, pisu) < disten && !prop.processed) // must not be an initial point already created and assigned to a surface
						{
							found = prop;
							esiste = true;
							break;
						}

					}
				}
			}

			if (esiste)
			{
				Surface ownerSurface = found.startPointCurveOwner;
				double ownerU, ownerV;
				ownerSurface.Project(sadi, out ownerU, out ownerV);
				found.processed = true;

				// Index [1,0] is the derivative in the first parameter and [0,1] in the second.
				// isFirstFace decides whether sadi's (u,v) or (s,t) pair is used, and on which
				// side of getPdata the owner's values go.
				Vector3D[,] evaluateOwner = ownerSurface.Evaluate(ownerU, ownerV, 1);
				Vector3D ht_owner = evaluateOwner[1,0];
				Vector3D hv_owner = evaluateOwner[0,1];
				if (isFirstFace)
				{
					Vector3D[,] evaluateNeighbour = surface.Evaluate(sadi.u, sadi.v, 1);
					Vector3D ht = evaluateNeighbour[1,0];
					Vector3D hv = evaluateNeighbour[0,1];
					Surface.getPdata(found, sadi.u, sadi.v, ownerU, ownerV, null, 1, sadi, ht, hv, ht_owner, hv_owner);
				}
				else
				{
					Vector3D[,] evaluateNeighbour = surface.Evaluate(sadi.s, sadi.t, 1);
					Vector3D ht = evaluateNeighbour[1,0];
					Vector3D hv = evaluateNeighbour[0,1];
					Surface.getPdata(found, ownerU, ownerV, sadi.s, sadi.t, null, 1, sadi, ht_owner, hv_owner, ht, hv);
				}

			}
		}

		/// <summary>
		/// Fills pointsDictionary with seed points where the Brep's edges cross surface, keyed by
		/// face box, for the first parent face and, if found, the second. Edges that cannot meet
		/// the surface are rejected by box, hull or coaxial-circle tests before the seed search.
		/// When tangent faces are involved, seeds at vertices or on the other face's edges are
		/// flagged onTangentEdge.
		/// </summary>
		private void computeInitialPoints(Surface surface, Brep other, int otherFaceIndex, Surface[][][] boxes, Vector3D movement, out Dictionary<FaceBox, List<Point3D>> pointsDictionary, bool projectionSide)
		{
			pointsDictionary = new Dictionary<FaceBox, List<Point3D>>();

			bool tangentCheck = false;
			Plane plane = null;

			Point3D surfaceMin, surfaceMax;
			surface.ControlBoundingBox(out surfaceMin, out surfaceMax);
			// The planarity tolerance is the surface box diagonal times 1e-9.
			double planarTolerance = new Size3D(surfaceMin, surfaceMax).Diagonal * 1e-09;

			if (otherFaceIndex > -1)
			{
				Face otherFace = other.Faces[otherFaceIndex];
				if (otherFace.planeAlreadySet && otherFace.plane != null)
				{
					// The cached plane is stored in world coordinates, so it is shifted by
					// -movement into the working frame. A newly found plane is shifted by
					// +movement before being cached.
					plane = (Plane)otherFace.plane.Clone();
					plane.Translate(-1 * movement);
				}
				else if (!otherFace.planeAlreadySet)
				{
					if (surface.IsPlanar(planarTolerance, out plane))
					{
						otherFace.plane = (Plane)plane.Clone();
						otherFace.plane.Translate(movement);
					}
					otherFace.planeAlreadySet = true;
				}

				if (otherFace.tangentFacesIndices != null)
					tangentCheck = true;
			}
			else if (surface.IsPlanar(planarTolerance, out plane))
			{
				tangentCheck = true;
			}

			for (int i = 0; i < Edges.Length; i++)
			{
				EdgeSurfaceIntersector intersector = new EdgeSurfaceIntersector();
				Edge edge = Edges[i];

				// Edges without parents and edges with SplitStatus OnBothEdges produce no seeds.
				if (edge.Parents == null || edge.SplitStatus == SplitEdgeStatus.OnBothEdges)
					continue;

				bool hasTangentFaces = false;
				for (int p = 0; p < edge.Parents.Length; p++)
				{
					hasTangentFaces |= Faces[edge.Parents[p]].tangentFacesIndices != null;
				}

				if (tangentCheck)
				{
					// Under tangent checking, an edge is dropped when any of its parent faces
					// lists otherFaceIndex among its tangent faces.
					bool keep = true;
					for (int p = 0; p < edge.Parents.Length; p++)
					{
						List<int> tangentIndices = Faces[edge.Parents[p]].tangentFacesIndices;
						if (tangentIndices != null)
						{
							for (int t = 0; t < tangentIndices.Count; t++)
							{
								keep &= tangentIndices[t] != otherFaceIndex;
							}
						}
					}

					if (!keep)
						continue;
				}

				// The edge curve is cloned so the shift into the working frame leaves the Brep's
				// own curve untouched.
				ICurve curve = (ICurve)((Entity)edge.Curve).Clone();
				((Entity)curve).TransformBy(new Translation(-1 * movement));

				bool singleParent = edge.Parents.Length <= 1 || edge.Parents[0] == edge.Parents[1];
				Surface[] firstBoxes = boxes[edge.ShellIndex][edge.Parents[0]];
				Surface[] secondBoxes = new Surface[0];
				if (edge.Parents.Length > 1)
					secondBoxes = boxes[edge.ShellIndex][edge.Parents[1]];

				Surface first;
				Surface second;
				TrimCurve firstTrim;
				TrimCurve secondTrim;
				int firstBox = 0;
				int secondBox = 0;
				int firstParent = 0;
				int secondParent = 1;

				findEdgeSurface(firstBoxes, out first, i, false, ref firstBox, out firstTrim);
				findEdgeSurface(secondBoxes, out second, i, singleParent, ref secondBox, out secondTrim);

				// When only the second parent yields a box surface, the two sides are swapped, so
				// first is always set past this point and firstParent records which parent it came
				// from.
				if (first == null)
				{
					if (second == null)
						continue;

					first = second;
					firstBox = secondBox;
					firstTrim = secondTrim;
					firstParent = 1;
					second = null;
					secondBox = -1;
					secondTrim = null;
					secondParent = 0;
				}

				Point3D firstMin, firstMax;
				first.ControlBoundingBox(out firstMin, out firstMax);

				if (!Utility.DoOverlapOrTouch(firstMin, firstMax, surfaceMin, surfaceMax))
					continue;

				first.UpdateConvexHull();
				surface.UpdateConvexHull();

				if (!UtilityEx.DoOverlapOrTouch(first.ConvexHull, surface.ConvexHull))
					continue;

				Point3D commonMin, commonMax;
				Utility.IntersectionBox(firstMin, firstMax, surfaceMin, surfaceMax, out commonMin, out commonMax);
				double size = new Size3D(commonMin, commonMax).Diagonal;

				// The tolerance is the common box diagonal times _rebuildTol, and isCoaxialCircle
				// compares against a tenth of it.
				if (isCoaxialCircle(surface, curve, size * _rebuildTol))
					continue;

				// Without a stored trim, one is built from the curve's NURBS form, with the
				// shifted curve as its edge.
				if (firstTrim == null)
				{
					firstTrim = curve.GetNurbsForm().GetTrimCurve();
					firstTrim.Edge = curve;
				}

				if (secondTrim == null)
				{
					secondTrim = curve.GetNurbsForm().GetTrimCurve();
					secondTrim.Edge = curve;
				}

				Curve nurbs = firstTrim.Edge.GetNurbsForm();
				// The search step is 1/500 of the common box diagonal.
				Point3D[] points = intersector.GetInitialPoints(nurbs, surface, plane, size, firstTrim, first, size / 500d);

				if (tangentCheck | hasTangentFaces)
				{
					for (int k = 0; k < points.Length; k++)
					{
						InitialPoint current = (InitialPoint)points[k];
						InitialPoint point = (InitialPoint)current.Clone();
						// Seeds are in the shifted frame while vertices and the other Brep's edges
						// are in world coordinates, so a translated copy is compared and the flag
						// is set on the original.
						point.TransformBy(new Translation(movement));

						Vertex start = (Vertex)Vertices[edge.StartPointIndex];
						Vertex end = (Vertex)Vertices[edge.EndPointIndex];
						// The vertex match tolerance is the box size times 1e-6.
						double vertexTolerance = size * 1e-06;

						if (Point3D.AreEqual(point, start, vertexTolerance))
						{
							// The edges that meet at a vertex are its parents. Any of them other
							// than this edge that is tangent to the other face marks the seed.
							for (int v = 0; v < start.Parents.Length; v++)
							{
								if (start.Parents[v] != i)
								{
									Edge adjacent = Edges[start.Parents[v]];
									if (isTangentEdge(otherFaceIndex, adjacent))
									{
										current.onTangentEdge = true;
										break;
									}
								}
							}
						}

						if (Point3D.AreEqual(point, end, vertexTolerance))
						{
							for (int v = 0; v < end.Parents.Length; v++)
							{
								if (end.Parents[v] != i)
								{
									Edge adjacent = Edges[end.Parents[v]];
									if (isTangentEdge(otherFaceIndex, adjacent))
									{
										current.onTangentEdge = true;
										break;
									}
								}
							}
						}

						// Otherwise the seed is compared with every edge of the other face. A seed
						// lying on one of them is flagged when that edge is tangent to one of this
						// edge's parent faces.
						if (hasTangentFaces && otherFaceIndex != -1 && !current.onTangentEdge)
						{
							Face otherFace = other.Faces[otherFaceIndex];
							for (int loop = 0; loop < otherFace.Loops.Length; loop++)
							{
								for (int seg = 0; seg < otherFace.Loops[loop].Segments.Length; seg++)
								{
									Edge otherEdge = other.Edges[otherFace.Loops[loop].Segments[seg].CurveIndex];
									ICurve otherCurve = otherEdge.Curve;
									double param;
									otherCurve.ClosestPointTo(point, out param);
									Point3D closest = otherCurve.PointAt(param);

									if (Point3D.AreEqual(point, closest, vertexTolerance))
									{
										for (int p = 0; p < edge.Parents.Length; p++)
										{
											if (other.isTangentEdge(edge.Parents[p], otherEdge))
											{
												current.onTangentEdge = true;
												break;
											}
										}

										if (current.onTangentEdge)
											break;
									}
								}

								if (current.onTangentEdge)
									break;
							}
						}
					}
				}

				addInitialPoints(pointsDictionary, points, edge, firstParent, firstBox, i, firstTrim, first, projectionSide);

				if (second != null)
					addInitialPoints(pointsDictionary, points, edge, secondParent, secondBox, i, secondTrim, second, projectionSide);
			}
		}

		/// <summary>
		/// Returns true only for a circle whose normal is parallel to a cylinder's axis, or to the
		/// normal of a tabulated surface's circular directrix, and whose centre lies within
		/// tolerance/10 of that axis line. For example, an axis through (0,0,0) along Z and a
		/// circle centred at (0,0,5) with normal Z give a distance of 0, so the result is true.
		/// computeInitialPoints skips such edges.
		/// </summary>
		internal static bool isCoaxialCircle(Surface surface, ICurve curve, double tolerance)
		{
			bool cylindrical = surface is CylindricalSurface;
			bool tabulated = surface is TabulatedSurface;

			if (curve is Circle && (cylindrical || tabulated))
			{
				Circle circle = (Circle)curve;

				if (cylindrical)
				{
					CylindricalSurface cylinder = (CylindricalSurface)surface;
					if (Vector3D.AreParallel(cylinder.Axis, circle.Plane.AxisZ))
					{
						Segment3D axis = new Segment3D(cylinder.Center, cylinder.Center + cylinder.Axis);
						double t = axis.Project(circle.Center);
						if (Point3D.Distance(axis.PointAt(t), circle.Center) < tolerance / 10d)
							return true;
					}
				}
				else if (tabulated)
				{
					TabulatedSurface tabulatedSurface = (TabulatedSurface)surface;
					if (tabulatedSurface.Directrix is Circle)
					{
						Circle directrix = (Circle)tabulatedSurface.Directrix;
						if (Vector3D.AreParallel(directrix.Plane.AxisZ, circle.Plane.AxisZ))
						{
							Segment3D axis = new Segment3D(directrix.Center, directrix.Center + directrix.Plane.AxisZ);
							double t = axis.Project(circle.Center);
							if (Point3D.Distance(axis.PointAt(t), circle.Center) < tolerance / 10d)
								return true;
						}
					}
				}
			}

			return false;
		}
    }
}
