/*
 * Finds the curves where a brep's faces meet a cutting surface, or a plane when no surface is
 * given. The cutter and every face patch are first moved into one local frame whose origin is the
 * body's bounding-box minimum. Each patch is then either intersected in closed form, directly or
 * through the profile plane of a tabulated surface, or left to be seeded, refined and traced in
 * parallel. Directly solved and tangent faces are excluded from seeding. All pieces go back to
 * world coordinates and are ordered, then joined into chains. Helpers refine seed points, test
 * tangency at a curve's start, and pass tangent data to a neighbouring face.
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
        #region Boolean Operations

        /// <summary>
        /// Returns the section chains. firstTrims holds the face-side trims and secondTrims the
        /// cutter-side trims; they stay empty unless both lists end up the same length. With
        /// skipDirectIntersection set, every face that is not tangent-marked goes to tracing.
        /// </summary>
        private ICurve[] ComputeSectionCurves(Surface surface, Plane plane, bool skipDirectIntersection, out ICurve[] firstTrims, out ICurve[] secondTrims)
        {
            // Both out parameters get one shared empty array, so every early return leaves them
            // defined.
            ICurve[] empty = new TrimCurve[0];
            firstTrims = empty;
            secondTrims = empty;
            // Rebuilds the body before its faces and bounds are read below.
            Rebuild(0.0, true);

            Point3D
            min,
            max;

            // Cached local bounds are used when present; otherwise the face bounding box is
            // computed.
            if (localMin != null)
            {
                min = localMin;
                max = localMax;
            }
            else
                ComputeFacesBoundingBox(out min, out max, true);

            Surface cutter;

            // With no surface given, the plane is turned into a finite planar surface spanning the
            // body's box.
            if (surface == null)
                cutter = Surface.CreatePlaneSurface(plane, min, max);
            else
                cutter = surface;

            Size3D boxSize = new Size3D(min, max);

            // The plane is passed by ref, so the tangent marking on the next line sees any change.
            // Both must run before the face loop, which skips faces whose tangentFacesIndices is
            // set.
            MarkCoplanarFaces(cutter, ref plane);
            MarkTangentFaces(cutter, plane);

            Surface
            moved = (Surface)cutter.Clone();

            Surface.SurfaceSplitState split = default(Surface.SurfaceSplitState);
            // The reparametrized surface replaces the clone as the working cutter.
            Surface.Reparametrize(moved, out split.UInterval, out split.VInterval, out split.ReparametrizedSurface);
            moved = split.ReparametrizedSurface;

            Point3D cutterMin, cutterMax;
            // This box is taken before translation, so it is in the same world frame as min and
            // max for the overlap test below.
            moved.ControlBoundingBox(out cutterMin, out cutterMax);

            Plane
            localPlane = plane == null ? null : (Plane)plane.Clone();

            // Subtracting the box minimum moves it to the origin. For example, with min (10,5,0)
            // the point (12,5,3) becomes (2,0,3).
            Vector3D
            offset = new Vector3D(min.X, min.Y, min.Z);

            if (localPlane != null)
                localPlane.TransformBy(new Translation(-1.0 * offset));

            Surface.TranslateSurface(moved, -1.0 * offset);
            cutter = moved;

		    // The face patches get the same offset so they share the cutter's frame. Indexing is
		    // [shell][face][patch]: shell 0 is _faces and shell k is _inners[k-1].
		    Surface.SurfaceSplitState[][][] faceSurfaces = GetTranslatedFaceSurfaces(offset, true, true);

            UpdateConvexHull();
            cutter.UpdateConvexHull();

            // Returns early only when both the box test and the convex-hull test find no contact.
            if (!Utility.DoOverlapOrTouch(min, max, cutterMin, cutterMax, boxSize.Diagonal) && !Utility.DoOverlapOrTouch(ConvexHull, cutter.ConvexHull))
                return new ICurve[0];

            // The cutter box is recomputed in the local frame for the per-face overlap boxes used
            // later.
            cutter.ControlBoundingBox(out cutterMin, out cutterMax);

            // Holds (faceIndex, -1) pairs for faces that CollectIntersectionPoints must not seed,
            // either because they are tangent-marked or already solved directly.
            SortedSet<Tuple<int, int>> skippedFaces = new SortedSet<Tuple<int, int>>(new PairComparer());
		    List<ICurve> directCurves = new List<ICurve>();
		    List<ICurve> directTrims1 = new List<ICurve>();
		    List<ICurve> directTrims2 = new List<ICurve>();

		    for (int shell = 0; shell < faceSurfaces.GetLength(0); shell++)
			    for (int faceIndex = 0; faceIndex < faceSurfaces[shell].GetLength(0); faceIndex++)
				    for (int patch = 0; patch < faceSurfaces[shell][faceIndex].Length; patch++)
				    {
					    Surface faceSurface = faceSurfaces[shell][faceIndex][patch].ReparametrizedSurface;
					    Brep.Face face = shell == 0 ? _faces[faceIndex] : _inners[shell - 1][faceIndex];

					    // The shrunk surface is computed on demand, and its control box bounds the
					    // face for sizing the tool.
					    if (faceSurface.shrunk == null)
						    faceSurface.ComputeShrunk();

					    Point3D faceMin, faceMax;
					    faceSurface.shrunk.ControlBoundingBox(out faceMin, out faceMax);

					    Surface tool;

					    // When cutting by a plane, each face gets its own planar tool sized to
					    // that face's box instead of the shared cutter.
					    if (surface == null && localPlane != null)
						    tool = Surface.CreatePlaneSurface(localPlane, faceMin, faceMax);
					    else
						    tool = cutter;

					    // Stays true unless a closed-form intersection reports the pair solved;
					    // IntersectPlanar returns true when tracing is still needed.
					    bool needsTracing = true;

					    if (face.tangentFacesIndices != null)
						    skippedFaces.Add(new Tuple<int, int>(faceIndex, -1));
					    else if (!skipDirectIntersection)
					    {
						    ICurve[] faceTrims = new ICurve[0];
						    ICurve[] toolTrims = new ICurve[0];

						    Point3D toolMin, toolMax;
						    tool.ControlBoundingBox(out toolMin, out toolMax);

						    Point3D commonMin, commonMax;
						    // The tolerance scales with the overlap of the face and tool boxes, so
						    // small contact regions get tighter tolerances.
						    double tolerance = Utility.IntersectionBox(faceMin, faceMax, toolMin, toolMax, out commonMin, out commonMax).Diagonal * Utility.BoxToleranceFactor;

						    // When only the face is planar, the tool goes first with the swap flag
						    // set, and the out order is switched so faceTrims still belongs to the
						    // face.
						    if (tool is PlanarSurface)
						        needsTracing = Surface.IntersectPlanar(faceSurface, tool, localPlane, false, tolerance, out faceTrims, out toolTrims);
						    else if (faceSurface is PlanarSurface)
						        needsTracing = Surface.IntersectPlanar(tool, faceSurface, ((PlanarSurface)faceSurface).Plane, true, tolerance, out toolTrims, out faceTrims);

						    PlanarSurface
						    faceProfile = null,
						    cutterProfile = null;

                            bool faceTabulated = false;
                            bool cutterTabulated = false;

						    Transformation faceTransform = null,
						    cutterTransform = null;

						    if (needsTracing)
						    {
							    // A tabulated surface that yields a profile plane is intersected
							    // through that profile; the transform returned with it maps
							    // results into profile space.
							    faceTabulated = faceSurface is TabulatedSurface && faceSurface.TryGetProfilePlane(out faceProfile, out faceTransform);
							    cutterTabulated = cutter is TabulatedSurface && cutter.TryGetProfilePlane(out cutterProfile, out cutterTransform);

							    if (faceTabulated & cutterTabulated)
								    needsTracing = Surface.IntersectPlanar(cutterProfile, faceProfile, faceProfile.Plane, true, tolerance, out toolTrims, out faceTrims);
							    else if (faceTabulated)
								    needsTracing = Surface.IntersectPlanar(cutter, faceProfile, faceProfile.Plane, true, tolerance, out toolTrims, out faceTrims);
							    else if (cutterTabulated)
								    needsTracing = Surface.IntersectPlanar(faceSurface, cutterProfile, cutterProfile.Plane, false, tolerance, out faceTrims, out toolTrims);
						    }

						    // A face solved in closed form is skipped for seeding even if it
						    // produced no curves.
						    if (!needsTracing)
						    {
							    skippedFaces.Add(new Tuple<int, int>(faceIndex, -1));

							    if (faceTrims.Length != 0)
							    {
								    // Each transform is inverted once, outside the loop, because
								    // the same inverse applies to every trim; inverting per curve
								    // would flip it back and forth.
								    if (faceTransform != null)
									    faceTransform.Invert();

								    if (cutterTransform != null)
									    cutterTransform.Invert();

								    for (int curveIndex = 0; curveIndex < faceTrims.Length; curveIndex++)
								    {
									    // faceTrims and toolTrims are parallel arrays, so the same
									    // index gives matching face-side and tool-side trims.
									    TrimCurve
									    faceTrim = (TrimCurve)faceTrims[curveIndex],
									    toolTrim = (TrimCurve)toolTrims[curveIndex];

									    ICurve edgeCurve = faceTrim != null ? (ICurve)faceTrim.Edge : null;

									    if (faceTrim != null && toolTrim != null)
									    {
										    if (faceTransform != null)
										    {
											    // The transform mapped the geometry into profile
											    // space; its inverse brings the trim back into the
											    // face's own parameter space.
											    faceTrim.TransformBy(faceTransform);
										    }

										    // Each trim records the surface it lies on: the face
										    // patch or the cutter.
										    faceTrim.originalSurface = faceSurface;

										    if (cutterTransform != null)
										    {
											    toolTrim.TransformBy(cutterTransform);
										    }

										    toolTrim.originalSurface = cutter;

										    faceTrim.FaceInfo = new FaceKey()
										    {
											    FaceIndex = faceIndex,
											    PatchIndex = patch,
											    ShellIndex = curveIndex
										    };

										    // All four initial points carry the same 3D edge
										    // endpoint together with both the face and tool
										    // parameters, so the two trims of a pair agree at
										    // their ends.
										    faceTrim.startIp = new InitialPoint(edgeCurve.StartPoint.X, edgeCurve.StartPoint.Y, edgeCurve.StartPoint.Z, faceTrim.StartPoint.X, faceTrim.StartPoint.Y, toolTrim.StartPoint.X, toolTrim.StartPoint.Y);
										    faceTrim.endIp = new InitialPoint(edgeCurve.EndPoint.X, edgeCurve.EndPoint.Y, edgeCurve.EndPoint.Z, faceTrim.EndPoint.X, faceTrim.EndPoint.Y, toolTrim.EndPoint.X, toolTrim.EndPoint.Y);
										    toolTrim.startIp = new InitialPoint(edgeCurve.StartPoint.X, edgeCurve.StartPoint.Y, edgeCurve.StartPoint.Z, faceTrim.StartPoint.X, faceTrim.StartPoint.Y, toolTrim.StartPoint.X, toolTrim.StartPoint.Y);
										    toolTrim.endIp = new InitialPoint(edgeCurve.EndPoint.X, edgeCurve.EndPoint.Y, edgeCurve.EndPoint.Z, faceTrim.EndPoint.X, faceTrim.EndPoint.Y, toolTrim.EndPoint.X, toolTrim.EndPoint.Y);
										    AssignTangentFaces(faceSurface, faceIndex, -1, faceTrim, toolTrim);

										    // These edges are still in the local frame; they are
										    // translated back after tracing.
										    directCurves.Add(edgeCurve);
										    directTrims1.Add(faceTrim);
										    directTrims2.Add(toolTrim);
									    }
								    }
							    }
						    }
					    }
				    }

		    Dictionary<FaceKey, List<Point3D>> pointsByFace;
		    // Gathers seed points per face patch, keyed by FaceKey, leaving out the skipped faces.
		    CollectIntersectionPoints(cutter, null, -1, faceSurfaces, offset, out pointsByFace, true, false, skippedFaces);

		    KeyValuePair<FaceKey, List<Point3D>>[] entries = pointsByFace.ToArray();

		    int count = entries.Length;

		    // Nothing to return when there are neither seeds nor direct curves.
		    if (count == 0 && directCurves.Count == 0)
			    return new ICurve[0];

		    List<ICurve>[] tracedCurves = new List<ICurve>[count],
		    tracedTrims1 = new List<ICurve>[count],
		    tracedTrims2 = new List<ICurve>[count];

		    if (count != 0)
		    {
			    for (int entryIndex = 0; entryIndex < entries.Length; entryIndex++)
			    {
				    KeyValuePair<FaceKey, List<Point3D>> entry = entries[entryIndex];
				    List<Point3D> points = entry.Value;
				    FaceKey key = entry.Key;

				    Surface faceSurface = faceSurfaces[key.ShellIndex][key.FaceIndex][key.PatchIndex].ReparametrizedSurface;

				    Point3D surfMin, surfMax;
				    faceSurface.ControlBoundingBox(out surfMin, out surfMax);

				    tracedCurves[entryIndex] = new List<ICurve>();
				    tracedTrims1[entryIndex] = new List<ICurve>();
				    tracedTrims2[entryIndex] = new List<ICurve>();

				    Point3D commonMin, commonMax;
				    double diagonal = Utility.IntersectionBox(surfMin, surfMax, cutterMin, cutterMax, out commonMin, out commonMax).Diagonal;

				    Brep.Face face = key.ShellIndex == 0 ? _faces[key.FaceIndex] : Inners[key.ShellIndex - 1][key.FaceIndex];

				    Plane facePlane = null;

				    // The face caches its plane in world coordinates, so a local copy is shifted
				    // by -offset. A newly found plane is stored after shifting it back by +offset.
				    if (face.planeAlreadySet)
				    {
					    if (face.plane != null)
					    {
						    facePlane = (Plane)face.plane.Clone();
						    facePlane.Translate(-1.0 * offset);
					    }
				    }
				    else
				    {
					    // planeAlreadySet is set even when the face is not planar, so the test
					    // runs only once and face.plane stays null.
					    if (faceSurface.IsPlanar(diagonal * Utility.CosineTolerance, out facePlane))
					    {
						    face.plane = (Plane)facePlane.Clone();
						    face.plane.Translate(offset);
					    }

					    face.planeAlreadySet = true;
				    }

				    // Boundary points are added to the seed list. Only a non-empty list is
				    // refined, and the refined points replace the entry's list.
				    Surface.CollectBoundaryPoints(faceSurface, cutter, facePlane, _rebuildTol, points, diagonal);
				    if (points.Count > 0)
				    {
					    List<Point3D> refined = new List<Point3D>();
					    RefinePointsOnSurfaces(points, faceSurface, cutter, diagonal, offset, null, refined);
					    entries[entryIndex] = new KeyValuePair<FaceKey, List<Point3D>>(entry.Key, refined);
				    }
			    }

			    // RegenMode is switched for the parallel tracing and restored after it.
			    regenType previousMode = RegenMode;
			    RegenMode = regenType.RegenAndCompile;

			    // Each iteration writes only to its own index in the traced lists, so no list is
			    // shared between threads.
			    Parallel.For(0, count, (index, loopState) =>
			    {
				    KeyValuePair<FaceKey, List<Point3D>> current = entries[index];
				    FaceKey currentKey = current.Key;
				    List<Point3D> currentPoints = current.Value;
				    Surface currentSurface = faceSurfaces[currentKey.ShellIndex][currentKey.FaceIndex][currentKey.PatchIndex].ReparametrizedSurface;

				    // Tracing needs at least two seed points; entries with fewer produce no
				    // curves.
				    if (currentPoints.Count > 1)
				    {
					    Point3D surfaceMin, surfaceMax;
					    currentSurface.ControlBoundingBox(out surfaceMin, out surfaceMax);

					    Point3D overlapMin, overlapMax;
					    Utility.IntersectionBox(surfaceMin, surfaceMax, cutterMin, cutterMax, out overlapMin, out overlapMax);
					    double overlapDiagonal = new Size3D(overlapMin, overlapMax).Diagonal;

					    List<PointTangent[]> pointTangents;
					    double deviation;

					    Surface.TraceIntersectionCurves(currentPoints.ToArray(), currentSurface, cutter, offset, overlapDiagonal, _rebuildTol, tracedTrims1[index], tracedTrims2[index], false, 0.0, 0.0, null, Surface.SurfaceOptions.None, out pointTangents, out deviation);

					    for (int curveIndex = 0; curveIndex < tracedTrims1[index].Count; curveIndex++)
					    {
						    Curve edgeCurve = (Curve)((TrimCurve)tracedTrims1[index][curveIndex]).Edge;
						    ((TrimCurve)tracedTrims1[index][curveIndex]).FaceInfo = currentKey;

						    tracedCurves[index].Add(edgeCurve);

						    InitialPoint startPoint = ((TrimCurve)tracedTrims1[index][curveIndex]).startIp;
						    InitialPoint endPoint = ((TrimCurve)tracedTrims1[index][curveIndex]).endIp;

						    // A curve tangent at both ends is taken to lie along a tangent
						    // contact. It is marked coplanar unless a neighbouring face across one
						    // of this face's edges is marked coplanarOpposite or
						    // coincidentOpposite, whose type is then used.
						    if (startPoint.IsTangent && endPoint.IsTangent)
						    {
							    Brep.Face currentFace = currentKey.ShellIndex == 0 ? _faces[currentKey.FaceIndex] : _inners[currentKey.ShellIndex - 1][currentKey.FaceIndex];

							    ((TrimCurve)tracedTrims2[index][curveIndex]).onTangentType = Brep.Face.tangentType.coplanar;

							    bool found = false;

							    for (int loop = 0; loop < currentFace.Loops.Length; loop++)
							    {
								    for (int segment = 0; segment < currentFace.Loops[loop].Segments.Length; segment++)
								    {
									    Brep.OrientedEdge orientedEdge = currentFace.Loops[loop].Segments[segment];
									    Brep.Edge edge = _edges[orientedEdge.CurveIndex];

									    // Edge parents are face indices; the neighbour is looked
									    // up in the same shell as the current face.
									    for (int parent = 0; parent < edge.Parents.Length; parent++)
										    if (edge.Parents[parent] != currentKey.FaceIndex)
										    {
											    Brep.Face adjacent = currentKey.ShellIndex == 0 ? _faces[edge.Parents[parent]] : _inners[currentKey.ShellIndex - 1][edge.Parents[parent]];

											    if (adjacent.tangentFacesType != null && (adjacent.tangentFacesType[0] == Brep.Face.tangentType.coplanarOpposite || adjacent.tangentFacesType[0] == Brep.Face.tangentType.coincidentOpposite))
											    {
												    found = true;

												    ((TrimCurve)tracedTrims2[index][curveIndex]).onTangentType = adjacent.tangentFacesType[0];
												    break;
											    }
										    }

									    if (found)
										    break;
								    }

								    if (found)
									    break;
							    }

							    ((Curve)tracedCurves[index][tracedCurves[index].Count - 1]).onTangentType = ((TrimCurve)tracedTrims2[index][curveIndex]).onTangentType;
							    ((Curve)tracedCurves[index][tracedCurves[index].Count - 1]).onTangentFaces = ((TrimCurve)tracedTrims2[index][curveIndex]).onTangentFaces;
						    }
					    }
				    }
			    });

			    RegenMode = previousMode;
		    }

		    List<ICurve> allCurves = new List<ICurve>();
		    List<ICurve> allTrims1 = new List<ICurve>();
		    List<ICurve> allTrims2 = new List<ICurve>();

		    // Moving by +offset undoes the earlier -offset translation. The curves added to
		    // allCurves are the faceTrim edges, so translating the trims' edges also moves those
		    // curves.
		    Transformation back = new Translation(offset);

		    for (int i = 0; i < directCurves.Count; i++)
		    {
			    ((Entity)((TrimCurve)directTrims1[i]).Edge).TransformBy(back);
			    ((Entity)((TrimCurve)directTrims2[i]).Edge).TransformBy(back);
		    }

		    allCurves.AddRange(directCurves);
		    allTrims1.AddRange(directTrims1);
		    allTrims2.AddRange(directTrims2);

		    for (int i = 0; i < tracedCurves.Length; i++)
			    if (tracedCurves[i] != null)
				    for (int j = 0; j < tracedCurves[i].Count; j++)
				    {
					    allCurves.Add(tracedCurves[i][j]);

					    // The traced lists were filled in step, one curve per face trim, so index
					    // j pairs a curve with its two trims.
					    if (tracedTrims1[i] != null && tracedTrims1[i].Count > 0)
					    {
						    TrimCurve
						    faceTrim = (TrimCurve)tracedTrims1[i][j],
						    toolTrim = (TrimCurve)tracedTrims2[i][j];

						    ((Entity)faceTrim.Edge).TransformBy(back);
						    ((Entity)toolTrim.Edge).TransformBy(back);

						    allTrims1.Add(faceTrim);
						    allTrims2.Add(toolTrim);
					    }
				    }

		    if (allCurves.Count > 0)
		    {
			    // Reorders curves and both trim lists together so they stay aligned.
			    OrderCurveLoop(ref allCurves, ref allTrims1, ref allTrims2, _rebuildTol);

			    if (allTrims1.Count == allTrims2.Count)
			    {
				    firstTrims = allTrims1.ToArray();
				    secondTrims = allTrims2.ToArray();
			    }

			    // Groups curves whose ends lie within _rebuildTol. A single-curve chain is
			    // returned as is; a longer one is flattened into individual curves, so a chain of
			    // three lines becomes one CompositeCurve of three segments.
			    List<List<ICurve>> chains = Utility.ChainCurvesByGap(allCurves, _rebuildTol, false);
			    ICurve[] result = new ICurve[chains.Count];

			    for (int i = 0; i < chains.Count; i++)
			    {
				    List<ICurve>
				    chain = chains[i];

				    if (chain.Count == 1)
					    result[i] = chain[0];
				    else
				    {
					    List<ICurve> pieces = new List<ICurve>();

					    foreach (ICurve member in chain)
						    foreach (ICurve piece in member.GetIndividualCurves())
							    pieces.Add(piece);

					    result[i] = new CompositeCurve(pieces, false);
				    }
			    }

			    return result;
		    }

		    return new ICurve[0];
        }

        /// <summary>
        /// Inverts the start point onto both surfaces. The cross product of the two normals there
        /// gives the direction of the intersection, and the result is true when its dot product
        /// with the curve's start tangent is below CosineTolerance. A null curve gives false.
        /// </summary>
        private static bool IsTangentAtStart(ICurve curve, Surface first, Surface second, double tolerance)
        {
	        bool tangent = false;

	        if (curve != null)
	        {
		        double u1, v1;
		        first.PointInversion(curve.StartPoint, tolerance, out u1, out v1);

		        double u2, v2;
		        second.PointInversion(curve.StartPoint, tolerance, out u2, out v2);

		        Vector3D
		        normal1 = first.Normal(u1, v1),
		        normal2 = second.Normal(u2, v2),
		        direction = Vector3D.Cross(normal1, normal2);

		        direction.Normalize();
		        curve.StartTangent.Normalize();

		        tangent = Vector3D.Dot(direction, curve.StartTangent) < Utility.CosineTolerance;
	        }

	        return tangent;
        }

        /// <summary>
        /// Each entry must be an InitialPoint. A point without an edge (EdgeIndex -1), or on an
        /// edge whose two parents are the same face, counts as a seam point. A null onFirst lets
        /// each point choose its surface from OnSecondSurface.
        /// </summary>
        private void RefinePointsOnSurfaces(List<Point3D> points, Surface first, Surface second, double tolerance, Vector3D offset, bool? onFirst, List<Point3D> refined)
        {
			List<Point3D> collected = new List<Point3D>();

			for (int i = 0; i < points.Count; i++)
			{
				InitialPoint point = (InitialPoint)points[i];

				bool onSeam = true;

				if (point.EdgeIndex > -1)
				{
					Brep.Edge edge = Edges[point.EdgeIndex];
					onSeam = edge.Parents.Length > 1 && edge.Parents[0] == edge.Parents[1];
				}

				bool useFirst = onFirst ?? !point.OnSecondSurface;
				// Unprocessed points are classified to decide whether they lie on the boundary,
				// then marked processed; points processed earlier are always refined as boundary
				// points.
				if (!point.Processed)
				{
					bool onBoundary = useFirst ? Surface.ClassifyByFirst(point, first, second, tolerance) == Surface.IntersectionResult.OnBoundary : Surface.ClassifyBySecond(point, first, second, tolerance) == Surface.IntersectionResult.OnBoundary;
					Surface.RefineInitialPoint(point, first, second, collected, tolerance, useFirst, onBoundary, onSeam);
					point.Processed = true;
				}
				else
					Surface.RefineInitialPoint(point, first, second, collected, tolerance, useFirst, true, onSeam);

				// Each point is snapped onto both surfaces before all refined results are merged
				// into refined.
				Surface.SnapToSurface(point, first, true, tolerance);
				Surface.SnapToSurface(point, second, false, tolerance);
			}

			Surface.MergeRefinedPoints(first, second, tolerance, collected, offset, true, ref refined);
        }

        /// <summary>
        /// Looks for the matching seed of point on the face across its edge. An edge with fewer
        /// than two parents has no neighbour, so nothing is done.
        /// </summary>
        private void PropagateToAdjacentFace(InitialPoint point, Point3D location, Surface surface, Dictionary<FaceKey, List<Point3D>> pointsByFace, bool onFirst, int faceIndex)
        {
	        if (Edges[point.EdgeIndex].Parents.Length < 2)
		        return;

	        InitialPoint
	        match;

	        bool found;
	        Surface ownerSurface;
	        double u, v;
	        Vector3D
	        ownerDu, ownerDv, surfaceDu, surfaceDv;
	        // The neighbour is whichever parent is not faceIndex.
	        int adjacentFace = faceIndex == Edges[point.EdgeIndex].Parents[0] ? Edges[point.EdgeIndex].Parents[1] : Edges[point.EdgeIndex].Parents[0];

	        double radius;

	        Point3D
	        boxMin,
	        boxMax;

	        (point.OwnerSurface ?? surface).ControlBoundingBox(out boxMin, out boxMax);

	        Size3D
	        boxSize = new Size3D(boxMin, boxMax);

            // The match radius is the diagonal of the owner's control box, or of surface's when
            // there is no owner, times CosineTolerance.
            radius = boxSize.Diagonal * Utility.CosineTolerance;

	        found = false;
	        match = null;

	        foreach (KeyValuePair<FaceKey, List<Point3D>> contourData in pointsByFace)
	        {
		        if (contourData.Key.FaceIndex == adjacentFace)
		        {
			        foreach (InitialPoint candidate in contourData.Value)
			        {
				        // A candidate must lie on the same edge, be within the radius, and not be
				        // processed yet.
				        if (candidate.EdgeIndex == point.EdgeIndex && candidate.DistanceTo(location) < radius && !candidate.Processed)
				        {
					        match = candidate;
					        found = true;

					        break;
				        }
			        }
		        }
	        }

	        if (found)
	        {
		        // The point is projected onto the candidate's owner surface, and the match is
		        // marked processed so it is not reused.
		        ownerSurface = match.startPointCurveOwner;
		        ownerSurface.Project(point, out u, out v);
		        match.Processed = true;

		        Vector3D[,] ownerDerivatives = ownerSurface.Evaluate(u, v, 1);
		        ownerDu = ownerDerivatives[1, 0];
		        ownerDv = ownerDerivatives[0, 1];

		        // Parameter order follows onFirst: with it, the point's (u,v) on surface come
		        // first and the owner's parameters second; otherwise the owner's come first and
		        // the point's (s,t) second.
		        if (onFirst)
		        {
			        Vector3D[,] surfaceDerivatives = surface.Evaluate(point.u, point.v, 1);
			        surfaceDu = surfaceDerivatives[1, 0];
			        surfaceDv = surfaceDerivatives[0, 1];

			        Surface.SetTangentData(match, point.u, point.v, u, v, null, 1d, point, surfaceDu, surfaceDv, ownerDu, ownerDv);
		        }
		        else
		        {
			        Vector3D[,] surfaceDerivatives = surface.Evaluate(point.s, point.t, 1);
			        surfaceDu = surfaceDerivatives[1, 0];
			        surfaceDv = surfaceDerivatives[0, 1];

			        Surface.SetTangentData(match, u, v, point.s, point.t, null, 1d, point, ownerDu, ownerDv, surfaceDu, surfaceDv);
		        }
	        }
        }

        #endregion
    }
}
