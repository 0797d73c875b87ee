/*
 * Computes the curves where this solid's faces meet a target surface, or a cut plane when no
 * surface is given, along with trim curves that pair each result with the face side and the target
 * side. IntersectWithSurface moves the solid's patches and a reparametrized copy of the target
 * into a frame whose origin is the solid's box minimum, then drops out early when neither the
 * boxes nor the convex hulls touch. Faces that can be solved by a planar intersection produce
 * curves directly. All other faces get start points from edge crossings collected by
 * BuildTrimCurves, which ResolveInitialPoints refines and sorts before the intersection state
 * traces them in parallel. Every result is moved back by the same offset, then merged and chained
 * into the returned curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, System.ICloneable, ISelectableSubItems, IFaceSelectable
    {
        /// <summary>
        /// Returns the chained intersection curves in model coordinates. firstTrims and secondTrims
        /// come back as parallel arrays, one entry for the face side and one for the target side,
        /// or empty when nothing is found or the two lists end up with different counts. A null
        /// surface means the cut plane is intersected instead, turned into a planar surface sized
        /// to the solid. When edgesOnly is true, the per-face planar shortcut is skipped and only
        /// edge crossings are traced.
        /// </summary>
        private ICurve[] IntersectWithSurface(Surface surface, Plane cutPlane, bool edgesOnly, out ICurve[] firstTrims, out ICurve[] secondTrims)
        {
            // Holds everything that IntersectionState.ProcessEdgeGroup reads and writes during the
            // parallel tracing step, so it has to be complete before Parallel.For starts.
            var data = new IntersectionState();
            data.Owner = this;

            // One shared empty array serves as the initial value for both out parameters, so every
            // early return hands back empty trims.
            ICurve[] w = new TrimCurve[0];
            secondTrims = w;
            firstTrims = w;

            Rebuild(0d, true);

            Point3D pmin, pmax;
            // A cached local box takes priority, and the full bounding box is computed only when
            // none is present.
            if (localMin != null)
            {
                pmin = localMin;
                pmax = localMax;
            }
            else GetBoundingBox(out pmin, out pmax, true);

            if (surface == null)
            {
                data.TargetSurface = Surface.CreatePlanarSurface(cutPlane, pmin, pmax);
            }
            else
            {
                data.TargetSurface = surface;
            }

            var size = new Size3D(pmin, pmax);

            // These run before the patch loop below, which skips any face whose CoincidentFaces
            // list is set. Coincident faces are left to the coincident-curve handling in
            // BuildTrimCurves.
            MarkCoincidentPlanarFaces(data.TargetSurface, ref cutPlane);
            MarkSurfaceCoincidences(data.TargetSurface, cutPlane);
            // A clone is reparametrized and translated, not the surface that was passed in.
            var s2 = (Surface)data.TargetSurface.Clone();
            var reparam = default(Surface.ReparamState);
            Surface.Reparametrize(s2, out reparam.UInterval, out reparam.VInterval, out reparam.ReparametrizedSurface);
            s2 = reparam.ReparametrizedSurface;
            // This box is read before the translation that follows, so it is still in model
            // coordinates like pmin and pmax and can take part in the quick rejection test.
            s2.ControlBoundingBox(out data.BoxMin, out data.BoxMax);

            var plane = cutPlane == null ? null : (Plane)cutPlane.Clone();

            // Every shape is moved by minus this offset, which puts the solid's box minimum at the
            // origin. For example, with pmin (10, 20, 5) a point at (12, 20, 5) becomes (2, 0, 0).
            // All results are moved back by plus the same offset before they are returned.
            data.Offset = new Vector3D(pmin.X, pmin.Y, pmin.Z);

            if (plane != (Plane)null)
            {
                // The plane is a clone, so this move leaves the caller's cutPlane in model
                // coordinates.
                plane.TransformBy(new Translation(-1d * data.Offset));
            }
            Surface.TranslateSurface(s2, -1d * data.Offset);
            data.TargetSurface = s2;
            // Patches is indexed as group, then face, then sub-patch. Group 0 maps to faceArray
            // and group i maps to inners[i - 1], which is how the loop below finds each face.
            data.Patches = BuildParametricSurfaces(data.Offset, true, true);
            ComputeConvexHull();
            data.TargetSurface.ComputeConvexHull();

            // The early exit needs both tests to fail. If either the axis-aligned boxes or the
            // convex hulls touch, the work goes on.
            if (!Utility.DoOverlapOrTouch(pmin, pmax, data.BoxMin, data.BoxMax, size.Diagonal) && !UtilityEx.DoOverlapOrTouch(ConvexHull, data.TargetSurface.ConvexHull))
            {
                return new ICurve[0];
            }

            // The box is computed again because the target is now in the shifted frame, and every
            // later overlap test compares it with shifted patches.
            data.TargetSurface.ControlBoundingBox(out data.BoxMin, out data.BoxMax);
            // Entries take the form (face index, -1). BuildTrimCurves is called with faceIndex -1
            // and onlyInvalidNotMatching true, so it builds keys of exactly this shape and skips
            // the edge sides of faces that were already handled here.
            var hashSet = new HashSet<Tuple<int, int>>();
            var directCurves = new List<ICurve>();
            var directFaceTrims = new List<TrimCurve>();
            var directTargetTrims = new List<TrimCurve>();
            for (int i = 0; i < data.Patches.GetLength(0); i++)
            {
                for (int j = 0; j < data.Patches[i].GetLength(0); j++)
                {
                    for (int k = 0; k < data.Patches[i][j].Length; k++)
                    {
                        Surface surface2 = data.Patches[i][j][k].ReparametrizedSurface;
                        // Sub-patch k of face j belongs to the outer face array in group 0 and to
                        // the matching inner array in any other group.
                        Face face = ((i == 0) ? faceArray[j] : inners[i - 1][j]);
                        if (surface2.geo == null)
                        {
                            surface2.BuildAnalyticSurface();
                        }

                        surface2.geo.ControlBoundingBox(out var boxMin, out var boxMax);

                        Surface surface4;
                        // In cut-plane mode each face gets its own planar surface sized to that
                        // patch's control box, so the plane patch stays roughly the size of the
                        // face.
                        if (surface == null && plane != (Plane)null)
                        {
                            surface4 = Surface.CreatePlanarSurface(plane, boxMin, boxMax);
                        }
                        else
                        {
                            surface4 = data.TargetSurface;
                        }

                        // While this stays true, no planar intersection has resolved the face, and
                        // the face is left to edge-crossing tracing. Once an IntersectPlanar call
                        // returns false, the face counts as handled directly.
                        var nullable = true;
                        if (face.CoincidentFaces != null)
                        {
                            // Coincident faces are registered so that edge tracing skips them too.
                            hashSet.Add(Tuple.Create(j, -1));
                            continue;
                        }

                        if (edgesOnly)
                        {
                            continue;
                        }

                        ICurve[] faceTrims = new ICurve[0];
                        ICurve[] targetTrims = new ICurve[0];
                        surface4.ControlBoundingBox(out var boxMin2, out var boxMax2);
                        // The tolerance grows with the region the two surfaces share. For example,
                        // an overlap box of 4 by 3 by 0 has a diagonal of 5, which gives a
                        // tolerance of 5 times Utility.alsn.
                        double tolerance = Utility.IntersectionBox(boxMin, boxMax, boxMin2, boxMax2, out var _, out var _).Diagonal * Utility.alsn;
                        if (surface4 is PlanarSurface)
                        {
                            nullable = Surface.IntersectPlanar(surface2, surface4, plane, invertTrimmingCurves: false, tolerance, out faceTrims, out targetTrims);
                        }
                        else if (surface2 is PlanarSurface)
                        {
                            // The roles are swapped so the planar side is always passed second.
                            // invertTrimmingCurves and the swapped outputs keep faceTrims on the face
                            // and targetTrims on the target.
                            nullable = Surface.IntersectPlanar(surface4, surface2, ((PlanarSurface)surface2).Plane, invertTrimmingCurves: true, tolerance, out targetTrims, out faceTrims);
                        }

                        PlanarSurface transformX = null;
                        PlanarSurface transformY = null;
                        bool transformedX = false;
                        bool transformedY = false;
                        Transformation transformationX = null;
                        Transformation transformationY = null;
                        // When neither side was planar, a tabulated surface whose profile is
                        // planar can still be solved as a planar case. TryGetPlanarProfile
                        // supplies the profile and a transformation, and the trims are later
                        // brought back with the inverse of that transformation.
                        if (nullable)
                        {
                            transformedX = surface2 is TabulatedSurface && surface2.TryGetPlanarProfile(out transformX, out transformationX);
                            transformedY = data.TargetSurface is TabulatedSurface && data.TargetSurface.TryGetPlanarProfile(out transformY, out transformationY);
                            // With both sides tabulated, both profiles are used and the face's
                            // profile plane is the cutting plane. The outputs are swapped so that
                            // faceTrims stays on the face.
                            if (transformedX & transformedY)
                            {
                                nullable = Surface.IntersectPlanar(transformY, transformX, transformX.Plane, invertTrimmingCurves: true, tolerance, out targetTrims, out faceTrims);
                            }
                            else if (transformedX)
                            {
                                nullable = Surface.IntersectPlanar(data.TargetSurface, transformX, transformX.Plane, invertTrimmingCurves: true, tolerance, out targetTrims, out faceTrims);
                            }
                            else if (transformedY)
                            {
                                nullable = Surface.IntersectPlanar(surface2, transformY, transformY.Plane, invertTrimmingCurves: false, tolerance, out faceTrims, out targetTrims);
                            }
                        }

                        if (nullable)
                        {
                            continue;
                        }

                        // A resolved face is recorded even when it yields no trims, so edge
                        // tracing won't look at it again.
                        hashSet.Add(Tuple.Create(j, -1));
                        if (faceTrims.Length == 0)
                        {
                            continue;
                        }

                        // The transformations are inverted in place before they are applied to the
                        // trims, so they map the profile results back onto the original surfaces.
                        if (transformationX != null)
                        {
                            transformationX.Invert();
                        }

                        if (transformationY != null)
                        {
                            transformationY.Invert();
                        }

                        // faceTrims and targetTrims are read as parallel arrays. Entry l2 of each
                        // describes the same intersection curve, and a pair is used only when both
                        // entries are TrimCurve instances.
                        for (int l2 = 0; l2 < faceTrims.Length; l2++)
                        {
                            TrimCurve trimCurve = (TrimCurve)faceTrims[l2];
                            TrimCurve trimCurve2 = (TrimCurve)targetTrims[l2];
                            // The face trim's 3D edge is the model-space curve that is returned.
                            // The two trim curves only carry the parameter-space data for each
                            // side.
                            ICurve curve = trimCurve != null ? trimCurve.Edge : null;
                            if (trimCurve != null && trimCurve2 != null)
                            {
                                if (transformationX != null)
                                {
                                    trimCurve.TransformBy(transformationX);
                                }

                                trimCurve.OwnerSurface = surface2;
                                if (transformationY != null)
                                {
                                    trimCurve2.TransformBy(transformationY);
                                }

                                trimCurve2.OwnerSurface = data.TargetSurface;
                                // For direct results, LoopIndex holds the sub-patch index and
                                // GroupIndex holds the curve's position in the trim array.
                                trimCurve.ContourInfo = new FaceKey
                                {
                                    FaceIndex = j,
                                    LoopIndex = k,
                                    GroupIndex = l2
                                };
                                // Each initial point joins the 3D end of the curve with its 2D
                                // location on the face and on the target. Both trims get identical
                                // start and end points, so the two sides stay tied together.
                                trimCurve.StartInitialPoint = new InitialPoint(curve.StartPoint.X, curve.StartPoint.Y, curve.StartPoint.Z, trimCurve.StartPoint.X, trimCurve.StartPoint.Y, trimCurve2.StartPoint.X, trimCurve2.StartPoint.Y);
                                trimCurve.EndInitialPoint = new InitialPoint(curve.EndPoint.X, curve.EndPoint.Y, curve.EndPoint.Z, trimCurve.EndPoint.X, trimCurve.EndPoint.Y, trimCurve2.EndPoint.X, trimCurve2.EndPoint.Y);
                                trimCurve2.StartInitialPoint = new InitialPoint(curve.StartPoint.X, curve.StartPoint.Y, curve.StartPoint.Z, trimCurve.StartPoint.X, trimCurve.StartPoint.Y, trimCurve2.StartPoint.X, trimCurve2.StartPoint.Y);
                                trimCurve2.EndInitialPoint = new InitialPoint(curve.EndPoint.X, curve.EndPoint.Y, curve.EndPoint.Z, trimCurve.EndPoint.X, trimCurve.EndPoint.Y, trimCurve2.EndPoint.X, trimCurve2.EndPoint.Y);
                                LinkTrimCurves(surface2, j, -1, trimCurve, trimCurve2);
                                directCurves.Add(curve);
                                directFaceTrims.Add(trimCurve);
                                directTargetTrims.Add(trimCurve2);
                            }
                        }
                    }
                }
            }

            // These three lists are filled in step by BuildTrimCurves, so entry n of each
            // describes the same coincident curve.
            var coincidentCurves = new List<ICurve>();
            data.Curves = new List<ICurve>();
            var coincidentSecondTrims = new List<ICurve>();
            var coincidentKeyPairs = new List<Tuple<FaceKey, FaceKey>>();
            // Finds where the solid's edges cross the target surface and groups those crossings by
            // face. Coincident edge curves are also collected into coincidentCurves, data.Curves and coincidentSecondTrims,
            // and faces in hashSet are left out.
            BuildTrimCurves(data.TargetSurface, null, -1, data.Patches, data.Offset, out var dictionary, onlyInvalidNotMatching: true, isSelfIntersection: false, hashSet, -1, -1, reparam.AnalyticSurface, reparam.OriginalSurface, coincidentCurves, data.Curves, coincidentSecondTrims, coincidentKeyPairs, null);
            // Each dictionary entry becomes one group that is traced independently: a face
            // sub-patch key and the edge crossings found on it.
            data.InitialPoints = dictionary.ToArray();
            int groupCount = data.InitialPoints.Length;
            // The method returns early only when neither the edge crossings nor the direct planar
            // path produced anything.
            if (groupCount == 0 && directCurves.Count == 0)
            {
                return new ICurve[0];
            }

            // The arrays are indexed by group so each parallel iteration writes only to its own
            // slot.
            data.IntersectionCurves = new List<ICurve>[groupCount];
            data.TrimCurves1 = new List<ICurve>[groupCount];
            data.TrimCurves2 = new List<ICurve>[groupCount];
            if (groupCount != 0)
            {
                for (int m2 = 0; m2 < data.InitialPoints.Length; m2++)
                {
                    KeyValuePair<FaceKey, List<Point3D>> keyValuePair = data.InitialPoints[m2];
                    List<Point3D> value = keyValuePair.Value;
                    FaceKey key = keyValuePair.Key;
                    // Here the key's GroupIndex selects the patch group, FaceIndex selects the
                    // face and LoopIndex selects the sub-patch.
                    Surface s3 = data.Patches[key.GroupIndex][key.FaceIndex][key.LoopIndex].ReparametrizedSurface;
                    s3.ControlBoundingBox(out var boxMin3, out var boxMax3);
                    data.IntersectionCurves[m2] = new List<ICurve>();
                    data.TrimCurves1[m2] = new List<ICurve>();
                    data.TrimCurves2[m2] = new List<ICurve>();
                    // The diagonal of the overlap between the patch and the target boxes acts as
                    // both the planarity tolerance scale and the approximate curve length for
                    // tracing.
                    double diagonal = Utility.IntersectionBox(boxMin3, boxMax3, data.BoxMin, data.BoxMax, out var _, out var _).Diagonal;
                    Face face2 = ((key.GroupIndex == 0) ? faceArray[key.FaceIndex] : Inners[key.GroupIndex - 1][key.FaceIndex]);
                    // Stays null when the face is not planar, and RefineInitialPoints then
                    // receives no plane.
                    Plane plane2 = null;
                    // The planarity test runs at most once per face. HasBooleanPlane is set even
                    // when the face is not planar, which caches a negative result as a null
                    // BooleanPlane. The cached plane is in model coordinates, shifted by
                    // data.Offset like the patches.
                    if (face2.HasBooleanPlane)
                    {
                        if (face2.BooleanPlane != null)
                        {
                            plane2 = (Plane)face2.BooleanPlane.Clone();
                            plane2.Translate(-1d * data.Offset);
                        }
                    }
                    else
                    {
                        if (s3.IsPlanar(diagonal * Utility.RelativeTolerance, out plane2))
                        {
                            face2.BooleanPlane = (Plane)plane2.Clone();
                            face2.BooleanPlane.Translate(data.Offset);
                        }

                        face2.HasBooleanPlane = true;
                    }

                    // Refining can remove points. A group left empty keeps its original entry and
                    // is not resolved.
                    Surface.RefineInitialPoints(s3, data.TargetSurface, plane2, mergeTolerance, value, diagonal);
                    if (value.Count > 0)
                    {
                        List<Point3D> sortedPoints = new List<Point3D>();
                        // The refined points are traced, snapped and ordered, and the ordered list
                        // replaces the raw crossings for this group.
                        ResolveInitialPoints(value, s3, data.TargetSurface, diagonal, data.Offset, null, sortedPoints);
                        data.InitialPoints[m2] = new KeyValuePair<FaceKey, List<Point3D>>(keyValuePair.Key, sortedPoints);
                    }
                }

                // RegenMode is switched to RegenAndCompile for the duration of the parallel
                // tracing and restored afterwards.
                regenType regenMode = RegenMode;
                RegenMode = regenType.RegenAndCompile;
                // Each group index is processed once, in no guaranteed order. The per-group lists
                // created above are where each iteration's results are expected to go.
                Parallel.For(0, groupCount, new Action<int, ParallelLoopState>(data.ProcessEdgeGroup));
                RegenMode = regenMode;
            }

            var allCurves = new List<ICurve>();
            var allFirstTrims = new List<ICurve>();
            var allSecondTrims = new List<ICurve>();
            // The inverse of the earlier shift, which returns every curve, trim edge and owner
            // surface to model coordinates.
            var transformation = new Translation(data.Offset);
            for (int n2 = 0; n2 < directFaceTrims.Count; n2++)
            {
                ((Entity)directFaceTrims[n2].Edge).TransformBy(transformation);
                ((Entity)directTargetTrims[n2].Edge).TransformBy(transformation);
                directFaceTrims[n2].OwnerSurface.TransformBy(transformation);
                directTargetTrims[n2].OwnerSurface.TransformBy(transformation);
            }

            allCurves.AddRange(directCurves);
            allFirstTrims.AddRange(directFaceTrims);
            allSecondTrims.AddRange(directTargetTrims);
            // Entry curveIndex of coincidentCurves, data.Curves and coincidentSecondTrims is
            // treated as one coincident result, so the three lists have to be the same length.
            for (int curveIndex = 0; curveIndex < coincidentCurves.Count; curveIndex++)
            {
                ((Entity)coincidentCurves[curveIndex]).TransformBy(transformation);
                ((Entity)((TrimCurve)data.Curves[curveIndex]).Edge).TransformBy(transformation);
                ((Entity)((TrimCurve)coincidentSecondTrims[curveIndex]).Edge).TransformBy(transformation);
            }

            allCurves.AddRange(coincidentCurves);
            allFirstTrims.AddRange(data.Curves);
            allSecondTrims.AddRange(coincidentSecondTrims);
            for (int n3 = 0; n3 < data.IntersectionCurves.Length; n3++)
            {
                if (data.IntersectionCurves[n3] == null)
                {
                    continue;
                }

                for (int n4 = 0; n4 < data.IntersectionCurves[n3].Count; n4++)
                {
                    allCurves.Add(data.IntersectionCurves[n3][n4]);
                    // Traced trims are added only when the group has any. When a group has curves
                    // without trims, the trim lists come out shorter than the curve list.
                    if (data.TrimCurves1[n3] != null && data.TrimCurves1[n3].Count > 0)
                    {
                        TrimCurve trimCurve3 = (TrimCurve)data.TrimCurves1[n3][n4];
                        TrimCurve trimCurve4 = (TrimCurve)data.TrimCurves2[n3][n4];
                        ((Entity)trimCurve3.Edge).TransformBy(transformation);
                        ((Entity)trimCurve4.Edge).TransformBy(transformation);
                        trimCurve3.OwnerSurface.TransformBy(transformation);
                        trimCurve4.OwnerSurface.TransformBy(transformation);
                        allFirstTrims.Add(trimCurve3);
                        allSecondTrims.Add(trimCurve4);
                    }
                }
            }
            if (allCurves.Count <= 0)
            {
                return new ICurve[0];
            }

            // mergeTolerance is used both for merging loops and for chaining, so curve ends that
            // close a gap smaller than that value are treated as connected.
            MergeCurveLoops(ref allCurves, ref allFirstTrims, ref allSecondTrims, mergeTolerance);
            // When the two trim lists differ in length the pairing is broken, and the out
            // parameters keep the empty arrays they were given at the start.
            if (allFirstTrims.Count == allSecondTrims.Count)
            {
                firstTrims = allFirstTrims.ToArray();
                secondTrims = allSecondTrims.ToArray();
            }

            // Returns groups of curves that connect end to end within mergeTolerance. Each group
            // becomes one returned curve.
            List<List<ICurve>> chains = UtilityEx.ChainCurves(allCurves, mergeTolerance, false, false);
            ICurve[] chainedCurves = new ICurve[chains.Count];
            for (int n5 = 0; n5 < chains.Count; n5++)
            {
                List<ICurve> chain = chains[n5];
                if (chain.Count == 1)
                {
                    chainedCurves[n5] = chain[0];
                    continue;
                }

                // Chains are flattened into their individual pieces, so a composite member adds
                // its segments rather than being nested inside the new CompositeCurve.
                List<ICurve> chainPieces = new List<ICurve>();
                foreach (ICurve item in chain)
                {
                    foreach (ICurve individualCurve in item.GetIndividualCurves())
                    {
                        chainPieces.Add(individualCurve);
                    }
                }

                chainedCurves[n5] = new CompositeCurve(chainPieces, false);
            }

            return chainedCurves;
        }

        /// <summary>
        /// Checks the direction of a curve against the orientation of two surfaces at the curve's
        /// start point. A null curve gives false. The order of iss and jss matters, because
        /// swapping them flips the cross product and usually the result.
        /// </summary>
        private static bool IsInwardCrossing(ICurve curve, Surface iss, Surface jss, double tol)
        {
            bool result = false;
            if (curve != null)
            {
                // The start point is inverted onto each surface separately, because the two
                // surfaces have unrelated parameterizations.
                iss.PointInversion(curve.StartPoint, tol, out var uOut, out var vOut);
                jss.PointInversion(curve.StartPoint, tol, out var uOut2, out var vOut2);
                Vector3D vector3D = iss.NormalAt(uOut, vOut);
                Vector3D v = jss.NormalAt(uOut2, vOut2);
                Vector3D vector3D2 = Vector3D.Cross(vector3D, v);
                vector3D2.Normalize();
                curve.StartTangent.Normalize();
                // True when the tangent points against or across the cross product of the normals.
                // For example, normals (0, 0, 1) and (1, 0, 0) have the cross product (0, 1, 0),
                // so a tangent of (0, -1, 0) gives -1 and true, while (0, 1, 0) gives 1 and false.
                result = Vector3D.Dot(vector3D2, curve.StartTangent) < Utility.RelativeTolerance;
            }

            return result;
        }

        /// <summary>
        /// Traces each InitialPoint in points between surf and tsurface, snaps it onto both
        /// surfaces, and writes the ordered traced points into pointsSorted. Every element of
        /// points must be an InitialPoint, or the cast fails. A null direction lets each point
        /// choose its own direction.
        /// </summary>
        private void ResolveInitialPoints(List<Point3D> points, Surface surf, Surface tsurface, double approxCrvLen, Vector3D sum, bool? direction, List<Point3D> pointsSorted)
        {
            List<Point3D> tracedPoints = new List<Point3D>();
            for (int i = 0; i < points.Count; i++)
            {
                InitialPoint initialPoint = (InitialPoint)points[i];
                // Stays true for points that are not on an edge. For an edge with a single parent
                // it becomes false.
                bool singleFace = true;
                if (initialPoint.EdgeIndex > -1)
                {
                    Edge edge = Edges[initialPoint.EdgeIndex];
                    // singleFace is true for points with no edge, and for points on an edge whose two
                    // parents are the same face, such as a seam.
                    singleFace = edge.Parents.Length > 1 && edge.Parents[0] == edge.Parents[1];
                }

                // Without an explicit direction, the point traces across its trim's iso direction:
                // an isoDirOfTrim of false means tracing along U.
                bool alongU = (direction.HasValue ? direction.Value : (!initialPoint.isoDirOfTrim));
                // Only a point that hasn't been processed yet is classified. One that was already
                // handled, for example through PropagateInitialPoint, is traced as a boundary
                // point without being classified again.
                if (!initialPoint.Processed)
                {
                    bool onBoundary = alongU
                        ? Surface.ClassifyAlongU(initialPoint, surf, tsurface, approxCrvLen) == PointClassification.OnBoundary
                        : Surface.ClassifyAlongV(initialPoint, surf, tsurface, approxCrvLen) == PointClassification.OnBoundary;
                    Surface.TraceInitialPoint(initialPoint, surf, tsurface, tracedPoints, approxCrvLen, alongU, onBoundary, singleFace);
                    initialPoint.Processed = true;
                }
                else
                {
                    Surface.TraceInitialPoint(initialPoint, surf, tsurface, tracedPoints, approxCrvLen, alongU, true, singleFace);
                }

                // The point is snapped onto both surfaces. isPoint1 selects the face-side
                // parameters for surf and the target-side parameters for tsurface.
                Surface.SnapInitialPoint(initialPoint, surf, isPoint1: true, approxCrvLen);
                Surface.SnapInitialPoint(initialPoint, tsurface, isPoint1: false, approxCrvLen);
            }

            // sum is the offset of the shifted frame, passed so the sort can work from geometric
            // position.
            Surface.SortInitialPoints(surf, tsurface, approxCrvLen, tracedPoints, sum, orderByGeometryPos: true, ref pointsSorted);
        }

        /// <summary>
        /// For a crossing on an edge shared by two faces, finds the matching unprocessed crossing
        /// on the neighbouring face, marks it as processed and copies derivative data to it. This
        /// lets the neighbour reuse the work instead of tracing from scratch. onFirstSurface tells
        /// whether surface is parameterized by the point's (u, v) or by its (s, t).
        /// </summary>
        private void PropagateInitialPoint(InitialPoint point, Point3D location, Surface surface, Dictionary<FaceKey, List<Point3D>> pointsByFace, bool onFirstSurface, int faceIndex)
        {
            // Edges with fewer than two parents have no neighbouring face, so there is nothing to
            // pass on.
            if (Edges[point.EdgeIndex].Parents.Length < 2)
            {
                return;
            }

            Edge edge = Edges[point.EdgeIndex];
            // If faceIndex is the first parent, the neighbour is the second. In every other case
            // the neighbour is taken to be the first parent.
            int otherFace = faceIndex == edge.Parents[0] ? edge.Parents[1] : edge.Parents[0];

            Point3D boxMin, boxMax;
            if (point.startPointCurveOwner != null)
            {
                point.startPointCurveOwner.ControlBoundingBox(out boxMin, out boxMax);
            }
            else
            {
                surface.ControlBoundingBox(out boxMin, out boxMax);
            }

            // The match tolerance scales with the owner patch's box, or with the surface's box
            // when the point has no owner. For example, a box diagonal of 50 gives 50 times
            // Utility.RelativeTolerance.
            double tolerance = new Size3D(boxMin, boxMax).Diagonal * Utility.RelativeTolerance;

            bool found = false;
            InitialPoint match = null;
            foreach (KeyValuePair<FaceKey, List<Point3D>> pair in pointsByFace)
            {
                if (pair.Key.FaceIndex != otherFace)
                {
                    continue;
                }

                // A candidate must lie on the same edge, sit within tolerance and be unprocessed.
                // The break leaves only this inner loop, so when more than one entry holds a
                // match, the last one found is kept.
                foreach (InitialPoint candidate in pair.Value)
                {
                    if (candidate.EdgeIndex == point.EdgeIndex && candidate.DistanceTo(location) < tolerance && !candidate.Processed)
                    {
                        match = candidate;
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                return;
            }

            Surface owner = match.startPointCurveOwner;
            // The point is projected onto the match's own patch to get that side's parameters,
            // which may differ from the point's own.
            owner.Project(point, Utility.alsn, false, out double u, out double v);
            match.Processed = true;
            // With first order requested, element [1,0] is the U derivative and [0,1] is the V
            // derivative.
            Vector3D[,] ownerDerivatives = owner.Evaluate(u, v, 1);
            Vector3D ownerDu = ownerDerivatives[1, 0];
            Vector3D ownerDv = ownerDerivatives[0, 1];

            // The argument order places the face-side parameters and derivatives first and the
            // target side second, so which side comes from surface depends on onFirstSurface.
            if (onFirstSurface)
            {
                Vector3D[,] derivatives = surface.Evaluate(point.u, point.v, 1);
                Surface.SetInitialPointDerivatives(match, point.u, point.v, u, v, null, 1d, point, derivatives[1, 0], derivatives[0, 1], ownerDu, ownerDv);
                return;
            }

            Vector3D[,] derivatives2 = surface.Evaluate(point.s, point.t, 1);
            Surface.SetInitialPointDerivatives(match, u, v, point.s, point.t, null, 1d, point, ownerDu, ownerDv, derivatives2[1, 0], derivatives2[0, 1]);
        }

        /// <summary>
        /// Intersects every usable edge of this solid with surface and returns the crossings in
        /// pointsByFace, grouped by face sub-patch. A faceIndex of -1 means surface is a standalone
        /// target, and any other value means it is that face of other. skipPairs removes edge
        /// sides. When curves is not null, edges lying on surface are recorded as coincident curves
        /// through AddIntersectionCurvePairs instead of producing points.
        /// </summary>
        private void BuildTrimCurves(Surface surface, Brep other, int faceIndex, Surface.ReparamState[][][] patches, Vector3D offset, out Dictionary<FaceKey, List<Point3D>> pointsByFace, bool onlyInvalidNotMatching, bool isSelfIntersection, HashSet<Tuple<int, int>> skipPairs, int firstIndex, int secondIndex, AnalyticSurf analyticSurface, Surface originalSurface, List<ICurve> curves, List<ICurve> trims1, List<ICurve> trims2, List<Tuple<FaceKey, FaceKey>> keyPairs, HashSet<Tuple<FaceKey, FaceKey>> visitedPairs)
        {
            pointsByFace = new Dictionary<FaceKey, List<Point3D>>();
            bool coincidenceCheck = false;
            Plane plane = null;
            // The analytic form is built when it is missing, because the box and the convex hull
            // below are read from surface.geo.
            if (surface.geo == null)
            {
                surface.BuildAnalyticSurface();
            }

            Point3D boxMin, boxMax;
            // The target's box is computed once and stored on geo, so later calls reuse it.
            if (surface.geo.BoxMin != null)
            {
                boxMin = surface.geo.BoxMin;
                boxMax = surface.geo.BoxMax;
            }
            else
            {
                surface.geo.ControlBoundingBox(out boxMin, out boxMax);
                surface.geo.localMin = boxMin;
                surface.geo.localMax = boxMax;
            }

            double diagonal = new Size3D(boxMin, boxMax).Diagonal;
            // The planarity tolerance is relative to the target's size. For example, a diagonal of
            // 200 gives 200 times Utility.RelativeTolerance.
            double planarTolerance = diagonal * Utility.RelativeTolerance;
            // For a face of other, the face's cached plane is used or, the first time, computed
            // and cached, in the same way as in IntersectWithSurface. For a standalone target,
            // planarity alone turns on the coincidence filter.
            if (faceIndex > -1)
            {
                Face face = other.Faces[faceIndex];
                if (face.HasBooleanPlane && face.BooleanPlane != null)
                {
                    plane = (Plane)face.BooleanPlane.Clone();
                    plane.Translate(-1d * offset);
                }
                else if (!face.HasBooleanPlane)
                {
                    if (surface.IsPlanar(planarTolerance, out plane))
                    {
                        face.BooleanPlane = (Plane)plane.Clone();
                        face.BooleanPlane.Translate(offset);
                    }

                    face.HasBooleanPlane = true;
                }

                if (face.CoincidentFaces != null)
                {
                    coincidenceCheck = true;
                }
            }
            else if (surface.IsPlanar(planarTolerance, out plane))
            {
                coincidenceCheck = true;
            }

            var intersector = new SurfaceIntersector();
            for (int edgeIndex = 0; edgeIndex < Edges.Length; edgeIndex++)
            {
                Edge edge = Edges[edgeIndex];
                if (edge.Parents == null || edge.Kind == EdgeKind.Degenerate)
                {
                    continue;
                }

                int skippedSide = -1;
                if (skipPairs != null)
                {
                    // The order of the pair depends on onlyInvalidNotMatching. For example, with
                    // faceIndex -1 and an edge between faces 3 and 7, the key (3, -1) in skipPairs
                    // makes skip0 true.
                    Tuple<int, int> pair0 = onlyInvalidNotMatching ? Tuple.Create(edge.Parents[0], faceIndex) : Tuple.Create(faceIndex, edge.Parents[0]);
                    bool skip0 = skipPairs.Contains(pair0);
                    bool skip1 = false;
                    if (edge.Parents.Length == 2)
                    {
                        Tuple<int, int> pair1 = onlyInvalidNotMatching ? Tuple.Create(edge.Parents[1], faceIndex) : Tuple.Create(faceIndex, edge.Parents[1]);
                        skip1 = skipPairs.Contains(pair1);
                    }

                    // For self-intersection, one listed side removes the whole edge. Otherwise the
                    // edge is dropped only when both sides are listed, and skippedSide records the
                    // single side to leave out.
                    if (isSelfIntersection)
                    {
                        if (skip0 | skip1)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (skip0 & skip1)
                        {
                            continue;
                        }

                        skippedSide = skip0 ? 0 : skip1 ? 1 : -1;
                    }
                }

                bool coincidentParent = false;
                for (int p = 0; p < edge.Parents.Length; p++)
                {
                    // Notes whether any parent face has a coincidence list, which decides below
                    // whether crossings get the boundary check.
                    coincidentParent |= Faces[edge.Parents[p]].CoincidentFaces != null;
                }

                // When the filter is on, an edge is dropped if either parent lists faceIndex as
                // coincident, because such edges lie on the target and are not treated as
                // crossings.
                if (coincidenceCheck)
                {
                    bool notCoincident = true;
                    for (int p = 0; p < edge.Parents.Length; p++)
                    {
                        List<int> coincident = Faces[edge.Parents[p]].CoincidentFaces;
                        if (coincident != null)
                        {
                            for (int n = 0; n < coincident.Count; n++)
                            {
                                notCoincident &= coincident[n] != faceIndex;
                            }
                        }
                    }

                    if (!notCoincident)
                    {
                        continue;
                    }
                }

                ICurve edgeCurve;
                // With a zero offset the edge's own curve is used as is. Otherwise a translated
                // clone is made, and its vertices are deep-copied before they are moved, so the
                // stored edge geometry is left where it was.
                if (offset.IsZero)
                {
                    edgeCurve = edge.Curve;
                }
                else
                {
                    edgeCurve = (ICurve)edge.Curve.Clone();
                    Transformation translation = Transformation.CreateTranslation(-1d * offset);
                    ((Entity)edgeCurve).TransformBy(translation);
                    if (((Entity)edge.Curve).Vertices != null)
                    {
                        ((Entity)edgeCurve).Vertices = Utility.DeepCopy(((Entity)edge.Curve).Vertices);
                        foreach (Point3D vertex in ((Entity)edgeCurve).Vertices)
                        {
                            vertex.TransformBy(translation);
                        }
                    }
                }

                // Sub-patches are reparametrized only when needed. The updated state is written
                // back into patches so later edges on the same face reuse it.
                Surface[] firstSurfaces = new Surface[patches[edge.ShellIndex][edge.Parents[0]].Length];
                for (int z = 0; z < firstSurfaces.Length; z++)
                {
                    Surface.ReparamState patch = patches[edge.ShellIndex][edge.Parents[0]][z];
                    if (patch.ReparametrizedSurface == null)
                    {
                        Surface.Reparametrize(patch.OriginalSurface, out patch.UInterval, out patch.VInterval, out patch.ReparametrizedSurface);
                        patches[edge.ShellIndex][edge.Parents[0]][z] = patch;
                    }

                    firstSurfaces[z] = patch.ReparametrizedSurface;
                }

                Surface[] secondSurfaces = new Surface[0];
                if (edge.Parents.Length > 1)
                {
                    secondSurfaces = new Surface[patches[edge.ShellIndex][edge.Parents[1]].Length];
                    for (int z = 0; z < secondSurfaces.Length; z++)
                    {
                        Surface.ReparamState patch = patches[edge.ShellIndex][edge.Parents[1]][z];
                        if (patch.ReparametrizedSurface == null)
                        {
                            Surface.Reparametrize(patch.OriginalSurface, out patch.UInterval, out patch.VInterval, out patch.ReparametrizedSurface);
                            patches[edge.ShellIndex][edge.Parents[1]][z] = patch;
                        }

                        secondSurfaces[z] = patch.ReparametrizedSurface;
                    }
                }

                // An edge with one parent, or a seam whose two parents are the same face, is
                // passed to the second-side lookup as a self loop.
                bool selfLoop = edge.Parents.Length <= 1 || edge.Parents[0] == edge.Parents[1];
                int firstLoop = 0;
                int secondLoop = 0;
                int firstSide = 0;
                int secondSide = 1;
                FindSurfaceForTrim(firstSurfaces, out Surface firstSurface, edgeIndex, false, ref firstLoop, out TrimCurve firstTrim);
                FindSurfaceForTrim(secondSurfaces, out Surface secondSurface, edgeIndex, selfLoop, ref secondLoop, out TrimCurve secondTrim);
                // If the first side has no patch or is being skipped, the second side takes its
                // place as the only side, and firstSide becomes 1. When neither side is usable,
                // the edge is skipped.
                if (firstSurface == null || skippedSide == 0)
                {
                    if (secondSurface == null || skippedSide == 1)
                    {
                        continue;
                    }

                    firstSurface = secondSurface;
                    firstLoop = secondLoop;
                    firstTrim = secondTrim;
                    firstSide = 1;
                    secondSurface = null;
                    secondLoop = -1;
                    secondTrim = null;
                    secondSide = 0;
                }

                firstSurface.ControlBoundingBox(out _, out _);
                edgeCurve.GetNurbsForm().GetApproximatedBoundingBox(out Point3D curveMin, out Point3D curveMax);
                // The edge's approximate box is tested against the target's box, and overlapSize
                // gets the size of their intersection.
                bool overlap = Utility.DoOverlapOrTouchWithIntersectionBox(curveMin, curveMax, boxMin, boxMax, out Size3D overlapSize);
                Point3D[] points = new Point3D[0];
                if (overlap)
                {
                    double curveDiagonal = new Size3D(curveMin, curveMax).Diagonal;
                    // The overlap diagonal sets the tolerance unless it is no larger than
                    // mergeTolerance. In that case the curve's own diagonal is used instead: with
                    // mergeTolerance 0.001 and an overlap diagonal of 0.0005, a curve with a box
                    // diagonal of 12 gives 12.
                    double intersectionTolerance = overlapSize.Diagonal > mergeTolerance ? overlapSize.Diagonal : curveDiagonal;
                    surface.geo.ComputeConvexHull();
                    // An edge is skipped when its tessellation's hull misses the target's hull, or
                    // when the circle-on-axis test holds at intersectionTolerance times
                    // mergeTolerance.
                    if (!UtilityEx.DoOverlapOrTouch(Edge.TessellateToMesh(edgeCurve, curveDiagonal), surface.geo.ConvexHull) || IsCircleOnAxisSurface(surface, edgeCurve, intersectionTolerance * mergeTolerance))
                    {
                        continue;
                    }

                    double curveTolerance = mergeTolerance / 10d;
                    // An edge lying on the surface within a tenth of mergeTolerance is sent to
                    // AddIntersectionCurvePairs. When that call reports success, the edge adds no
                    // crossing points.
                    if (curves != null && surface.IsCurveOnSurface(edgeCurve, curveTolerance, 5) && AddIntersectionCurvePairs(surface, faceIndex, patches, onlyInvalidNotMatching, firstIndex, secondIndex, curves, trims1, trims2, keyPairs, visitedPairs, edgeCurve, edge, edgeIndex, curveTolerance, skipPairs))
                    {
                        continue;
                    }

                    // When no existing trim was found on a side, a trim is built from the curve's
                    // NURBS form and its Edge is set to the curve, so the intersector always
                    // receives a trim.
                    if (firstTrim == null)
                    {
                        firstTrim = edgeCurve.GetNurbsForm().GetTrimCurve();
                        firstTrim.Edge = edgeCurve;
                    }

                    if (secondTrim == null)
                    {
                        secondTrim = edgeCurve.GetNurbsForm().GetTrimCurve();
                        secondTrim.Edge = edgeCurve;
                    }

                    ICurve trimEdge = firstTrim != null ? firstTrim.Edge : edgeCurve;
                    points = intersector.IntersectCurveWithSurface(trimEdge, surface, plane, intersectionTolerance, firstTrim, firstSurface, analyticSurface, originalSurface, offset);
                    // Crossings on coincident geometry are checked for lying on a face boundary.
                    // Each point is compared in model coordinates, using a translated clone
                    // because the vertices are stored unshifted.
                    if (coincidenceCheck | coincidentParent)
                    {
                        for (int w = 0; w < points.Length; w++)
                        {
                            InitialPoint point = (InitialPoint)points[w];
                            InitialPoint translated = (InitialPoint)point.Clone();
                            translated.TransformBy(new Translation(offset));
                            Vertex start = (Vertex)Vertices[edge.StartPointIndex];
                            Vertex end = (Vertex)Vertices[edge.EndPointIndex];
                            // A much tighter tolerance is used here. For example, an intersection
                            // tolerance of 12 gives 1.2e-5.
                            double vertexTolerance = intersectionTolerance * 1e-06;
                            // A crossing at the edge's start vertex is a boundary point if another
                            // edge meeting at that vertex touches faceIndex.
                            if (Point3D.AreEqual(translated, start, vertexTolerance))
                            {
                                for (int cp = 0; cp < start.Parents.Length; cp++)
                                {
                                    if (start.Parents[cp] != edgeIndex && EdgeTouchesFace(faceIndex, Edges[start.Parents[cp]]))
                                    {
                                        point.onFaceBoundary = true;
                                        break;
                                    }
                                }
                            }

                            if (Point3D.AreEqual(translated, end, vertexTolerance))
                            {
                                for (int cs = 0; cs < end.Parents.Length; cs++)
                                {
                                    if (end.Parents[cs] != edgeIndex && EdgeTouchesFace(faceIndex, Edges[end.Parents[cs]]))
                                    {
                                        point.onFaceBoundary = true;
                                        break;
                                    }
                                }
                            }

                            // Still unflagged crossings next to a coincident parent are compared
                            // with every loop edge of the face in other. A hit counts only if that
                            // loop edge also touches one of this edge's parent faces, and the
                            // first hit stops both loops.
                            if (coincidentParent && faceIndex != -1 && !point.onFaceBoundary)
                            {
                                Face otherFace = other.Faces[faceIndex];
                                for (int loop = 0; loop < otherFace.Loops.Length; loop++)
                                {
                                    for (int seg = 0; seg < otherFace.Loops[loop].Segments.Length; seg++)
                                    {
                                        Edge loopEdge = other.Edges[otherFace.Loops[loop].Segments[seg].CurveIndex];
                                        ICurve loopCurve = loopEdge.Curve;
                                        loopCurve.ClosestPointTo(translated, out double param);
                                        Point3D closest = loopCurve.PointAt(param);
                                        if (Point3D.AreEqual(translated, closest, vertexTolerance))
                                        {
                                            for (int p = 0; p < edge.Parents.Length; p++)
                                            {
                                                if (other.EdgeTouchesFace(edge.Parents[p], loopEdge))
                                                {
                                                    point.onFaceBoundary = true;
                                                    break;
                                                }
                                            }

                                            if (point.onFaceBoundary)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    if (point.onFaceBoundary)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // For a standalone target, points are added even when the boxes don't overlap, in
                // which case the array is empty. Each side that isn't skipped gets the same
                // points, labelled with its own loop, trim and patch.
                if (faceIndex == -1 || overlap)
                {
                    if (skippedSide != firstSide)
                    {
                        AddEdgePoints(pointsByFace, points, edge, firstSide, firstLoop, edgeIndex, firstTrim, firstSurface, onlyInvalidNotMatching);
                    }

                    if (secondSurface != null && skippedSide != secondSide)
                    {
                        AddEdgePoints(pointsByFace, points, edge, secondSide, secondLoop, edgeIndex, secondTrim, secondSurface, onlyInvalidNotMatching);
                    }
                }
            }
        }
    }
}
