/*
 * Finds where boundary-represented solids meet, and builds trim-curve pairs for curves that run
 * along existing edges. Intersect moves through cheaper and then costlier filters before
 * collecting intersection points from the [shell][face][patch] tables that BuildParametricSurfaces
 * produces with CreateParametricPatch. When no points turn up, Intersect classifies one solid
 * against the other. IntersectionLoops rebuilds and links both solids, intersects them, clears
 * their topology flags, then chains the curves and classifies the result.
 * AddIntersectionCurvePairs turns one edge-lying curve into an edge-side and a surface-side trim
 * for each parent face, filling parallel output lists. The smaller helpers test circle/axis
 * coincidence and face adjacency, gather tagged edge points per face, and find the surface that
 * holds a trimming piece.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;

#nullable enable
namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// Handles each parent face of the edge in turn. It finds the trim piece on that face's
		/// patches that matches the edge, orients a clone of the curve, and builds an edge-side and
		/// a surface-side trim curve. It returns false as soon as a parent has no matching piece or
		/// the curve cannot be mapped onto surface, and output added for earlier parents stays in
		/// the lists. With no parents it returns false. curves, edgeTrimCurves and
		/// surfaceTrimCurves grow together, while facePairs gets one entry per processed parent
		/// whether or not curves were added.
		/// </summary>
		private bool AddIntersectionCurvePairs(Surface surface, int faceIndex, Surface.ReparamState[][][] parametricFaces, bool swapped, int loopIndex, int shellIndex, List<ICurve> curves, List<ICurve> edgeTrimCurves, List<ICurve> surfaceTrimCurves, List<Tuple<FaceKey, FaceKey>> facePairs, HashSet<Tuple<FaceKey, FaceKey>> overlappingFacePairs, ICurve curve, Edge edge, int edgeIndex, double tolerance, HashSet<Tuple<int, int>> separateFacePairs)
		{
			// Remembered so each stored copy can be put back to having no vertices, matching the
			// input curve.
			bool noVertices = ((Entity)curve).Vertices == null;
			regenType regenMode = ((Entity)curve).RegenMode;
			bool result = false;
			foreach (int parent in edge.Parents)
			{
				// Each parent works on its own clone, so a reversal made for one parent does not
				// carry over to the next.
				ICurve copy = (ICurve)curve.Clone();
				if (!noVertices)
				{
					((Entity)copy).Vertices = Utility.DeepCopy<Point3D>(((Entity)curve).Vertices);
				}
				else
				{
					((Entity)copy).Regen(RebuildTolerance);
				}
				// The table is indexed [shell][face][patch], as BuildParametricSurfaces lays it
				// out, so the edge's shell and parent face select that face's patches.
				Surface.ReparamState[] patches = parametricFaces[edge.ShellIndex][parent];
				TrimCurve edgeTrim = null;
				bool found = false;
				bool transversal = true;
				for (int patchIndex = 0; patchIndex < patches.Length; patchIndex++)
				{
					Surface patch = patches[patchIndex].afbk;
					foreach (ICurve contour in patch.Trimming.ContourList)
					{
						foreach (ICurve individual in contour.GetIndividualCurves())
						{
							Curve trimNurbs = (Curve)individual.GetNurbsForm().Clone();
							Curve edgeNurbs = (Curve)((TrimCurve)individual).Edge.GetNurbsForm().Clone();
							// A piece qualifies only if it carries the same edge index and its
							// edge length is within a relative alsn of the copy's length; for a
							// copy of length 10 the lengths may differ by at most 10 * alsn.
							if (trimNurbs.EdgeIndex != edgeIndex || Math.Abs(edgeNurbs.Length() - copy.Length()) > copy.Length() * Utility.alsn)
							{
								continue;
							}
							// The piece's edge may run either way along the copy, but both of its
							// ends must match the copy's ends within tolerance.
							bool startOnStart = Point3D.Distance(edgeNurbs.StartPoint, copy.StartPoint) <= tolerance;
							bool startOnEnd = Point3D.Distance(edgeNurbs.StartPoint, copy.EndPoint) <= tolerance;
							if (!(startOnStart | startOnEnd))
							{
								continue;
							}
							if (startOnStart)
							{
								if (Point3D.Distance(edgeNurbs.EndPoint, copy.EndPoint) > tolerance)
								{
									continue;
								}
							}
							else if (Point3D.Distance(edgeNurbs.EndPoint, copy.StartPoint) > tolerance)
							{
								continue;
							}
							// The cut direction is the cross product of the two normals at the
							// copy's start. The operand order follows swapped, so the direction
							// reflects which solid is first in the pair.
							patch.PointInversion(copy.StartPoint, tolerance, out Point2D patchParameter);
							surface.PointInversion(copy.StartPoint, tolerance, out Point2D surfaceParameter);
							Vector3D surfaceNormal = surface.NormalAt(surfaceParameter);
							Vector3D patchNormal = patch.NormalAt(patchParameter);
							Vector3D direction;
							if (!swapped)
							{
								direction = Vector3D.Cross(surfaceNormal, patchNormal);
							}
							else
							{
								direction = Vector3D.Cross(patchNormal, surfaceNormal);
							}
							// Parallel normals mean the faces touch tangentially. The pair is
							// still recorded below, but no curves are emitted for it.
							if (Vector3D.AreParallel(surfaceNormal, patchNormal, Utility.alsm))
							{
								transversal = false;
							}
							direction.Normalize();
							// The copy is flipped to run along the cut direction when its start
							// tangent opposes it.
							if (Vector3D.AreOpposite(direction, copy.StartTangent, 0.001))
							{
								copy.Reverse();
								// The stored vertices are reversed only when the new start point
								// is far from the first vertex, meaning they still run the old
								// way. Tangents held in PointTangent vertices are negated to
								// match.
								if (((Entity)copy).Vertices != null && ((Entity)copy).Vertices.Length != 0 && Point3D.Distance(copy.StartPoint, ((Entity)copy).Vertices[0]) > copy.Length() * Utility.also)
								{
									Array.Reverse(((Entity)copy).Vertices);
									foreach (Point3D vertex in ((Entity)copy).Vertices)
									{
										if (vertex.GetType() == typeof(PointTangent) || vertex.GetType() == typeof(PointTangentU))
										{
											((PointTangent)vertex).Tangent *= -1.0;
										}
									}
								}
							}
							// The copy is mapped into the patch's parameter space, and the matched
							// piece is reversed if its start tangent or start point disagrees, so
							// the piece follows the copy's orientation.
							if (transversal && new SurfaceTrimmer(patch).TryConvertToCurve(copy, tolerance, out Curve patchCurve))
							{
								if (!(Vector3D.AreCoincident(patchCurve.StartTangent, trimNurbs.StartTangent) && Utility.PointCoincidence(trimNurbs.StartPoint.AsVector, patchCurve.StartPoint.AsVector, trimNurbs.Length(), out Vector3D _, out double _, Utility.alsm)))
								{
									trimNurbs.Reverse();
								}
							}
							Curve nurbsCopy = (Curve)copy.GetNurbsForm().Clone();
							if (noVertices)
							{
								nurbsCopy.Vertices = null;
							}
							nurbsCopy.RegenMode = regenMode;
							// The edge trim pairs the patch's parameter-space piece with the 3D
							// NURBS copy. Its key records the parent face, the patch index as the
							// loop, and the edge's shell.
							edgeTrim = trimNurbs.CreateTrimCurve((Curve)nurbsCopy.GetNurbsForm().Clone());
							edgeTrim.afgj = new FaceKey
							{
								FaceIndex = parent,
								LoopIndex = patchIndex,
								GroupIndex = edge.ShellIndex
							};
							edgeTrim.matchedToEdge = true;
							found = true;
							// Leaves all three loops through the found flag, so only the first
							// matching piece is used.
							break;
						}
						if (found)
						{
							break;
						}
					}
					if (found)
					{
						break;
					}
				}
				// A parent face with no matching piece aborts the whole call.
				if (!found)
				{
					return false;
				}
				SurfaceTrimmer trimmer = new SurfaceTrimmer(surface);
				TrimCurve surfaceTrim = null;
				// The same copy must also map into the other surface's parameter space, or the
				// call fails.
				if (trimmer.TryConvertToCurve(copy, tolerance, out Curve surfaceCurve))
				{
					Curve nurbs = (Curve)copy.GetNurbsForm().Clone();
					if (noVertices)
					{
						nurbs.Vertices = null;
					}
					nurbs.RegenMode = regenMode;
					surfaceTrim = ((Curve)surfaceCurve.Clone()).CreateTrimCurve(nurbs);
					surfaceTrim.afgj = new FaceKey
					{
						FaceIndex = faceIndex,
						LoopIndex = loopIndex,
						GroupIndex = shellIndex
					};
				}
				else
				{
					return false;
				}
				bool include = false;
				// overlappingFacePairs takes precedence: a pair is included only if listed.
				// Otherwise a pair is included unless separateFacePairs lists its face indices.
				// Both lookups keep the (surface, edge) order unless swapped, and having neither
				// set throws.
				if (overlappingFacePairs != null)
				{
					if (!swapped)
					{
						include = overlappingFacePairs.Contains(new Tuple<FaceKey, FaceKey>(surfaceTrim.afgj, edgeTrim.afgj));
					}
					else
					{
						include = overlappingFacePairs.Contains(new Tuple<FaceKey, FaceKey>(edgeTrim.afgj, surfaceTrim.afgj));
					}
				}
				else if (separateFacePairs != null)
				{
					if (!swapped)
					{
						include = !separateFacePairs.Contains(new Tuple<int, int>(surfaceTrim.afgj.FaceIndex, edgeTrim.afgj.FaceIndex));
					}
					else
					{
						include = !separateFacePairs.Contains(new Tuple<int, int>(edgeTrim.afgj.FaceIndex, surfaceTrim.afgj.FaceIndex));
					}
				}
				else
				{
					throw new EyeshotException(StringResources.GetString(923176073));
				}
				// Each initial point is a 3D edge point followed by two parameter pairs. When not
				// swapped, each trim lists the other trim's parameters before its own. When
				// swapped, both list the edge trim's parameters first.
				if (include & transversal)
				{
					if (!swapped)
					{
						edgeTrim.StartInitialPoint = new InitialPoint(edgeTrim.Edge.StartPoint.X, edgeTrim.Edge.StartPoint.Y, edgeTrim.Edge.StartPoint.Z, surfaceTrim.StartPoint.X, surfaceTrim.StartPoint.Y, edgeTrim.StartPoint.X, edgeTrim.StartPoint.Y);
						edgeTrim.EndInitialPoint = new InitialPoint(edgeTrim.Edge.EndPoint.X, edgeTrim.Edge.EndPoint.Y, edgeTrim.Edge.EndPoint.Z, surfaceTrim.EndPoint.X, surfaceTrim.EndPoint.Y, edgeTrim.EndPoint.X, edgeTrim.EndPoint.Y);
						surfaceTrim.StartInitialPoint = new InitialPoint(surfaceTrim.Edge.StartPoint.X, surfaceTrim.Edge.StartPoint.Y, surfaceTrim.Edge.StartPoint.Z, edgeTrim.StartPoint.X, edgeTrim.StartPoint.Y, surfaceTrim.StartPoint.X, surfaceTrim.StartPoint.Y);
						surfaceTrim.EndInitialPoint = new InitialPoint(surfaceTrim.Edge.EndPoint.X, surfaceTrim.Edge.EndPoint.Y, surfaceTrim.Edge.EndPoint.Z, edgeTrim.EndPoint.X, edgeTrim.EndPoint.Y, surfaceTrim.EndPoint.X, surfaceTrim.EndPoint.Y);
					}
					else
					{
						edgeTrim.StartInitialPoint = new InitialPoint(edgeTrim.Edge.StartPoint.X, edgeTrim.Edge.StartPoint.Y, edgeTrim.Edge.StartPoint.Z, edgeTrim.StartPoint.X, edgeTrim.StartPoint.Y, surfaceTrim.StartPoint.X, surfaceTrim.StartPoint.Y);
						edgeTrim.EndInitialPoint = new InitialPoint(edgeTrim.Edge.EndPoint.X, edgeTrim.Edge.EndPoint.Y, edgeTrim.Edge.EndPoint.Z, edgeTrim.EndPoint.X, edgeTrim.EndPoint.Y, surfaceTrim.EndPoint.X, surfaceTrim.EndPoint.Y);
						surfaceTrim.StartInitialPoint = new InitialPoint(surfaceTrim.Edge.StartPoint.X, surfaceTrim.Edge.StartPoint.Y, surfaceTrim.Edge.StartPoint.Z, edgeTrim.StartPoint.X, edgeTrim.StartPoint.Y, surfaceTrim.StartPoint.X, surfaceTrim.StartPoint.Y);
						surfaceTrim.EndInitialPoint = new InitialPoint(surfaceTrim.Edge.EndPoint.X, surfaceTrim.Edge.EndPoint.Y, surfaceTrim.Edge.EndPoint.Z, edgeTrim.EndPoint.X, edgeTrim.EndPoint.Y, surfaceTrim.EndPoint.X, surfaceTrim.EndPoint.Y);
					}
					// Restores the input curve's vertex state and regen mode before the copy is
					// stored.
					if (noVertices)
					{
						((Entity)copy).Vertices = null;
					}
					((Entity)copy).RegenMode = regenMode;
					curves.Add(copy);
					edgeTrimCurves.Add(edgeTrim);
					surfaceTrimCurves.Add(surfaceTrim);
				}
				// Recorded even when the pair was filtered out or tangential.
				if (!swapped)
				{
					facePairs.Add(new Tuple<FaceKey, FaceKey>(surfaceTrim.afgj, edgeTrim.afgj));
				}
				else
				{
					facePairs.Add(new Tuple<FaceKey, FaceKey>(edgeTrim.afgj, surfaceTrim.afgj));
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns true when curve is a circle whose plane normal is parallel to the axis of a
		/// cylindrical surface, or to the normal of a tabulated surface's circular directrix, and
		/// whose center lies within tolerance / 10 of that axis. With tolerance 0.01 the center
		/// must be within 0.001 of the foot point found by projecting onto the axis segment.
		/// </summary>
		internal static bool IsCircleOnAxisSurface(Surface surface, ICurve curve, double tolerance)
		{
			bool isCylinder = surface is CylindricalSurface;
			bool isTabulated = surface is TabulatedSurface;
			if (curve is Circle circle && (isCylinder | isTabulated))
			{
				if (isCylinder)
				{
					CylindricalSurface cylinder = (CylindricalSurface)surface;
					if (Vector3D.AreParallel(cylinder.Axis, circle.Plane.AxisZ))
					{
						Segment3D axis = new Segment3D(cylinder.Center, cylinder.Center + cylinder.Axis);
						double u = axis.Project(circle.Center);
						if (Point3D.Distance(axis.PointAt(u), circle.Center) < tolerance / 10.0)
						{
							return true;
						}
					}
				}
				else if (isTabulated)
				{
					TabulatedSurface tabulated = (TabulatedSurface)surface;
					if (tabulated.Directrix is Circle directrix)
					{
						if (Vector3D.AreParallel(directrix.Plane.AxisZ, circle.Plane.AxisZ))
						{
							Segment3D axis2 = new Segment3D(directrix.Center, directrix.Center + directrix.Plane.AxisZ);
							double u2 = axis2.Project(circle.Center);
							if (Point3D.Distance(axis2.PointAt(u2), circle.Center) < tolerance / 10.0)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when any parent face of the edge lists faceIndex among its adjacent faces.
		/// Parents whose adjacency list is null are skipped.
		/// </summary>
		private bool EdgeTouchesFace(int faceIndex, Edge edge)
		{
			for (int i = 0; i < edge.Parents.Length; i++)
			{
				List<int> adjacent = Faces[edge.Parents[i]].adjacentFaces;
				if (adjacent != null)
				{
					for (int j = 0; j < adjacent.Count; j++)
					{
						if (adjacent[j] == faceIndex)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Null points add nothing. Otherwise the points go into the list keyed by the edge's
		/// shell, the chosen parent face and loopIndex, and that list is created on first use. Each
		/// point must clone to an InitialPoint, or the cast throws. The clone is tagged with the
		/// curve index, owner surface and trim curve.
		/// </summary>
		private static void AddEdgePoints(Dictionary<FaceKey, List<Point3D>> pointsByFace, Point3D[]? points, Edge edge, int parentIndex, int loopIndex, int curveIndex, TrimCurve trimCurve, Surface owner, bool ownerIsFirstSurface)
		{
			if (points == null)
			{
				return;
			}
			FaceKey key = new FaceKey
			{
				GroupIndex = edge.ShellIndex,
				FaceIndex = edge.Parents[parentIndex],
				LoopIndex = loopIndex
			};
			if (!pointsByFace.ContainsKey(key))
			{
				pointsByFace.Add(key, new List<Point3D>());
			}
			List<Point3D> facePoints = pointsByFace[key];
			foreach (Point3D point in points)
			{
				InitialPoint initialPoint = (InitialPoint)point.Clone();
				initialPoint.trimCurveIndex = curveIndex;
				initialPoint.ownerIsFirstSurface = ownerIsFirstSurface;
				initialPoint.trimCurve = trimCurve;
				initialPoint.startPointCurveOwner = owner;
				facePoints.Add(initialPoint);
			}
		}

		/// <summary>
		/// An empty array yields null outputs and index -1. Otherwise the first surface is tried,
		/// and a hit leaves surfaceIndex as the caller passed it. On a miss the others are tried in
		/// order, each updating surfaceIndex. If every surface misses, surface ends as the last one
		/// and trimCurve holds the last failed lookup's output.
		/// </summary>
		private void FindSurfaceForTrim(Surface[] surfaces, out Surface surface, int curveIndex, bool flag, ref int surfaceIndex, out TrimCurve trimCurve)
		{
			if (surfaces.Length == 0)
			{
				surface = null;
				trimCurve = null;
				surfaceIndex = -1;
				return;
			}
			surface = surfaces[0];
			int mode = (flag ? 1 : 0);
			if (!Surface.FindTrimmingPiece(curveIndex, surface, mode, out trimCurve))
			{
				for (int i = 1; i < surfaces.Length; i++)
				{
					surface = surfaces[i];
					surfaceIndex = i;
					if (Surface.FindTrimmingPiece(curveIndex, surface, mode, out trimCurve))
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// The outer array has Inners.Length + 1 shells: shell 0 holds Faces and shell k + 1 holds
		/// Inners[k]. Six outer faces and one inner shell of four faces give an outer length of 2
		/// with inner lengths 6 and 4. Each entry also records its face's Surface in afbp.
		/// </summary>
		private Surface.ReparamState[][][] BuildParametricSurfaces(Vector3D direction, bool applyReparametrize, bool applyInversion)
		{
			Surface.ReparamState[][][] parametricFaces = new Surface.ReparamState[Inners.Length + 1][][];
			int faceCount = Faces.Length;
			parametricFaces[0] = new Surface.ReparamState[faceCount][];
			for (int i = 0; i < faceCount; i++)
			{
				parametricFaces[0][i] = new Surface.ReparamState[Faces[i].Parametric.Length];
				for (int j = 0; j < parametricFaces[0][i].Length; j++)
				{
					Surface parametric = Faces[i].Parametric[j];
					Surface.ReparamState patch = CreateParametricPatch(direction, applyReparametrize, applyInversion, parametric);
					patch.afbp = Faces[i].Surface;
					parametricFaces[0][i][j] = patch;
				}
			}
			for (int k = 0; k < Inners.Length; k++)
			{
				faceCount = Inners[k].Length;
				parametricFaces[k + 1] = new Surface.ReparamState[faceCount][];
				for (int l = 0; l < faceCount; l++)
				{
					parametricFaces[k + 1][l] = new Surface.ReparamState[Inners[k][l].Parametric.Length];
					for (int m = 0; m < parametricFaces[k + 1][l].Length; m++)
					{
						Surface parametric2 = Inners[k][l].Parametric[m];
						Surface.ReparamState patch2 = CreateParametricPatch(direction, applyReparametrize, applyInversion, parametric2);
						patch2.afbp = Inners[k][l].Surface;
						parametricFaces[k + 1][l][m] = patch2;
					}
				}
			}
			return parametricFaces;
		}

		/// <summary>
		/// afbj starts as the given surface, and afbk, afbl and afbm are filled only when
		/// applyReparametrize is set. Inversion moves afbk by -direction when reparametrized.
		/// Otherwise it moves a clone stored back into afbj, so the face's own surface is never
		/// moved.
		/// </summary>
		private static Surface.ReparamState CreateParametricPatch(Vector3D direction, bool applyReparametrize, bool applyInversion, Surface parametric)
		{
			Surface.ReparamState result = default(Surface.ReparamState);
			result.afbj = parametric;
			if (applyReparametrize)
			{
				Surface.Reparametrize(parametric, out result.afbl, out result.afbm, out result.afbk);
			}
			if (applyInversion)
			{
				if (applyReparametrize)
				{
					Surface.MoveSurface(result.afbk, -1.0 * direction);
					return result;
				}
				Surface surface = (Surface)result.afbj.Clone();
				Surface.MoveSurface(surface, -1.0 * direction);
				result.afbj = surface;
			}
			return result;
		}

		/// <summary>
		/// Success is returned only when one solid lies inside the other. A failure from
		/// IntersectBreps is returned as is, and every other path returns DontTouch.
		/// </summary>
		public static ssiFailureType IntersectionLoops(Brep solidA, Brep solidB, out ICurve[] intCurves)
		{
			solidA.Rebuild(0.0, true);
			solidB.Rebuild(0.0, true);
			LinkIntersectingFaces(solidA, solidB, false);
			LinkFacesWithTypes(solidA, solidB, out int solidAFacesCount, false);
			Point3D[] xyzPoints;
			ICurve[] boundaryLoops;
			ssiFailureType result = IntersectBreps(solidA, solidB, out xyzPoints, out intCurves, out ICurve[] intCurvesGeomUV, out boundaryLoops);
			// Flags are cleared before the result is examined, so a failed intersection also
			// leaves both solids cleared.
			ClearTopologyFlags(new Point3D[0], new Edge[0], solidA.Faces, solidA.Inners, false);
			ClearTopologyFlags(new Point3D[0], new Edge[0], solidB.Faces, solidB.Inners, false);
			if (result != default(ssiFailureType))
			{
				return result;
			}
			// The non-short-circuit OR still runs chaining first; classification runs when no
			// curves were found or the parameter-space curves chained.
			bool chained = TryChainCurves(intCurvesGeomUV, out List<Curve> chainedCurves);
			if (intCurves.Length == 0 | chained)
			{
				BooleanShortcut overlap = ClassifyOverlap(solidA, solidB, true, chainedCurves);
				if (overlap == BooleanShortcut.SecondInsideFirst)
				{
					return ssiFailureType.Success;
				}
				if (overlap == BooleanShortcut.FirstInsideSecond)
				{
					return ssiFailureType.Success;
				}
			}
			return ssiFailureType.DontTouch;
		}

		/// <summary>
		/// The filters run from cheap to expensive: bounding boxes, convex hulls, then face-pair
		/// tests. rebuildPendingF and rebuildPendingG record whether a rebuild is still pending, so each solid is
		/// rebuilt at most once.
		/// </summary>
		public static bool Intersect(Brep solidF, Brep solidG, bool ignoreComplexSurfaces, out Point3D[] intersectionPoints)
		{
			intersectionPoints = new Point3D[0];
			bool rebuildPendingF = true;
			bool rebuildPendingG = true;
			Point3D boxMin;
			Point3D boxMax;
			// A cached box is reused only when local extents exist and no regen is due. Otherwise
			// the solid is rebuilt now and its pending flag cleared.
			if (solidF.localMin != null && solidF.localMax != null && solidF.RegenMode == regenType.NotNeeded)
			{
				boxMin = solidF.BoxMin;
				boxMax = solidF.BoxMax;
			}
			else
			{
				solidF.Rebuild(0.0, true);
				solidF.GetBoundingBox(out boxMin, out boxMax, true);
				rebuildPendingF = false;
			}
			Point3D boxMin2;
			Point3D boxMax2;
			if (solidG.localMin != null && solidG.localMax != null && solidG.RegenMode == regenType.NotNeeded)
			{
				boxMin2 = solidG.BoxMin;
				boxMax2 = solidG.BoxMax;
			}
			else
			{
				solidG.Rebuild(0.0, true);
				solidG.GetBoundingBox(out boxMin2, out boxMax2, true);
				rebuildPendingG = false;
			}
			if (!Utility.DoOverlapOrTouch(boxMin, boxMax, boxMin2, boxMax2))
			{
				return false;
			}
			// Hulls are computed lazily and need an up-to-date solid, so a pending rebuild happens
			// first.
			if (solidF.ConvexHull == null)
			{
				if (rebuildPendingF)
				{
					solidF.Rebuild(0.0, true);
					rebuildPendingF = false;
				}
				solidF.ComputeConvexHull();
			}
			if (solidG.ConvexHull == null)
			{
				if (rebuildPendingG)
				{
					solidG.Rebuild(0.0, true);
					rebuildPendingG = false;
				}
				solidG.ComputeConvexHull();
			}
			if (!UtilityEx.DoOverlapOrTouch(solidF.ConvexHull, solidG.ConvexHull))
			{
				return false;
			}
			// Both solids are brought to the smaller merge tolerance. With 0.01 and 0.001, F is
			// rebuilt at 0.001, while G only performs its pending rebuild, if any.
			double commonTolerance = Math.Min(solidF.mergeTolerance, solidG.mergeTolerance);
			if (commonTolerance < solidF.mergeTolerance)
			{
				solidF.Rebuild(commonTolerance, false);
			}
			else if (rebuildPendingF)
			{
				solidF.Rebuild(0.0, true);
			}
			if (commonTolerance < solidG.mergeTolerance)
			{
				solidG.Rebuild(commonTolerance, false);
			}
			else if (rebuildPendingG)
			{
				solidG.Rebuild(0.0, true);
			}
			int faceCountF = solidF.Faces.Length;
			FaceSurfaceData[] surfaceDataF = new FaceSurfaceData[faceCountF];
			int faceCountG = solidG.Faces.Length;
			FaceSurfaceData[] surfaceDataG = new FaceSurfaceData[faceCountG];
			// Face data comes from the first parametric patch. Faces whose data is null get no
			// boolean plane and are skipped in the pair tests below.
			for (int i = 0; i < faceCountF; i++)
			{
				if (solidF.Faces[i].Parametric != null && solidF.Faces[i].Parametric.Length != 0 && (surfaceDataF[i] = solidF.Faces[i].Parametric[0].GetFaceSurfaceData(ignoreComplexSurfaces)) != null)
				{
					solidF.Faces[i].HasBooleanPlane = true;
					solidF.Faces[i].BooleanPlane = surfaceDataF[i].plane;
				}
			}
			for (int j = 0; j < faceCountG; j++)
			{
				if (solidG.Faces[j].Parametric != null && solidG.Faces[j].Parametric.Length != 0 && (surfaceDataG[j] = solidG.Faces[j].Parametric[0].GetFaceSurfaceData(ignoreComplexSurfaces)) != null)
				{
					solidG.Faces[j].HasBooleanPlane = true;
					solidG.Faces[j].BooleanPlane = surfaceDataG[j].plane;
				}
			}
			HashSet<Tuple<int, int>> separateFacePairs = new HashSet<Tuple<int, int>>();
			HashSet<Tuple<FaceKey, FaceKey>> overlappingFacePairs = new HashSet<Tuple<FaceKey, FaceKey>>();
			for (int k = 0; k < solidF.Faces.Length; k++)
			{
				if (surfaceDataF[k] == null)
				{
					continue;
				}
				for (int l = 0; l < solidG.Faces.Length; l++)
				{
					if (surfaceDataG[l] == null)
					{
						continue;
					}
					// A default result marks the pair as separate. Success means the faces surely
					// intersect, so the method returns at once. Any other result records the pair
					// as overlapping, with keys that set only FaceIndex.
					ssiFailureType relation = Surface.TestSeparation(surfaceDataF[k], surfaceDataG[l], solidF.RebuildTolerance);
					if (relation == default(ssiFailureType))
					{
						separateFacePairs.Add(new Tuple<int, int>(k, l));
						continue;
					}
					if (relation == ssiFailureType.Success)
					{
						return true;
					}
					FaceKey faceKeyF = new FaceKey
					{
						FaceIndex = k
					};
					overlappingFacePairs.Add(new Tuple<FaceKey, FaceKey>(faceKeyF, new FaceKey
					{
						FaceIndex = l
					}));
				}
			}
			// A zero direction with no reparametrization or inversion yields tables that simply
			// wrap each face's parametric surfaces.
			Vector3D direction = new Vector3D();
			Surface.ReparamState[][][] parametricFaceHandler = solidF.BuildParametricSurfaces(direction, applyReparametrize: false, applyInversion: false);
			Surface.ReparamState[][][] parametricFaceHandler2 = solidG.BuildParametricSurfaces(direction, applyReparametrize: false, applyInversion: false);
			// Points from every face list are flattened into one array.
			if (CollectIntersectionPoints(solidF, solidG, direction, parametricFaceHandler, parametricFaceHandler2, true, out var plIntersPointsDict, separateFacePairs, overlappingFacePairs, null, null, null))
			{
				List<Point3D> points = new List<Point3D>(plIntersPointsDict.Values.Count);
				foreach (List<Point3D> value in plIntersPointsDict.Values)
				{
					foreach (Point3D item in value)
					{
						points.Add(item);
					}
				}
				intersectionPoints = points.ToArray();
				return true;
			}
			if (intersectionPoints.Length == 0)
			{
				// Without intersection points, one solid lying wholly inside the other still
				// counts as intersecting.
				BooleanShortcut overlap = ClassifyOverlap(solidF, solidG, false, null);
				if (overlap == BooleanShortcut.SecondInsideFirst)
				{
					return true;
				}
				if (overlap == BooleanShortcut.FirstInsideSecond)
				{
					return true;
				}
			}
			return false;
		}
	}
}
