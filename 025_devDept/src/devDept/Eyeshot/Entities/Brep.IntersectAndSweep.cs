/*
 * Computes where two Breps intersect, and sweeps planar regions or profiles along a path.
 * IntersectBreps rebuilds both breps when needed and returns early when their boxes or convex
 * hulls are apart. It then tests every pair of split face parts. Pairs solved through a planar or
 * tabulated surface give edge curves and trims at once; the others are queued and handled by point
 * collection and a parallel tracing step. All of this work happens in a frame shifted by the first
 * brep's box minimum, and the results are shifted back at the end. SweepRegion orients a region's
 * contours and passes them to SweepProfiles, which splits the path, groups tangent pieces, sweeps
 * each group by its curve kind and merges the results in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// Marks both trims as lying on a tangent seam when surface.ahvi matches the trim to an
		/// edge of this brep and a parent face of that edge, other than faceIndex, lists
		/// otherFaceIndex among its tangent faces. The first such parent wins: its tangent type is
		/// copied, and both trims get the pair {parent face of this brep, otherFaceIndex}. Returns
		/// false when ahvi fails, reports edge -1 or finds no qualifying parent.
		/// </summary>
		private bool AssignTangentFaces(Surface surface, int faceIndex, int otherFaceIndex,
			TrimCurve trim, TrimCurve otherTrim)
		{
			int i, j;
			int[] parents;
			Face face;
			int edgeIndex;
			bool onSeam;

			if (surface.ahvi(trim, false, out onSeam, out edgeIndex, false))
			{
				if (edgeIndex != -1)
				{
					parents = this._edges[edgeIndex].Parents;
					for (i = 0; i < parents.Length; i++)
					{
						// The face being intersected is skipped, so only the neighbour across the
						// edge can supply the tangency.
						if (parents[i] != faceIndex)
						{
							face = this._faces[parents[i]];
							if (face.tangentFacesIndices != null)
							{
								for (j = 0; j < face.tangentFacesIndices.Count; j++)
								{
									if (face.tangentFacesIndices[j] == otherFaceIndex)
									{
										// tangentFacesIndices and tangentFacesType are parallel
										// lists, so index j selects the matching type.
										trim.onTangentType = face.tangentFacesType[j];
										trim.onTangentFaces = new int[] { parents[i], otherFaceIndex };
										otherTrim.onTangentType = face.tangentFacesType[j];
										otherTrim.onTangentFaces = new int[] { parents[i], otherFaceIndex };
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
		/// Returns DontTouch when the boxes or hulls are apart or nothing is found. Returns
		/// InvalidIntersectionCurves when the curves cannot be ordered, UnknownFailure when any
		/// deferred pair failed, and Success otherwise.
		/// </summary>
		internal static ssiFailureType IntersectBreps(Brep first, Brep second, out Point3D[] points,
			out ICurve[] curves, out ICurve[] firstTrims, out ICurve[] secondTrims)
		{
			TrimCurve firstTrim, secondTrim;
			Surface firstSurface, secondSurface;
			ICurve edgeCurve;
			bool noCurves;
			int firstLevel, firstIndex, firstPart, secondLevel, secondIndex, secondPart;
			List<ICurve> firstCurves, secondCurves;
			double diagonal;
			Transformation firstTransform, secondTransform, translation;
			int curveIndex;
			Point3D firstMin, firstMax, secondMin, secondMax;
			PlanarSurface firstPlane, secondPlane;
			ICurve[] firstResult, secondResult;
			bool firstTabulated, secondTabulated, tangent;
			bool firstUpToDate = true;
			bool secondUpToDate = true;
			Face firstFace;
			Dictionary<FaceLocationPair, List<Point3D>> pointsByPair;
			List<Point3D> pointList;
			Point3D point;
			List<ICurve> allCurves = new List<ICurve>();

			// The outputs start as empty arrays, so every early return hands back empty, non-null
			// results.
			points = new Point3D[] { };
			curves = new ICurve[] { };
			firstTrims = new ICurve[] { };
			secondTrims = new ICurve[] { };

			// Both breps work at the tighter tolerance. For example, 0.01 and 0.001 give 0.001,
			// and the coarser brep is rebuilt at that value below.
			double tolerance = Math.Min(first._rebuildTol, second._rebuildTol);

			// A brep that lacks its local box or is not Regenerated is rebuilt now and its face
			// box recomputed. The false flag records this, so the plain Rebuild below is not
			// repeated for it.
			if (first.localMin == null || first.localMax == null || first.RegenMode != regenType.Regenerated)
			{
				first.Rebuild(0, true);
				first.ComputeFacesBoundingBox(out firstMin, out firstMax, true);

				firstUpToDate = false;
			}
			else
			{
				firstMin = first.BoxMin;
				firstMax = first.BoxMax;
			}

			if (second.localMin == null || second.localMax == null || second.RegenMode != regenType.Regenerated)
			{
				second.Rebuild(0, true);
				second.ComputeFacesBoundingBox(out secondMin, out secondMax, true);

				secondUpToDate = false;
			}
			else
			{
				secondMin = second.BoxMin;
				secondMax = second.BoxMax;
			}

			// The cheap axis-aligned box test comes first; the convex hull test follows only when
			// the boxes touch.
			if (!Utility.DoOverlapOrTouch(firstMin, firstMax, secondMin, secondMax))
				return ssiFailureType.DontTouch;

			if (first.ConvexHull == null)
				first.__n88f09bf170294e887eba4ffc();

			if (second.ConvexHull == null)
				second.__n88f09bf170294e887eba4ffc();

			if (!Utility.DoOverlapOrTouch(first.ConvexHull, second.ConvexHull))
				return ssiFailureType.DontTouch;

			// A brep whose own tolerance is looser than the shared one is rebuilt at the shared
			// tolerance. One that was already up to date gets the Rebuild(0, true) it skipped
			// above.
			if (tolerance < first._rebuildTol)
				first.Rebuild(tolerance, false);
			else if (firstUpToDate)
				first.Rebuild(0, true);

			if (tolerance < second._rebuildTol)
				second.Rebuild(tolerance, false);
			else if (secondUpToDate)
				second.Rebuild(0, true);

			// The parts of both breps use the same offset, taken from the first brep's box
			// minimum. Every point and curve made from them is later moved back by the same
			// translation.
			var offset = new Vector3D(firstMin.X, firstMin.Y, firstMin.Z);
			var firstParts = first.afjv(offset, true, true);
			var secondParts = second.afjv(offset, true, true);

			// processedPairs holds (face, face) index pairs that were solved directly or skipped
			// as tangent. pendingPairs holds part pairs whose boxes overlap but gave no direct
			// curves; later steps test these by points.
			var processedPairs = new SortedSet<Tuple<int, int>>(new PairComparer());
			var pendingPairs = new SortedSet<Tuple<FaceKey, FaceKey>>(new FaceLocationPairComparer());

			var edgeCurves = new List<ICurve>();
			var firstEdgeTrims = new List<ICurve>();
			var secondEdgeTrims = new List<ICurve>();

			// Parts are indexed [level][face][part]. Level 0 is _faces, and level k is _inners[k -
			// 1].
			for (firstLevel = 0; firstLevel < firstParts.GetLength(0); firstLevel++)
			{
				for (firstIndex = 0; firstIndex < firstParts[firstLevel].GetLength(0); firstIndex++)
				{
					for (firstPart = 0; firstPart < firstParts[firstLevel][firstIndex].Length; firstPart++)
					{
						firstSurface = firstParts[firstLevel][firstIndex][firstPart].aidz;
						firstFace = firstLevel == 0 ? first._faces[firstIndex] : first._inners[firstLevel - 1][firstIndex];

						for (secondLevel = 0; secondLevel < secondParts.GetLength(0); secondLevel++)
						{
							for (secondIndex = 0; secondIndex < secondParts[secondLevel].GetLength(0); secondIndex++)
							{
								for (secondPart = 0; secondPart < secondParts[secondLevel][secondIndex].Length; secondPart++)
								{
									secondSurface = secondParts[secondLevel][secondIndex][secondPart].aidz;

									noCurves = true;

									// If the first face lists the second face's index as tangent,
									// the pair is marked processed and skipped. The lookup uses
									// the face index alone, whatever the level.
									if (firstFace.tangentFacesIndices != null && firstFace.tangentFacesIndices.IndexOf(secondIndex) != -1)
									{
										processedPairs.Add(new Tuple<int, int>(firstIndex, secondIndex));
										continue;
									}

									// Control-point boxes serve as a coarse overlap test. The
									// diagonal of their overlap, multiplied by Utility.aoad, is
									// the tolerance given to Surface.ahug.
									firstSurface.ControlBoundingBox(out var firstBoxMin, out var firstBoxMax);
									secondSurface.ControlBoundingBox(out var secondBoxMin, out var secondBoxMax);
									if (Utility.DoOverlapOrTouchWithIntersectionBox(firstBoxMin, firstBoxMax, secondBoxMin, secondBoxMax, out var intersectionBox))
									{
										diagonal = intersectionBox.Diagonal;

										firstCurves = new List<ICurve>();
										secondCurves = new List<ICurve>();

										firstPlane = null;
										secondPlane = null;
										firstTabulated = false;
										secondTabulated = false;

										firstTransform = null;
										secondTransform = null;

										// When a surface is planar, its plane is passed to
										// Surface.ahug. The bool argument and the swapped out
										// order make firstResult and secondResult always belong to
										// the first and second surface.
										if (secondSurface is PlanarSurface)
										{
											noCurves = Surface.ahug(firstSurface, secondSurface, ((PlanarSurface)secondSurface).Plane, false, diagonal * Utility.aoad, out firstResult, out secondResult);

											if (!noCurves)
											{
												Surface.ahuf(firstSurface, secondSurface, firstCurves, secondCurves, firstTransform, secondTransform, firstResult, secondResult);
											}
										}
										else if (firstSurface is PlanarSurface)
										{
											noCurves = Surface.ahug(secondSurface, firstSurface, ((PlanarSurface)firstSurface).Plane, true, diagonal * Utility.aoad, out secondResult, out firstResult);

											if (!noCurves)
											{
												Surface.ahuf(firstSurface, secondSurface, firstCurves, secondCurves, firstTransform, secondTransform, firstResult, secondResult);
											}
										}

										// When no planar route gave curves, tabulated surfaces are
										// tried. When __n4f2aafcef190526c3caad0fd succeeds, it
										// supplies a planar surface and a transform. The planar
										// surface replaces the tabulated one in ahug, and the
										// transform goes to ahuf.
										if (noCurves)
										{
											firstTabulated = firstSurface is TabulatedSurface && firstSurface.__n4f2aafcef190526c3caad0fd(out firstPlane, out firstTransform);
											secondTabulated = secondSurface is TabulatedSurface && secondSurface.__n4f2aafcef190526c3caad0fd(out secondPlane, out secondTransform);

											if (firstTabulated && secondTabulated)
											{
												noCurves = Surface.ahug(secondPlane, firstPlane, firstPlane.Plane, true, diagonal * Utility.aoad, out secondResult, out firstResult);

												if (!noCurves)
												{
													Surface.ahuf(firstSurface, secondSurface, firstCurves, secondCurves, firstTransform, secondTransform, firstResult, secondResult);
												}
											}
											else if (firstTabulated)
											{
												noCurves = Surface.ahug(secondSurface, firstPlane, firstPlane.Plane, true, diagonal * Utility.aoad, out secondResult, out firstResult);

												if (!noCurves)
												{
													Surface.ahuf(firstSurface, secondSurface, firstCurves, secondCurves, firstTransform, secondTransform, firstResult, secondResult);
												}
											}
											else if (secondTabulated)
											{
												noCurves = Surface.ahug(firstSurface, secondPlane, secondPlane.Plane, false, diagonal * Utility.aoad, out firstResult, out secondResult);

												if (!noCurves)
												{
													Surface.ahuf(firstSurface, secondSurface, firstCurves, secondCurves, firstTransform, secondTransform, firstResult, secondResult);
												}
											}
										}

										// A pair with curves is marked processed. A pair without
										// curves goes to pendingPairs, but only when its boxes
										// overlapped.
										if (!noCurves)
										{
											processedPairs.Add(new Tuple<int, int>(firstIndex, secondIndex));

											if (firstCurves.Count > 0 && secondCurves.Count > 0)
											{
												// firstCurves and secondCurves are parallel: item i
												// of each is the same intersection seen on the two
												// faces.
												for (curveIndex = 0; curveIndex < firstCurves.Count; curveIndex++)
												{
													firstTrim = (TrimCurve)firstCurves[curveIndex];
													secondTrim = (TrimCurve)secondCurves[curveIndex];

													edgeCurve = (ICurve)firstTrim.Edge.Clone();

													if (firstTrim != null && secondTrim != null)
													{
														// FaceInfo stores level, face and part, so each trim
														// can be traced back to its source part.
														firstTrim.FaceInfo = new FaceKey { afqd = firstIndex, afqe = firstPart, afqc = firstLevel };
														secondTrim.FaceInfo = new FaceKey { afqd = secondIndex, afqe = secondPart, afqc = secondLevel };

														// Both trims get the same start and end
														// InitialPoints. Each holds the 3D point plus the uv
														// of both trims, so either trim gives access to both
														// parameter positions.
														firstTrim.startIp = new InitialPoint(edgeCurve.StartPoint.X, edgeCurve.StartPoint.Y, edgeCurve.StartPoint.Z, firstTrim.StartPoint.X, firstTrim.StartPoint.Y, secondTrim.StartPoint.X, secondTrim.StartPoint.Y);
														firstTrim.endIp = new InitialPoint(edgeCurve.EndPoint.X, edgeCurve.EndPoint.Y, edgeCurve.EndPoint.Z, firstTrim.EndPoint.X, firstTrim.EndPoint.Y, secondTrim.EndPoint.X, secondTrim.EndPoint.Y);

														secondTrim.startIp = new InitialPoint(edgeCurve.StartPoint.X, edgeCurve.StartPoint.Y, edgeCurve.StartPoint.Z, firstTrim.StartPoint.X, firstTrim.StartPoint.Y, secondTrim.StartPoint.X, secondTrim.StartPoint.Y);
														secondTrim.endIp = new InitialPoint(edgeCurve.EndPoint.X, edgeCurve.EndPoint.Y, edgeCurve.EndPoint.Z, firstTrim.EndPoint.X, firstTrim.EndPoint.Y, secondTrim.EndPoint.X, secondTrim.EndPoint.Y);

														// Tangency is first looked up through the first
														// brep's edges, then through the second brep's with
														// the roles swapped. Reversing the arrays in the
														// second case keeps element 0 a face of the first
														// brep and element 1 a face of the second.
														tangent = false;
														if (second.Faces[secondIndex].tangentFacesIndices != null)
														{
															tangent = first.AssignTangentFaces(firstSurface, firstIndex, secondIndex, firstTrim, secondTrim);
														}

														if (!tangent && first.Faces[firstIndex].tangentFacesIndices != null && second.AssignTangentFaces(secondSurface, secondIndex, firstIndex, secondTrim, firstTrim))
														{
															Array.Reverse(firstTrim.onTangentFaces);
															Array.Reverse(secondTrim.onTangentFaces);
														}

														((Entity)edgeCurve).EntityData = new Tuple<int, int>(firstIndex, secondIndex);

														// The three lists grow in step, so index i of each
														// describes one directly found intersection.
														edgeCurves.Add(edgeCurve);
														firstEdgeTrims.Add(firstTrim);
														secondEdgeTrims.Add(secondTrim);
													}
												}
											}
										}
										else
										{
											var firstKey = new FaceKey { afqc = firstLevel, afqd = firstIndex, afqe = firstPart };
											pendingPairs.Add(new Tuple<FaceKey, FaceKey>(firstKey, new FaceKey { afqc = secondLevel, afqd = secondIndex, afqe = secondPart }));
										}
									}
								}
							}
						}
					}
				}
			}

			// stopAtFirst is false, so every pair is scanned. Pairs found here are removed from
			// pendingPairs.
			CollectIntersectionPoints(first, second, offset, firstParts, secondParts, false, out pointsByPair, processedPairs, pendingPairs);

			// The caller gets clones moved back to world coordinates. The dictionary keeps the
			// shifted points for the tracing step.
			pointList = new List<Point3D>(pointsByPair.Values.Count);

			foreach (var pairPoints in pointsByPair.Values)
			{
				for (int i = 0; i < pairPoints.Count; i++)
				{
					point = (Point3D)pairPoints[i].Clone();
					point.TransformBy(new Translation(offset));

					pointList.Add(point);
				}
			}

			points = pointList.ToArray();

			var pairs = pointsByPair.ToArray();

			int pairCount = pairs.Length;

			// If neither points nor direct curves were found, the breps are treated as not
			// touching, even though their boxes overlapped.
			if (pairCount == 0 && edgeCurves.Count == 0)
				return ssiFailureType.DontTouch;

			// These arrays have one slot per dictionary pair, in the order of pairs. They are read
			// back by index after the parallel loop.
			var pairCurves = new List<ICurve>[pairCount];
			var pairFirstTrims = new List<ICurve>[pairCount];
			var pairSecondTrims = new List<ICurve>[pairCount];
			var pairSucceeded = new bool[pairCount];

			regenType firstRegenMode, secondRegenMode;

			firstRegenMode = first.RegenMode;
			secondRegenMode = second.RegenMode;

			// Both breps run in RegenAndCompile mode during tracing, and their previous modes are
			// restored after it.
			first.RegenMode = regenType.RegenAndCompile;
			second.RegenMode = regenType.RegenAndCompile;

			if (pairCount != 0)
			{
				var context = new IntersectionContext
				{
					afnw = first,
					afnx = second,
					afoa = tolerance,
					afnz = offset,
					afnu = firstParts,
					afnv = secondParts,
					afnq = pairs,
					afnr = pairCurves,
					afns = pairFirstTrims,
					afnt = pairSecondTrims,
					afny = pairSucceeded
				};

				// context.afob is called once for each pair index from 0 to pairs.Length - 1.
				Parallel.For(0, pairs.Length, context.afob);
			}

			first.RegenMode = firstRegenMode;
			second.RegenMode = secondRegenMode;

			var allFirstTrims = new List<ICurve>();
			var allSecondTrims = new List<ICurve>();

			translation = new Translation(offset);

			// The direct edge curves and the edges of their trims are shifted back separately,
			// because edgeCurve is a clone of the first trim's edge.
			for (int i = 0; i < edgeCurves.Count; i++)
			{
				((Entity)edgeCurves[i]).TransformBy(translation);
				((Entity)((TrimCurve)firstEdgeTrims[i]).Edge).TransformBy(translation);
				((Entity)((TrimCurve)secondEdgeTrims[i]).Edge).TransformBy(translation);
			}

			allCurves.AddRange(edgeCurves);
			allFirstTrims.AddRange(firstEdgeTrims);
			allSecondTrims.AddRange(secondEdgeTrims);

			// A null slot means that pair produced nothing. A trim's edge is moved only when index
			// t exists in the first trim list, since a pair may return more curves than trims.
			for (int p = 0; p < pairCurves.Length; p++)
			{
				if (pairCurves[p] != null)
				{
					for (int t = 0; t < pairCurves[p].Count; t++)
					{
						((Entity)pairCurves[p][t]).TransformBy(translation);

						if (t < pairFirstTrims[p].Count)
						{
							((Entity)((TrimCurve)pairFirstTrims[p][t]).Edge).TransformBy(translation);
							((Entity)((TrimCurve)pairSecondTrims[p][t]).Edge).TransformBy(translation);
						}

						allCurves.Add(pairCurves[p][t]);
					}

					allFirstTrims.AddRange(pairFirstTrims[p]);
					allSecondTrims.AddRange(pairSecondTrims[p]);
				}
			}

			// OrderCurveLoop reorders the three lists together. The curves are then joined into
			// chains at a tenth of the tolerance, and the unjoined list is used when joining
			// returns nothing. The trims are returned even when ordering fails.
			if (allCurves.Count > 0)
			{
				bool ordered = OrderCurveLoop(ref allCurves, ref allFirstTrims, ref allSecondTrims, tolerance);

				curves = Utility.GetConnectedCurves(allCurves, tolerance / 10);
				if (curves.Length == 0)
					curves = allCurves.ToArray();

				firstTrims = allFirstTrims.ToArray();
				secondTrims = allSecondTrims.ToArray();

				if (ordered == false)
					return ssiFailureType.InvalidIntersectionCurves;
			}

			// Any pair whose tracing failed turns the result into UnknownFailure, although the
			// curves found so far are still returned.
			for (int i = 0; i < pairSucceeded.Length; i++)
			{
				if (pairSucceeded[i] == false)
					return ssiFailureType.UnknownFailure;
			}

			return ssiFailureType.Success;
		}

		/// <summary>
		/// Fills pointsByPair with seed points keyed by (first part, second part). The second
		/// brep's faces are scanned first. The first brep's faces are scanned only when stopAtFirst
		/// is false or nothing was found. Pending pairs left after the scans get an isocurve
		/// fallback. The return value reflects only the two scans.
		/// </summary>
		private static bool CollectIntersectionPoints(Brep first, Brep second, Vector3D offset, SurfaceSplitState[][][] firstParts, SurfaceSplitState[][][] secondParts, bool stopAtFirst,
			out Dictionary<FaceLocationPair, List<Point3D>> pointsByPair, SortedSet<Tuple<int, int>> processedPairs, SortedSet<Tuple<FaceKey, FaceKey>> pendingPairs)
		{
			pointsByPair = new Dictionary<FaceLocationPair, List<Point3D>>();

			bool found = CollectPointsFromSecondBrep(first, second, 0, offset, firstParts, secondParts[0], ref pointsByPair, stopAtFirst, processedPairs, pendingPairs);

			// Level i + 1 of the parts matches second.Inners[i], so the parts hold Inners.Length +
			// 1 levels.
			for (int i = 0; i < second.Inners.Length; i++)
			{
				found |= CollectPointsFromSecondBrep(first, second, i + 1, offset, firstParts, secondParts[i + 1], ref pointsByPair, stopAtFirst, processedPairs, pendingPairs);
			}

			if (!found || !stopAtFirst)
			{
				found |= CollectPointsFromFirstBrep(second, first, 0, offset, firstParts[0], secondParts, ref pointsByPair, stopAtFirst, processedPairs, pendingPairs);

				for (int i = 0; i < first.Inners.Length; i++)
				{
					found |= CollectPointsFromFirstBrep(second, first, i + 1, offset, firstParts[i + 1], secondParts, ref pointsByPair, stopAtFirst, processedPairs, pendingPairs);
				}
			}

			// The scans remove each pair they fill, so this loop sees only pairs still unresolved.
			// A pair is tried only when Utility.aoee holds for either surface.
			foreach (Tuple<FaceKey, FaceKey> pair in pendingPairs)
			{
				Surface firstSurface = firstParts[pair.Item1.afqc][pair.Item1.afqd][pair.Item1.afqe].aidz;
				Surface secondSurface = secondParts[pair.Item2.afqc][pair.Item2.afqd][pair.Item2.afqe].aidz;

				if (Utility.aoee(firstSurface) || Utility.aoee(secondSurface))
				{
					foreach (PointUv uv in Surface.ahtk(firstSurface, secondSurface, Math.Min(first.RebuildTolerance, second.RebuildTolerance)))
					{
						// A uv point is used only when its U lies inside the first surface's U
						// domain, with the ends counted as inside.
						if (firstSurface.DomainU.Includes(uv.U, true))
						{
							var intersector = new CurveSurfaceIntersector();
							var candidates = new List<Point3D>();

							firstSurface.ControlBoundingBox(out Point3D firstBoxMin, out Point3D firstBoxMax);
							secondSurface.ControlBoundingBox(out Point3D secondBoxMin, out Point3D secondBoxMax);

							if (Utility.DoOverlapOrTouchWithIntersectionBox(firstBoxMin, firstBoxMax, secondBoxMin, secondBoxMax, out Size3D intersectionBox))
							{
								// The V isocurve at uv.U is intersected with the second surface
								// first. If that does not give exactly two hits, or the two hits
								// lie closer than the tolerance product (0.01 and 0.01 give 1e-4
								// squared), the U isocurve at uv.V replaces the result.
								Line vLine = new Line(uv.U, firstSurface.DomainV.Low, uv.U, firstSurface.DomainV.High);
								TrimCurve vTrim = vLine.GetNurbsForm().afzo(firstSurface.IsocurveV(uv.U));

								Point3D[] hits = intersector.IntersectCurveSurfaceTrimmed(vTrim.Edge.GetNurbsForm(), secondSurface, null, intersectionBox.Diagonal, vTrim, firstSurface, first.RebuildTolerance);

								if (hits.Length != 2 || Point3D.DistanceSquared(hits[0], hits[1]) < first.RebuildTolerance * second.RebuildTolerance)
								{
									Line uLine = new Line(firstSurface.DomainU.Low, uv.V, firstSurface.DomainU.High, uv.V);
									TrimCurve uTrim = uLine.GetNurbsForm().afzo(firstSurface.IsocurveU(uv.V));

									hits = intersector.IntersectCurveSurfaceTrimmed(uTrim.Edge.GetNurbsForm(), secondSurface, null, intersectionBox.Diagonal, uTrim, firstSurface, first.RebuildTolerance);
								}

								candidates.AddRange(hits);

								var refined = new List<Point3D>();

								// Each hit is cast to InitialPoint and tagged with anpn = -3
								// before refinement.
								foreach (Point3D candidate in candidates)
								{
									((InitialPoint)candidate).anpn = -3;
								}

								// Refined points are added to the pair's list through
								// Utility.aobt, using the overlap-box diagonal. A new list is
								// created only when refinement returned something.
								first.RefinePointsOnSurfaces(candidates, firstSurface, secondSurface, intersectionBox.Diagonal, offset, false, refined);

								if (refined.Count > 0)
								{
									var key = new FaceLocationPair(pair.Item1, pair.Item2);

									if (!pointsByPair.ContainsKey(key))
										pointsByPair.Add(key, new List<Point3D>());

									foreach (Point3D refinedPoint in refined)
									{
										Utility.aobt(refinedPoint, pointsByPair[key], intersectionBox.Diagonal);
									}
								}
							}
						}
					}
				}
			}

			return found;
		}

		/// <summary>
		/// For each part on one face level of firstBrep, secondBrep.afjq returns candidate points
		/// grouped by the second brep's parts. The candidates are refined on both surfaces and
		/// merged into a copy of the stored list, which then replaces it. Returns true when any
		/// pair got points, and returns at once on the first such pair when stopAtFirst is set.
		/// </summary>
		private static bool CollectPointsFromFirstBrep(Brep secondBrep, Brep firstBrep, int level, Vector3D offset, SurfaceSplitState[][] firstParts, SurfaceSplitState[][][] secondParts,
			ref Dictionary<FaceLocationPair, List<Point3D>> pointsByPair, bool stopAtFirst, SortedSet<Tuple<int, int>> processedPairs, SortedSet<Tuple<FaceKey, FaceKey>> pendingPairs)
		{
			bool found = false;

			for (int faceIndex = 0; faceIndex < firstParts.Length; faceIndex++)
			{
				SurfaceSplitState[] parts = firstParts[faceIndex];

				for (int partIndex = 0; partIndex < parts.Length; partIndex++)
				{
					// A part with no surface is reparametrized on demand, and the result is
					// written into the shared parts array, so later passes reuse it.
					if (parts[partIndex].aidz == null)
					{
						Surface.Reparametrize(parts[partIndex].aidy, out parts[partIndex].aiea, out parts[partIndex].aieb, out parts[partIndex].aidz);
					}

					Surface surface = parts[partIndex].aidz;

					secondBrep.afjq(surface, firstBrep, faceIndex, secondParts, offset, out Dictionary<FaceKey, List<Point3D>> candidates, false, stopAtFirst, processedPairs);

					var ownKey = new FaceKey { afqc = level, afqd = faceIndex, afqe = partIndex };

					foreach (FaceKey otherKey in candidates.Keys)
					{
						Surface otherSurface = secondParts[otherKey.afqc][otherKey.afqd][otherKey.afqe].aidz;

						var pairKey = new FaceLocationPair(ownKey, otherKey);
						bool exists = pointsByPair.ContainsKey(pairKey);

						List<Point3D> existing = exists ? pointsByPair[pairKey] : new List<Point3D>();
						var refined = new List<Point3D>();

						// The tolerance is the smaller of the two surfaces' aiak diagonals. Each
						// refined point is merged into the copy through Surface.ahwt.
						secondBrep.RefinePointsOnSurfaces(candidates[otherKey], surface, otherSurface, Math.Min(surface.aiak().Diagonal, otherSurface.aiak().Diagonal), offset, true, refined);

						var merged = new List<Point3D>(existing);

						foreach (Point3D refinedPoint in refined)
						{
							Surface.ahwt(refinedPoint, merged, Math.Min(surface.aiak().Diagonal, otherSurface.aiak().Diagonal), surface, otherSurface, true);
						}

						if (merged.Count > 0)
						{
							found = true;

							// A new pair is removed from pendingPairs so the fallback does not
							// process it again. An existing pair's list is replaced by the merged
							// copy.
							if (!exists)
							{
								pointsByPair.Add(pairKey, merged);
								pendingPairs.Remove(new Tuple<FaceKey, FaceKey>(pairKey.afti, pairKey.aftj));
							}
							else
							{
								pointsByPair[pairKey] = merged;
							}

							if (stopAtFirst)
								return true;
						}
					}
				}
			}

			return found;
		}

		/// <summary>
		/// Works like CollectPointsFromFirstBrep with the roles swapped. The key is (first-brep
		/// part, own part), afjq gets true instead of false, the tolerance is the larger diagonal,
		/// and refined points go straight into the stored list.
		/// </summary>
		private static bool CollectPointsFromSecondBrep(Brep firstBrep, Brep secondBrep, int level, Vector3D offset, SurfaceSplitState[][][] firstParts, SurfaceSplitState[][] secondParts,
			ref Dictionary<FaceLocationPair, List<Point3D>> pointsByPair, bool stopAtFirst, SortedSet<Tuple<int, int>> processedPairs, SortedSet<Tuple<FaceKey, FaceKey>> pendingPairs)
		{
			bool found = false;

			for (int faceIndex = 0; faceIndex < secondParts.Length; faceIndex++)
			{
				SurfaceSplitState[] parts = secondParts[faceIndex];

				for (int partIndex = 0; partIndex < parts.Length; partIndex++)
				{
					if (parts[partIndex].aidz == null)
					{
						Surface.Reparametrize(parts[partIndex].aidy, out parts[partIndex].aiea, out parts[partIndex].aieb, out parts[partIndex].aidz);
					}

					Surface surface = parts[partIndex].aidz;

					firstBrep.afjq(surface, secondBrep, faceIndex, firstParts, offset, out Dictionary<FaceKey, List<Point3D>> candidates, true, stopAtFirst, processedPairs);

					var ownKey = new FaceKey { afqc = level, afqd = faceIndex, afqe = partIndex };

					foreach (FaceKey otherKey in candidates.Keys)
					{
						Surface otherSurface = firstParts[otherKey.afqc][otherKey.afqd][otherKey.afqe].aidz;

						var pairKey = new FaceLocationPair(otherKey, ownKey);
						bool exists = pointsByPair.ContainsKey(pairKey);

						List<Point3D> pairPoints = exists ? pointsByPair[pairKey] : new List<Point3D>();

						// For an existing pair, pairPoints is the stored list itself, so the
						// refined points are appended in place.
						firstBrep.RefinePointsOnSurfaces(candidates[otherKey], otherSurface, surface, Math.Max(otherSurface.aiak().Diagonal, surface.aiak().Diagonal), offset, false, pairPoints);

						if (pairPoints.Count > 0)
						{
							found = true;

							if (!exists)
							{
								pointsByPair.Add(pairKey, pairPoints);
								pendingPairs.Remove(new Tuple<FaceKey, FaceKey>(pairKey.afti, pairKey.aftj));
							}

							if (stopAtFirst)
								return true;
						}
					}
				}
			}

			return found;
		}

		/// <summary>
		/// Sweeps the contours of a region along a rail.
		/// </summary>
		internal static Brep[] SweepRegion(ICurve rail, Region region, double chordHeight, bool alignSectionToRail, sweepMethodType sweepMethod)
		{
			// The first contour is the outer boundary and the others are holes. Clones are used,
			// so reversing them leaves the region's own curves unchanged.
			var contour = (ICurve)region.ContourList[0].Clone();
			IList<ICurve> holes = null;


			if (region.ContourList.Count > 1)
			{
				holes = new List<ICurve>();
				for (int i = 1; i < region.ContourList.Count; i++)
					holes.Add((ICurve)region.ContourList[i].Clone());
			}


			// Outer contour and holes are reversed when the region normal is perpendicular to the
			// rail's start tangent or points against it. For example, a dot product of -1 or 0
			// reverses them, and 0.5 does not.
			if (Vector3D.Dot(region.Plane.AxisZ, rail.StartTangent) < 1e-6)
			{
				contour.Reverse();

				for (int i = 0; holes != null && i < holes.Count; i++)
					holes[i].Reverse();
			}


			return Brep.SweepProfiles(rail, contour, holes, chordHeight, true, alignSectionToRail, sweepMethod);
		}

		/// <summary>
		/// Profile and holes are prepared against the path with Utility.aocu, and the path is split
		/// into subPath. Clones of the section and holes are swept piece by piece, and Utility.aocg
		/// moves them along after each piece, with previousPlane carried between calls. Returns
		/// null when a tangent merge fails.
		/// </summary>
		internal static Brep[] SweepProfiles(ICurve path, ICurve profile, IList<ICurve> holes, double precision, bool orientProfile, bool alignToPath, sweepMethodType sweepMethod)
		{
			Utility.aocu(profile, path, precision, orientProfile, true);

			if (holes != null)
			{
				foreach (var item in holes)
					Utility.aocu(item, path, precision, orientProfile, true);
			}


			Utility.aoci(path, precision, true, out ICurve[] subPath, false);

			var originalSection = (ICurve)profile.Clone();

			//Making a duplicate copy of holes 
			ICurve[] originalholes = null;
			if (holes != null)
			{
				originalholes = new ICurve[holes.Count];
				for (int i = 0; i < holes.Count; i++)
					originalholes[i] = (ICurve)holes[i].Clone();
			}


			List<Brep> polyBreps = new List<Brep>();

			ICurve currentSection, pathSection, next;
			List<ICurve> contiguousElements = new List<ICurve>();
			bool connectingElement = false;
			// The angular tolerance is the larger of precision times Utility.aoad and
			// Utility.CosineTolerance.
			double angularTolerance = Math.Max(precision * Utility.aoad, Utility.CosineTolerance);

			Plane previousPlane = null;

			for (int f = 0; f < subPath.Length; f++)
			{

				currentSection = subPath[f];
				pathSection = currentSection;


				// A piece joins the group when the group is empty, when it meets the next piece
				// tangentially, or when the previous piece met it. While the next piece is tangent
				// the loop continues without sweeping. For example, line, tangent arc, then a
				// corner and a line gives one composite of two pieces at f = 1 and a lone line at
				// f = 2.
				if (alignToPath)
				{
					if (connectingElement == false)
					{
						contiguousElements.Clear();
					}


					var nextIndex = f < subPath.Length - 1 ? f + 1 : -1;
					bool secondConnected = nextIndex != -1 ? Vector3D.AreCoincident(currentSection.EndTangent, subPath[nextIndex].StartTangent, angularTolerance) : false;


					if (contiguousElements.Count == 0 || secondConnected || connectingElement == true)
					{
						contiguousElements.Add(currentSection);

						connectingElement = secondConnected;
					}


					if (secondConnected)
						continue;

					if (contiguousElements.Count > 1)
						pathSection = new CompositeCurve(contiguousElements, false);

				}


				Brep[] sweptBreps = null;
				if (pathSection is Line)
				{
					sweptBreps = new Brep[] { afkh(subPath, f, originalSection, originalholes, precision, orientProfile, path.IsClosed, alignToPath) };
				}
				else if (pathSection is Arc)
				{
					if (alignToPath)
						sweptBreps = afke(subPath, f, originalSection, originalholes, precision, orientProfile, path.IsClosed, alignToPath);
					else
						sweptBreps = afkf(subPath, f, originalSection, originalholes, precision / 10, orientProfile, path.IsClosed, alignToPath);
				}
				else
				{
					// A composite ends at f, so its first piece index is f minus its piece count
					// plus one. For example, three pieces ending at f = 5 start at 3.
					var firstSubPathIndex = f - (pathSection.GetIndividualCurves().Length - 1);
					sweptBreps = new Brep[] { afkg(subPath, firstSubPathIndex, pathSection, originalSection, originalholes, precision, orientProfile || path.IsClosed, alignToPath, sweepMethod, path.IsClosed) };

				}



				//Manage the alignment of holes and profile 
				if (pathSection is CompositeCurve)
				{
					// The sweep above used the section at the start of this piece. The section is
					// then advanced through each curve of the composite, with the next curve, or
					// the next sub-path piece after the last one, as the look-ahead. Holes are
					// moved before the profile.
					CompositeCurve originalCompositeSection = (CompositeCurve)pathSection;

					for (int curveIndex = 0; curveIndex < originalCompositeSection.CurveList.Count; curveIndex++)
					{
						next = null;
						if (curveIndex + 1 < originalCompositeSection.CurveList.Count)
						{
							next = originalCompositeSection.CurveList[curveIndex + 1];
						}
						else
						{
							if (f + 1 < subPath.Length)
							{
								next = subPath[f + 1];
							}
						}

						if (originalholes != null)
						{
							for (int holeIndex = 0; holeIndex < originalholes.Length; holeIndex++)
								Utility.aocg(originalholes[holeIndex], originalCompositeSection.CurveList[curveIndex], next, ref previousPlane, sweepMethod, false);
						}

						Utility.aocg(originalSection, originalCompositeSection.CurveList[curveIndex], next, ref previousPlane, sweepMethod, true);

					}
				}
				else
				{
					next = null;
					if (f + 1 < subPath.Length)
						next = subPath[f + 1];


					if (originalholes != null)
					{
						for (int holeIndex = 0; holeIndex < originalholes.Length; holeIndex++)
							Utility.aocg(originalholes[holeIndex], currentSection, next, ref previousPlane, sweepMethod, false);
					}

					Utility.aocg(originalSection, currentSection, next, ref previousPlane, sweepMethod, true);

				}




				// The first non-empty result is added as it is. Later results are merged into the
				// last brep when aligning to the path and appended otherwise.
				if (sweptBreps != null && sweptBreps.Length != 0)
				{
					if (polyBreps.Count == 0)
					{
						polyBreps.AddRange(sweptBreps);
					}
					else
					{
						if (alignToPath)
						{
							Brep merged = MergeTangentFaces(polyBreps[polyBreps.Count - 1], sweptBreps[0]);
							if (merged != null)
							{
								polyBreps[polyBreps.Count - 1] = merged;
							}
							else
							{
								return null;

							}
						}
						else
						{
							polyBreps.AddRange(sweptBreps);
						}
					}


				}
			}


			return polyBreps.ToArray();
		}
	}
}
