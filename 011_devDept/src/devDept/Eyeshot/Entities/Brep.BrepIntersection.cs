/*
 * Intersects two Brep solids and returns the intersection points, the 3D intersection curves and
 * the matching trim curves on each solid. IntersectBreps first rejects pairs whose bounding boxes
 * or convex hulls do not touch. It then rebuilds both solids at a shared tolerance and builds
 * reparametrized patches, indexed as [group][face][loop], with a common offset vector. Planar and
 * plane-like pairs are settled directly. The other overlapping pairs are seeded with points by
 * CollectIntersectionPoints, which runs IntersectLoopsReverse, IntersectLoopsForward and an
 * isocurve probe, and are then intersected in parallel through BrepPair.IntersectFaces. The pair
 * sets firstLoopRemovedPts and validSSIs/possibleInts are shared by all these steps: the passes
 * remove pairs from possibleInts as they resolve them, so later steps see only the pairs still
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Serialization;
using devDept.Graphics;
using System.Threading.Tasks;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Boundary Representation (solid)
    /// </summary>
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        #region Methods

        /// <summary>
        /// Outcome: DontTouch when boxes or hulls are apart, or when no seed points and no direct
        /// curves are found. InvalidIntersectionCurves when MergeCurveLoops rejects the joined
        /// curves. UnknownFailure when any face pair leaves its OverlapFlags entry false. Success
        /// otherwise. Output arrays commonTrimCrvs1 and commonTrimCrvs2 stay index-aligned with the
        /// curves fed to MergeCurveLoops.
        /// </summary>
        internal static Geometry.ssiFailureType IntersectBreps(Brep brep1, Brep brep2, out Point3D[] ssiPoints
            , out ICurve[] commonIntCrvs, out ICurve[] commonTrimCrvs1, out ICurve[] commonTrimCrvs2)
        {
            // BrepPair carries the shared tolerance, patches, seed-point pairs and per-pair result
            // slots that the parallel IntersectFaces calls read and fill.
            BrepPair args = new BrepPair();
            args.LeftBrep = brep1;
            args.RightBrep = brep2;

            List<ICurve> allIntCrvs = new List<ICurve>();

            // Empty arrays are assigned up front so that every early DontTouch return leaves the
            // out parameters non-null and empty.
            ssiPoints = new Point3D[] { };
            commonIntCrvs = new ICurve[] { };
            commonTrimCrvs1 = new ICurve[] { };
            commonTrimCrvs2 = new ICurve[] { };

            // The stricter of the two merge tolerances governs the whole run, e.g. 1e-3 and 1e-4
            // give 1e-4. It is used for rebuilding, merging and joining.
            args.Tolerance = Math.Min(args.LeftBrep.mergeTolerance, args.RightBrep.mergeTolerance);

            bool rebuiltFromBox1 = false, rebuiltFromBox2 = false;

            Point3D bMin1, bMax1;
            // The cached box is reused only when local extents exist and no regeneration is
            // pending. In that case the flag records that the solid was not rebuilt here, so it is
            // rebuilt after the hull test.
            if (args.LeftBrep.localMin != null && args.LeftBrep.localMax != null && args.LeftBrep.RegenMode == regenType.NotNeeded)
            {
                bMin1 = args.LeftBrep.BoxMin;
                bMax1 = args.LeftBrep.BoxMax;
                rebuiltFromBox1 = true;
            }
            else
            {
                // Without a usable cached box, the solid is rebuilt first so that GetBoundingBox
                // measures current geometry.
                args.LeftBrep.Rebuild(0d, true);
                args.LeftBrep.GetBoundingBox(out bMin1, out bMax1, true);
            }

            Point3D bMin2, bMax2;
            if (args.RightBrep.localMin != null && args.RightBrep.localMax != null && args.RightBrep.RegenMode == regenType.NotNeeded)
            {
                bMin2 = args.RightBrep.BoxMin;
                bMax2 = args.RightBrep.BoxMax;
                rebuiltFromBox2 = true;
            }
            else
            {
                args.RightBrep.Rebuild(0d, true);
                args.RightBrep.GetBoundingBox(out bMin2, out bMax2, true);
            }

            // The axis-aligned box test is the cheapest rejection and runs before any convex hull
            // is computed.
            if (!Utility.DoOverlapOrTouch(bMin1, bMax1, bMin2, bMax2))
                return Geometry.ssiFailureType.DontTouch;

            // Convex hulls are computed lazily and kept on the solid for later calls.
            if (args.LeftBrep.ConvexHull == null)
                args.LeftBrep.ComputeConvexHull();

            if (args.RightBrep.ConvexHull == null)
                args.RightBrep.ComputeConvexHull();

            // The hull test rejects pairs whose boxes overlap but whose shapes cannot meet, before
            // any surface work starts.
            if (!UtilityEx.DoOverlapOrTouch(args.LeftBrep.ConvexHull, args.RightBrep.ConvexHull))
                return Geometry.ssiFailureType.DontTouch;

            //Rebuilding must be done after TouchConvexHull!!!
            if (args.Tolerance < args.LeftBrep.mergeTolerance)
                args.LeftBrep.Rebuild(args.Tolerance, false);
            else if (rebuiltFromBox1)
                args.LeftBrep.Rebuild(0d, true);

            // A solid whose merge tolerance is looser than the shared one is rebuilt at the shared
            // tolerance. A solid whose box came from the cache gets the rebuild it skipped
            // earlier. The same rule is applied to the left solid just above.
            if (args.Tolerance < args.RightBrep.mergeTolerance)
                args.RightBrep.Rebuild(args.Tolerance, false);
            else if (rebuiltFromBox2)
                args.RightBrep.Rebuild(0d, true);

            // The lower corner of the left box becomes an offset vector. Patches are built with
            // it, and every returned point and curve is translated by it before leaving this
            // method.
            args.Normal2 = new Vector3D(bMin1.X, bMin1.Y, bMin1.Z);

            // Both patch sets are built with the same vector, so left and right patches share one
            // frame for all pairwise tests.
            args.LeftPatches = args.LeftBrep.BuildParametricSurfaces(args.Normal2, true, true);
            args.RightPatches = args.RightBrep.BuildParametricSurfaces(args.Normal2, true, true);

            // Holds (left face index, right face index) pairs that are settled here without the
            // general surface intersection. The set is later passed on as conInts.
            var firstLoopRemovedPts = new HashSet<Tuple<int, int>>();

            // Holds (left loop key, right loop key) pairs whose patches overlap and need the
            // general intersection. CollectIntersectionPoints removes entries from it as it
            // resolves them.
            var validSSIs = new HashSet<Tuple<FaceKey, FaceKey>>();

            var commonIntCrvsList = new List<ICurve>();
            var commonTrimmingCurvesTrimCurves1 = new List<ICurve>();
            var commonTrimmingCurvesTrimCurves2 = new List<ICurve>();

            // The patch arrays are indexed as [group][face][loop]. Group 0 is faceArray, and group
            // g > 0 is inners[g - 1].
            for (int rGr1 = 0; rGr1 < args.LeftPatches.GetLength(0); rGr1++)
            {
                // Every left loop patch is tested against every right loop patch, so the cost
                // grows with the product of the two patch counts.
                for (int fGr1 = 0; fGr1 < args.LeftPatches[rGr1].GetLength(0); fGr1++)
                {
                    for (int i1 = 0; i1 < args.LeftPatches[rGr1][fGr1].Length; i1++)
                    {
                        // The reparametrized surface is the one all planar, box and trim
                        // computations below work on.
                        Surface UV_Surface = args.LeftPatches[rGr1][fGr1][i1].Reparametrized;

                        // Group 0 maps to faceArray and any group g > 0 maps to inners[g - 1],
                        // mirroring the patch layout.
                        var face1 = rGr1 == 0
                            ? args.LeftBrep.faceArray[fGr1]
                            : args.LeftBrep.inners[rGr1 - 1][fGr1];

                        for (int rGr2 = 0; rGr2 < args.RightPatches.GetLength(0); rGr2++)
                        {
                            for (int fGr2 = 0; fGr2 < args.RightPatches[rGr2].GetLength(0); fGr2++)
                            {
                                // The right face is looked up with the same group rule as face1.
                                var face2 = rGr2 == 0
                                    ? args.RightBrep.faceArray[fGr2]
                                    : args.RightBrep.inners[rGr2 - 1][fGr2];

                                for (int i2 = 0; i2 < args.RightPatches[rGr2][fGr2].Length; i2++)
                                {
                                    // The right patch surface is read fresh for each loop i2 of
                                    // the right face.
                                    Surface UV_SurfaceT = args.RightPatches[rGr2][fGr2][i2].Reparametrized;

                                    bool areIntersecting = true;

                                    // A right face index listed in the left face's Innerloops is
                                    // recorded as settled and skipped without any geometric test.
                                    if (face1.Innerloops != null && face1.Innerloops.IndexOf(fGr2) != -1)
                                    {
                                        firstLoopRemovedPts.Add(new Tuple<int, int>(fGr1, fGr2));
                                        continue;
                                    }

                                    //Check intersections by AABB
                                    UV_Surface.ControlBoundingBox(out Point3D bbMin, out Point3D bbMax);
                                    UV_SurfaceT.ControlBoundingBox(out Point3D bbTMin, out Point3D bbTMax);

                                    // Pairs whose control-point boxes are disjoint are skipped.
                                    // For touching pairs the overlap box size is returned and
                                    // scales the tolerance below.
                                    if (!Utility.DoOverlapOrTouchWithIntersectionBox(bbMin, bbMax, bbTMin, bbTMax, out Size3D intersectingBoundingBoxes))
                                        continue;

                                    // The diagonal of the overlap box scales the tolerance tolk.
                                    double diag = intersectingBoundingBoxes.Diagonal;

                                    List<ICurve> trimmingCrvsU = new List<ICurve>();
                                    List<ICurve> trimmingCrvsV = new List<ICurve>();

                                    PlanarSurface TG_plane = null;
                                    PlanarSurface TG_planeB = null;

                                    bool isPlane = false;
                                    bool isPlaneT = false;

                                    Transformation firstTransform = null;
                                    Transformation secondTransform = null;
                                    // The tolerance is relative to the overlap size, e.g. a
                                    // diagonal of 10 gives 1e-6.
                                    double tolk = diag * 1e-7;

                                    ICurve[] intC1 = null;
                                    ICurve[] intC2 = null;

                                    // When the right patch is planar, its plane is used, with the
                                    // flag false and outputs in (left, right) order. When only the
                                    // left patch is planar, the call below swaps the surfaces,
                                    // passes true and swaps the outputs so intC1 still belongs to
                                    // the left patch.
                                    if (UV_SurfaceT is PlanarSurface)
                                    {
                                        areIntersecting = Surface.IntersectPlanar
                                        (
                                              UV_Surface
                                            , UV_SurfaceT
                                            , ((PlanarSurface)UV_SurfaceT).Plane
                                            , false
                                            , tolk
                                            , out intC1
                                            , out intC2
                                        );

                                        // A false result marks a pair settled by the planar
                                        // routine. Its outputs are passed to AddDirectTrims, whose
                                        // paired trim curves are consumed further down. Both
                                        // transforms are still null here, since only the tabulated
                                        // branch sets them.
                                        if (!areIntersecting)
                                            AddDirectTrims
                                            (
                                                  UV_Surface
                                                , UV_SurfaceT
                                                , trimmingCrvsU
                                                , trimmingCrvsV
                                                , firstTransform
                                                , secondTransform
                                                , intC1
                                                , intC2
                                            );
                                    }
                                    else
                                    {
                                        // This branch is reached only when the right patch is not
                                        // planar.
                                        if (UV_Surface is PlanarSurface)
                                        {
                                            areIntersecting = Surface.IntersectPlanar
                                            (
                                                  UV_SurfaceT
                                                , UV_Surface
                                                , ((PlanarSurface)UV_Surface).Plane
                                                , true
                                                , tolk
                                                , out intC2
                                                , out intC1
                                            );

                                            // Same hand-off as the right-planar case, with the
                                            // left patch's plane.
                                            if (!areIntersecting)
                                                AddDirectTrims
                                                (
                                                      UV_Surface
                                                    , UV_SurfaceT
                                                    , trimmingCrvsU
                                                    , trimmingCrvsV
                                                    , firstTransform
                                                    , secondTransform
                                                    , intC1
                                                    , intC2
                                                );
                                        }
                                    }
                                    // A pair still intersecting after the planar checks may
                                    // involve tabulated surfaces that can stand in for a plane.
                                    if (areIntersecting)
                                    {
                                        // Each flag is true only for a TabulatedSurface that
                                        // yields a plane. That call also sets the transform later
                                        // given to AddDirectTrims.
                                        isPlane = UV_Surface is TabulatedSurface && UV_Surface.ObtainTabulatedSrfGoodPlane(out TG_plane, out firstTransform);
                                        isPlaneT = UV_SurfaceT is TabulatedSurface && UV_SurfaceT.ObtainTabulatedSrfGoodPlane(out TG_planeB, out secondTransform);


                                        if (isPlane & isPlaneT)
                                        {
                                            // TabulatedSurface /TabulatedSurface intersection

                                            areIntersecting = Surface.IntersectPlanar
                                            (
                                                  TG_planeB
                                                , TG_plane
                                                , TG_plane.Plane
                                                , true
                                                , tolk
                                                , out intC2
                                                , out intC1
                                            );

                                            if (!areIntersecting)
                                                AddDirectTrims
                                                (
                                                      UV_Surface
                                                    , UV_SurfaceT
                                                    , trimmingCrvsU
                                                    , trimmingCrvsV
                                                    , firstTransform
                                                    , secondTransform
                                                    , intC1
                                                    , intC2
                                                );
                                        }
                                        else
                                        {
                                            if (isPlane)
                                            {
                                                // TabulatedSurface/Surface Intersection
                                                areIntersecting = Surface.IntersectPlanar
                                                (
                                                      UV_SurfaceT
                                                    , TG_plane
                                                    , TG_plane.Plane
                                                    , true
                                                    , tolk
                                                    , out intC2
                                                    , out intC1
                                                );

                                                if (!areIntersecting)
                                                    AddDirectTrims
                                                    (
                                                          UV_Surface
                                                        , UV_SurfaceT
                                                        , trimmingCrvsU
                                                        , trimmingCrvsV
                                                        , firstTransform
                                                        , secondTransform
                                                        , intC1
                                                        , intC2
                                                    );
                                            }
                                            else
                                            {
                                                if (isPlaneT)
                                                {
                                                    // Surface/TabulatedSurface intersection
                                                    areIntersecting = Surface.IntersectPlanar
                                                    (
                                                          UV_Surface
                                                        , TG_planeB
                                                        , TG_planeB.Plane
                                                        , false
                                                        , tolk
                                                        , out intC1
                                                        , out intC2
                                                    );

                                                    if (!areIntersecting)
                                                        AddDirectTrims
                                                        (
                                                              UV_Surface
                                                            , UV_SurfaceT
                                                            , trimmingCrvsU
                                                            , trimmingCrvsV
                                                            , firstTransform
                                                            , secondTransform
                                                            , intC1
                                                            , intC2);
                                                }
                                            }
                                        }
                                    }

                                    // A pair settled without the general intersection is recorded.
                                    // Any paired trim curves it produced become direct common
                                    // curves. Otherwise the loop-pair key goes into validSSIs for
                                    // the general pass.
                                    if (!areIntersecting)
                                    {
                                        firstLoopRemovedPts.Add(new Tuple<int, int>(fGr1, fGr2));

                                        // Curves are used only when both sides produced some.
                                        // Entries at the same index in the U and V lists form one
                                        // pair.
                                        if (trimmingCrvsU.Count > 0 && trimmingCrvsV.Count > 0)
                                        {
                                            for (int p = 0; p < trimmingCrvsU.Count; p++)
                                            {
                                                // The loop runs over the U count and reads the V
                                                // entry with the same index.
                                                var trimCrvU = (TrimCurve)trimmingCrvsU[p];
                                                var trimCrvV = (TrimCurve)trimmingCrvsV[p];

                                                // The 3D intersection curve is a clone of the left
                                                // trim curve's edge, so later translations of it do
                                                // not move that edge.
                                                var intCrv = (ICurve)trimCrvU.Edge.Clone();

                                                if (trimCrvU != null && trimCrvV != null)
                                                {
                                                    // Each trim curve records the group, face and loop
                                                    // it came from.
                                                    trimCrvU.ContourInfo = new FaceKey { FaceIndex = fGr1, LoopIndex = i1, GroupIndex = rGr1 };
                                                    trimCrvV.ContourInfo = new FaceKey { FaceIndex = fGr2, LoopIndex = i2, GroupIndex = rGr2 };

                                                    // Both trim curves get identical start and end
                                                    // InitialPoints, each holding the 3D point and the
                                                    // parameter points on the left and right patches.
                                                    trimCrvU.StartInitialPoint = new InitialPoint(intCrv.StartPoint.X, intCrv.StartPoint.Y, intCrv.StartPoint.Z, trimCrvU.StartPoint.X, trimCrvU.StartPoint.Y, trimCrvV.StartPoint.X, trimCrvV.StartPoint.Y);
                                                    trimCrvU.EndInitialPoint = new InitialPoint(intCrv.EndPoint.X, intCrv.EndPoint.Y, intCrv.EndPoint.Z, trimCrvU.EndPoint.X, trimCrvU.EndPoint.Y, trimCrvV.EndPoint.X, trimCrvV.EndPoint.Y);

                                                    trimCrvV.StartInitialPoint = new InitialPoint(intCrv.StartPoint.X, intCrv.StartPoint.Y, intCrv.StartPoint.Z, trimCrvU.StartPoint.X, trimCrvU.StartPoint.Y, trimCrvV.StartPoint.X, trimCrvV.StartPoint.Y);
                                                    trimCrvV.EndInitialPoint = new InitialPoint(intCrv.EndPoint.X, intCrv.EndPoint.Y, intCrv.EndPoint.Z, trimCrvU.EndPoint.X, trimCrvU.EndPoint.Y, trimCrvV.EndPoint.X, trimCrvV.EndPoint.Y);

                                                    // Linking is tried through the left solid when the
                                                    // right face has inner loops. If that fails and the
                                                    // left face has inner loops, it is tried through the
                                                    // right solid.
                                                    bool trim2IsIntersected = false;
                                                    if (face2.Innerloops != null)
                                                        trim2IsIntersected = args.LeftBrep.LinkTrimCurves(UV_Surface, fGr1, fGr2, trimCrvU, trimCrvV);
                                                    if (!trim2IsIntersected && face1.Innerloops != null)
                                                    {
                                                        // The call on the right solid sets BoundingFaces to
                                                        // {its parent face, fGr1}. Reversing both arrays
                                                        // puts fGr1 first.
                                                        if (args.RightBrep.LinkTrimCurves(UV_SurfaceT, fGr2, fGr1, trimCrvV, trimCrvU))
                                                        {
                                                            Array.Reverse(trimCrvU.BoundingFaces);
                                                            Array.Reverse(trimCrvV.BoundingFaces);
                                                        }
                                                    }
                                                    ((Entity)intCrv).EntityData = new Tuple<int, int>(fGr1, fGr2);

                                                    // The three lists grow together and stay
                                                    // index-aligned for translation and merging below.
                                                    commonIntCrvsList.Add(intCrv);

                                                    commonTrimmingCurvesTrimCurves1.Add(trimCrvU);
                                                    commonTrimmingCurvesTrimCurves2.Add(trimCrvV);
                                                }
                                            }
                                        }
                                    }
                                    else
                                        validSSIs.Add(new Tuple<FaceKey, FaceKey>(new FaceKey { GroupIndex = rGr1, FaceIndex = fGr1, LoopIndex = i1 }, new FaceKey { GroupIndex = rGr2, FaceIndex = fGr2, LoopIndex = i2 }));
                                }
                            }
                        }
                    }
                }
            }

            // These lists are filled inside CollectIntersectionPoints by the trim-curve building
            // passes. They stay index-aligned.
            List<ICurve> intCrvs = new List<ICurve>();
            args.LeftCurves = new List<ICurve>();
            args.RightCurves = new List<ICurve>();

            //Create Dictionary ssiPoints
            var pts = new Dictionary<FacePairKey, List<Point3D>>();
            {
                //Manage connected SSIs:
                //  1) Compute intersection points on intersection curves
                CollectIntersectionPoints(args.LeftBrep, args.RightBrep, args.Normal2, args.LeftPatches, args.RightPatches, false, out pts, firstLoopRemovedPts, validSSIs, intCrvs, args.LeftCurves, args.RightCurves);

                // Points are cloned before translation, so the stored seed points keep the patch
                // frame used by IntersectFaces.
                List<Point3D> allSsiPts = new List<Point3D>(pts.Values.Count);
                foreach (List<Point3D> ssiPtsOnSurface in pts.Values)
                {
                    for (int k = 0; k < ssiPtsOnSurface.Count; k++)
                    {
                        Point3D pt = (Point3D)ssiPtsOnSurface[k].Clone();
                        pt.TransformBy(new Translation(args.Normal2));
                        allSsiPts.Add(pt);
                    }
                }

                ssiPoints = allSsiPts.ToArray();

                // Each entry pairs a (left loop, right loop) key with its seed points. Its index
                // selects the result slots below.
                args.EdgeGroupPairs = pts.ToArray();
                int rLength = args.EdgeGroupPairs.Length;

                // Without seed pairs and without direct curves there is nothing to intersect.
                if (rLength == 0 && commonIntCrvsList.Count == 0)
                    return Geometry.ssiFailureType.DontTouch;

                // The arrays hold one slot per seed pair, so each parallel iteration works in its
                // own index.
                args.TrimmedLeft = new List<ICurve>[rLength];
                args.TrimmedRight = new List<ICurve>[rLength];
                args.ExtraCurves = new List<ICurve>[rLength];

                args.OverlapFlags = new bool[rLength];

                // Both regeneration modes are saved, forced to RegenAndCompile while the face
                // pairs are intersected, and then restored.
                var before_0 = args.LeftBrep.RegenMode;
                {
                    var before_1 = args.RightBrep.RegenMode;
                    args.LeftBrep.RegenMode = regenType.RegenAndCompile;
                    args.RightBrep.RegenMode = regenType.RegenAndCompile;

                    if (rLength != 0)
                    {
                        // One IntersectFaces call runs per seed pair index, in parallel.
                        Parallel.For(0, args.EdgeGroupPairs.Length, args.IntersectFaces);
                    }

                    args.LeftBrep.RegenMode = before_0;
                    args.RightBrep.RegenMode = before_1;
                }
            }


            List<ICurve> trimmingCurves1 = new List<ICurve>();
            List<ICurve> trimmingCurves2 = new List<ICurve>();

            // This translation maps every curve and surface from the patch frame to the output
            // frame.
            Translation tAnimO = new Translation(args.Normal2);

            // Each direct common curve is translated together with its two trim edges and owner
            // surfaces.
            for (int i2 = 0; i2 < commonIntCrvsList.Count; i2++)
            {
                ((Entity)commonIntCrvsList[i2]).TransformBy(tAnimO);
                ((Entity)((TrimCurve)commonTrimmingCurvesTrimCurves1[i2]).Edge).TransformBy(tAnimO);
                ((Entity)((TrimCurve)commonTrimmingCurvesTrimCurves2[i2]).Edge).TransformBy(tAnimO);

                ((TrimCurve)commonTrimmingCurvesTrimCurves1[i2]).OwnerSurface.TransformBy(tAnimO);
                ((TrimCurve)commonTrimmingCurvesTrimCurves2[i2]).OwnerSurface.TransformBy(tAnimO);
            }

            allIntCrvs.AddRange(commonIntCrvsList);
            trimmingCurves1.AddRange(commonTrimmingCurvesTrimCurves1);
            trimmingCurves2.AddRange(commonTrimmingCurvesTrimCurves2);

            // Slots left null by IntersectFaces are skipped.
            for (int e = 0; e < args.TrimmedLeft.Length; e++)
            {
                if (args.TrimmedLeft[e] != null)
                {
                    for (int i3 = 0; i3 < args.TrimmedLeft[e].Count; i3++)
                    {
                        ((Entity)args.TrimmedLeft[e][i3]).TransformBy(tAnimO);

                        // Right-side and extra curves are translated only at indices present in
                        // TrimmedRight, since their counts may differ from TrimmedLeft.
                        if (i3 < args.TrimmedRight[e].Count)
                        {
                            ((Entity)((TrimCurve)args.TrimmedRight[e][i3]).Edge).TransformBy(tAnimO);
                            ((Entity)((TrimCurve)args.ExtraCurves[e][i3]).Edge).TransformBy(tAnimO);

                            ((TrimCurve)args.TrimmedRight[e][i3]).OwnerSurface.TransformBy(tAnimO);
                            ((TrimCurve)args.ExtraCurves[e][i3]).OwnerSurface.TransformBy(tAnimO);
                        }

                        allIntCrvs.Add(args.TrimmedLeft[e][i3]);
                    }

                    // Per-slot trim curves are appended in TrimmedRight/ExtraCurves order,
                    // matching the left-then-right order of the direct lists.
                    trimmingCurves1.AddRange(args.TrimmedRight[e]);
                    trimmingCurves2.AddRange(args.ExtraCurves[e]);
                }
            }

            // Curves built during seed collection share an index with their left and right trim
            // curves, so all three are translated together.
            for (int i4 = 0; i4 < intCrvs.Count; i4++)
            {
                ((Entity)intCrvs[i4]).TransformBy(tAnimO);
                ((Entity)((TrimCurve)args.LeftCurves[i4]).Edge).TransformBy(tAnimO);
                ((Entity)((TrimCurve)args.RightCurves[i4]).Edge).TransformBy(tAnimO);
            }

            allIntCrvs.AddRange(intCrvs);
            trimmingCurves1.AddRange(args.LeftCurves);
            trimmingCurves2.AddRange(args.RightCurves);

            // MergeCurveLoops receives the three lists by reference and may replace them. It
            // returns whether the merged loops are valid.
            if (allIntCrvs.Count > 0)
            {
                //Join "connected" ssiCrvs
                bool isValid = MergeCurveLoops(
                    ref allIntCrvs,
                    ref trimmingCurves1,
                    ref trimmingCurves2,
                    args.Tolerance);

                // Joining uses a tenth of the shared tolerance, e.g. 1e-4 gives 1e-5. An empty
                // join result falls back to the unjoined curves.
                commonIntCrvs = UtilityEx.GetConnectedCurves(allIntCrvs, args.Tolerance / 10);
                if (commonIntCrvs.Length == 0)
                    commonIntCrvs = allIntCrvs.ToArray();

                commonTrimCrvs1 = trimmingCurves1.ToArray();
                commonTrimCrvs2 = trimmingCurves2.ToArray();

                // The out arrays are filled before this return, so callers still get the curves
                // even when the merge reports failure.
                if (!isValid)
                    return Geometry.ssiFailureType.InvalidIntersectionCurves;
            }

            // Any face pair left with a false flag turns an otherwise complete result into
            // UnknownFailure.
            for (int i = 0; i < args.OverlapFlags.Length; i++)
            {
                if (!args.OverlapFlags[i])
                {
                    return Geometry.ssiFailureType.UnknownFailure;
                }
            }

            return Geometry.ssiFailureType.Success;
        }


        /// <summary>
        /// Finds a face adjacent to f1 through the edge that CheckTipology reports for animCrv1. If
        /// that face has f2 among its Innerloops, the matching continuityList entry is copied to
        /// both curves as faceTopology, and BoundingFaces is set to {that face, f2}. Returns true
        /// on the first match, false when the check fails, no parent edge is found or no adjacent
        /// face lists f2.
        /// </summary>
        private bool LinkTrimCurves(Surface UV_Surface, int f1, int f2, TrimCurve animCrv1, TrimCurve animCrv2)
        {
            if (UV_Surface.CheckTipology((ICurve)animCrv1, false, out var _, out int parentLoop, false, false))
            {
                // A parentLoop of -1 means no edge was found, so nothing is linked.
                if (parentLoop != -1)
                {
                    var parents = edgeItems[parentLoop].Parents;

                    for (int i = 0; i < parents.Length; i++)
                    {
                        // f1 is excluded so only the face on the other side of the edge is
                        // searched.
                        if (parents[i] != f1)
                        {
                            var f = faceArray[parents[i]];

                            if (f.Innerloops != null)
                            {
                                for (int j = 0; j < f.Innerloops.Count; j++)
                                {
                                    if (f.Innerloops[j] == f2)
                                    {
                                        animCrv1.faceTopology = f.continuityList[j];
                                        animCrv2.faceTopology = f.continuityList[j];
                                        animCrv1.BoundingFaces = new int[2] { parents[i], f2 };
                                        animCrv2.BoundingFaces = new int[2] { parents[i], f2 };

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
        /// Fills resultTotPts with seed points per (left loop, right loop) key. The reverse pass
        /// runs over every loop group of brep2, the forward pass over every group of brep1, and any
        /// pairs left in possibleInts are then probed with one isocurve. Returns true when any pass
        /// produced points. With oneFaceOnly true, a pass that finds points stops early and the
        /// later passes are skipped.
        /// </summary>
        private static bool CollectIntersectionPoints(
            Brep brep1,
            Brep brep2,
            Vector3D offset,
            Surface.ReparamState[][][] srfs1_boundigBox,
            Surface.ReparamState[][][] srfs2_boundigBox,
            bool oneFaceOnly,
            out Dictionary<FacePairKey, List<Point3D>> resultTotPts,
            HashSet<Tuple<int, int>> conInts,
            HashSet<Tuple<FaceKey, FaceKey>> possibleInts,
            List<ICurve> iCrv,
            List<ICurve> trimmingCurve1,
            List<ICurve> trimmingCurve2)
        {
            // The dictionary is created here, so callers always get a fresh map.
            resultTotPts = new Dictionary<FacePairKey, List<Point3D>>();

            // Group 0 of brep2 is processed first, then each inner group i with patch group i + 1.
            bool isValid = IntersectLoopsReverse(
                brep1,
                brep2,
                0,
                offset,
                srfs1_boundigBox,
                srfs2_boundigBox[0],
                ref resultTotPts,
                oneFaceOnly,
                conInts,
                possibleInts,
                iCrv,
                trimmingCurve1,
                trimmingCurve2);

            for (int i = 0; i < brep2.Inners.Length; i++)
            {
                isValid |= IntersectLoopsReverse(
                    brep1,
                    brep2,
                    i + 1,
                    offset,
                    srfs1_boundigBox,
                    srfs2_boundigBox[i + 1],
                    ref resultTotPts,
                    oneFaceOnly,
                    conInts,
                    possibleInts,
                    iCrv,
                    trimmingCurve1,
                    trimmingCurve2);
            }

            // The forward pass swaps the roles of the solids. It always runs when oneFaceOnly is
            // false, and otherwise only when the reverse pass found nothing.
            if (!isValid || !oneFaceOnly)
            {
                isValid |= IntersectLoopsForward(
                    brep2,
                    brep1,
                    0,
                    offset,
                    srfs1_boundigBox[0],
                    srfs2_boundigBox,
                    ref resultTotPts,
                    oneFaceOnly,
                    conInts,
                    possibleInts,
                    iCrv,
                    trimmingCurve1,
                    trimmingCurve2);

                // The forward pass walks brep1's groups in the same order: group 0, then inner
                // group i as i + 1.
                for (int i = 0; i < brep1.Inners.Length; i++)
                {
                    isValid |= IntersectLoopsForward(
                        brep2,
                        brep1,
                        i + 1,
                        offset,
                        srfs1_boundigBox[i + 1],
                        srfs2_boundigBox,
                        ref resultTotPts,
                        oneFaceOnly,
                        conInts,
                        possibleInts,
                        iCrv,
                        trimmingCurve1,
                        trimmingCurve2);
                }
            }

            // Pairs still in possibleInts had no points found by either pass, so each gets a
            // direct probe.
            if (!isValid || !oneFaceOnly)
            {
                foreach (Tuple<FaceKey, FaceKey> ss in possibleInts)
                {
                    Surface ints1 = srfs1_boundigBox[ss.Item1.GroupIndex][ss.Item1.FaceIndex][ss.Item1.LoopIndex].Reparametrized;
                    Surface ints2 = srfs2_boundigBox[ss.Item2.GroupIndex][ss.Item2.FaceIndex][ss.Item2.LoopIndex].Reparametrized;

                    // The probe is skipped when a revolved surface's center lies along the other
                    // surface's axis or straight directrix.
                    if (!HasParallelAxes(ints1, ints2))
                    {
                        // Only pairs with at least one planar surface are probed.
                        if (Utility.IsPlanar(ints1) || Utility.IsPlanar(ints2))
                        {
                            // Candidate parameter points come from the planar/non-planar routine
                            // at the smaller rebuild tolerance.
                            foreach (PointUv UV in Surface.GetIntersectionCurvePointsBetweenPlanarAndNonPlanar(ints1, ints2, Math.Min(brep1.RebuildTolerance, brep2.RebuildTolerance)))
                            {
                                Interval dominiS = ints1.DomainU;
                                // Only candidates whose U value lies inside ints1's U domain are
                                // probed.
                                if (dominiS.Includes(UV.U, true))
                                {
                                    SurfaceIntersector l1 = new SurfaceIntersector();
                                    List<Point3D> cl1 = new List<Point3D>();

                                    Point3D bbMin, bbMax, bbTMin, bbTMax;
                                    ints1.ControlBoundingBox(out bbMin, out bbMax);
                                    ints2.ControlBoundingBox(out bbTMin, out bbTMax);

                                    Size3D delta;

                                    if (Utility.DoOverlapOrTouchWithIntersectionBox(bbMin, bbMax, bbTMin, bbTMax, out delta))
                                    {
                                        double diag = delta.Diagonal;

                                        TrimCurve animCrv;
                                        Point3D[] pts;

                                        // A parameter-space line at constant U across the full V
                                        // domain is lifted onto the matching isocurve of ints1 and
                                        // intersected with ints2.
                                        Line l = new Line(UV.U, ints1.DomainV.Low, UV.U, ints1.DomainV.High);
                                        var crv = l.GetNurbsForm();
                                        animCrv = crv.CreateTrimCurve(ints1.IsocurveV(UV.U));

                                        pts = l1.IntersectCurveWithSurface(animCrv.Edge, ints2, null, diag, animCrv, ints1, null, null, null);

                                        // Exactly two points are expected. Fewer, more, or two
                                        // points closer than the tolerance product trigger a retry
                                        // along constant V; with both tolerances 1e-3, points
                                        // nearer than 1e-3 count as too close.
                                        if (pts.Length != 2 || Point3D.DistanceSquared(pts[0], pts[1]) < brep1.RebuildTolerance * brep2.RebuildTolerance)
                                        {
                                            Line l2 = new Line(ints1.DomainU.Low, UV.V, ints1.DomainU.High, UV.V);
                                            var crv2 = l2.GetNurbsForm();
                                            animCrv = crv2.CreateTrimCurve(ints1.IsocurveU(UV.V));

                                            pts = l1.IntersectCurveWithSurface(animCrv.Edge, ints2, null, diag, animCrv, ints1, null, null, null);
                                        }

                                        cl1.AddRange(pts);
                                        List<Point3D> imagePoints = new List<Point3D>();
                                        // Every probe point is marked with status -3 before
                                        // resolution; the loop casts each point to InitialPoint.
                                        foreach (Point3D pt in cl1)
                                        {
                                            ((InitialPoint)pt).Status = -3;
                                        }

                                        brep1.ResolveInitialPoints(cl1, ints1, ints2, diag, offset, false, imagePoints);

                                        // Resolved points are stored under the (left loop, right
                                        // loop) key, skipping duplicates within the overlap
                                        // diagonal. Each point actually added sets isValid.
                                        if (imagePoints.Count > 0)
                                        {
                                            FacePairKey cdf = new FacePairKey(ss.Item1, ss.Item2);

                                            if (!resultTotPts.ContainsKey(cdf))
                                                resultTotPts.Add(cdf, new List<Point3D>());

                                            foreach (Point3D pt in imagePoints)
                                                isValid |= Utility.AddUniquePoint(pt, resultTotPts[cdf], delta.Diagonal);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Returns true when one surface is exactly a RevolvedSurface (subclasses do not match),
        /// and the other is either a TabulatedSurface with a straight directrix or a
        /// CylindricalSurface, and the vector from that surface's base point to the revolved center
        /// is parallel to its direction. Both argument orders are checked.
        /// </summary>
        private static bool HasParallelAxes(Surface ints1, Surface ints2)
        {
            if (ints1.GetType() == typeof(RevolvedSurface))
            {
                Point3D revolvedSrfCenter = ((RevolvedSurface)ints1).Center;
                TabulatedSurface tabulated = ints2 as TabulatedSurface;
                // For a straight directrix, its start tangent gives the direction and its start
                // point the base point.
                if (tabulated != null && UtilityEx.IsLine(tabulated.Directrix))
                {
                    Vector3D l1Direction = (Vector3D)tabulated.Directrix.StartTangent.Clone();
                    l1Direction.Normalize();
                    Vector3D vCenter1 = (revolvedSrfCenter - tabulated.Directrix.StartPoint).AsVector;
                    vCenter1.Normalize();

                    if (Vector3D.AreParallel(l1Direction, vCenter1))
                        return true;
                }
                else
                {
                    // A surface that is neither a tabulated surface with a line directrix nor a
                    // cylinder leaves the result false on this side.
                    CylindricalSurface cylinder = ints2 as CylindricalSurface;
                    if (cylinder != null)
                    {
                        Vector3D l1Direction = (Vector3D)cylinder.Axis.Clone();
                        l1Direction.Normalize();
                        Vector3D vCenter1 = (revolvedSrfCenter - cylinder.Center).AsVector;
                        vCenter1.Normalize();

                        if (Vector3D.AreParallel(l1Direction, vCenter1))
                            return true;
                    }
                }
            }

            // The same test with the roles of the two surfaces exchanged.
            if (ints2.GetType() == typeof(RevolvedSurface))
            {
                Point3D revolvedSrfCenter = ((RevolvedSurface)ints2).Center;
                TabulatedSurface tabulated = ints1 as TabulatedSurface;
                if (tabulated != null && UtilityEx.IsLine(tabulated.Directrix))
                {
                    Vector3D l1Direction = (Vector3D)tabulated.Directrix.StartTangent.Clone();
                    l1Direction.Normalize();
                    Vector3D vCenter1 = (revolvedSrfCenter - tabulated.Directrix.StartPoint).AsVector;
                    vCenter1.Normalize();

                    if (Vector3D.AreParallel(l1Direction, vCenter1))
                        return true;
                }
                else
                {
                    CylindricalSurface cylinder = ints1 as CylindricalSurface;
                    if (cylinder != null)
                    {
                        Vector3D l1Direction = (Vector3D)cylinder.Axis.Clone();
                        l1Direction.Normalize();
                        Vector3D vCenter1 = (revolvedSrfCenter - cylinder.Center).AsVector;
                        vCenter1.Normalize();

                        if (Vector3D.AreParallel(l1Direction, vCenter1))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks every face and loop of one group of UV_Surfaces, builds trim curves against all of
        /// UV_SurfacesT, and merges the resolved seed points into resultTotPts. Keys are (this
        /// loop, other loop), so with UV_Surfaces from the left solid they match the reverse pass's
        /// order. Returns true if any pair got points, and returns at once when oneFaceOnly is set
        /// and points are found.
        /// </summary>
        private static bool IntersectLoopsForward(
            Brep brep1,
            Brep brep2,
            int iGr,
            Vector3D offset,
            Surface.ReparamState[][] UV_Surfaces,
            Surface.ReparamState[][][] UV_SurfacesT,
            ref Dictionary<FacePairKey, List<Point3D>> resultTotPts,
            bool oneFaceOnly,
            HashSet<Tuple<int, int>> conInts,
            HashSet<Tuple<FaceKey, FaceKey>> possibleInts,
            List<ICurve> iCrv,
            List<ICurve> trimmingCurve1,
            List<ICurve> trimmingCurve2)
        {
            bool toReturn = false;
            int i, fGr;
            Surface.ReparamState[] UVsT;
            Surface UV_SurfaceT;

            for (fGr = 0; fGr < UV_Surfaces.Length; fGr++)
            {
                UVsT = UV_Surfaces[fGr];
                for (i = 0; i < UVsT.Length; i++)
                {
                    // Missing reparametrizations are computed on demand and written back into the
                    // array element, so later passes reuse them.
                    if (UVsT[i].Reparametrized == null)
                        Surface.Reparametrize(UVsT[i].Original, out UVsT[i].Δ1, out UVsT[i].Δ2, out UVsT[i].Reparametrized);
                    UV_SurfaceT = UVsT[i].Reparametrized;


                    var ssiNoCheck = new List<Tuple<FaceKey, FaceKey>>();

                    // The false flag and the swapped trim lists (trimmingCurve2 before
                    // trimmingCurve1) keep the trim curves filed on the side each solid belongs
                    // to.
                    brep1.BuildTrimCurves(UV_SurfaceT, brep2, fGr, UV_SurfacesT, offset, out var polyCrvsAndThisSsiPts, false, oneFaceOnly, conInts, i, iGr, UVsT[i].Analytic, UVsT[i].Original, iCrv, trimmingCurve2, trimmingCurve1, ssiNoCheck, possibleInts);

                    var cd = new FaceKey { GroupIndex = iGr, FaceIndex = fGr, LoopIndex = i };

                    foreach (FaceKey c in polyCrvsAndThisSsiPts.Keys)
                    {
                        Surface UV_Surface = UV_SurfacesT[c.GroupIndex][c.FaceIndex][c.LoopIndex].Reparametrized;

                        FacePairKey cdf = new FacePairKey(cd, c);

                        bool contains = resultTotPts.ContainsKey(cdf);

                        // Existing points for the key are merged with the new ones rather than
                        // replaced.
                        List<Point3D> fOuter = contains ? resultTotPts[cdf] : new List<Point3D>();

                        List<Point3D> resolvedPts = new List<Point3D>();

                        // Points are resolved with the smaller of the two surface box diagonals as
                        // the tolerance.
                        brep1.ResolveInitialPoints(polyCrvsAndThisSsiPts[c], UV_SurfaceT, UV_Surface, Math.Min(UV_SurfaceT.Unsafe_GetBoundigBox().Diagonal, UV_Surface.Unsafe_GetBoundigBox().Diagonal), offset, true, resolvedPts);

                        List<Point3D> ap = new List<Point3D>(fOuter);

                        UV_SurfaceT.ControlBoundingBox(out Point3D bbMin, out Point3D bbMax);
                        UV_Surface.ControlBoundingBox(out Point3D bbTMin, out Point3D bbTMax);

                        Size3D d = devDept.Geometry.Utility.IntersectionBox(bbMin, bbMax, bbTMin, bbTMax, out Point3D _, out Point3D _);

                        foreach (Point3D pt in resolvedPts)
                        {
                            // Points with status -1 or -2 go through the alternate add routine;
                            // all other statuses use the standard one.
                            if (((InitialPoint)pt).Status != -1 && ((InitialPoint)pt).Status != -2)
                            {
                                Surface.AddUniquePointIntoFOuter(pt, ap, d.Diagonal, UV_SurfaceT, UV_Surface, true);
                            }
                            else
                            {
                                Surface.AddUniquePointIntoFOuter_2(pt, ap, d.Diagonal, UV_SurfaceT, UV_Surface);
                            }
                        }

                        // An empty merge leaves the dictionary unchanged. A first entry for the
                        // key also clears the pair from possibleInts, so the isocurve probe skips
                        // it.
                        if (ap.Count > 0)
                        {
                            toReturn = true;

                            if (!contains)
                            {
                                resultTotPts.Add(cdf, ap);
                                possibleInts.Remove(new Tuple<FaceKey, FaceKey>(cdf.First, cdf.Second));
                            }
                            else
                            {
                                resultTotPts[cdf] = ap;
                            }

                            if (oneFaceOnly)
                                return true;
                        }
                    }

                    // Pairs that the trim-curve builder listed as needing no check are also
                    // dropped from possibleInts.
                    foreach (Tuple<FaceKey, FaceKey> t in ssiNoCheck)
                    {
                        possibleInts.Remove(t);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Walks every face and loop of one right-solid group, builds trim curves against all left
        /// patches, and records seed points under (left loop, this loop) keys. Returns true if any
        /// key got points, and returns early under oneFaceOnly.
        /// </summary>
        private static bool IntersectLoopsReverse(
            Brep brep1,
            Brep brep2,
            int rGr2,
            Vector3D offset,
            Surface.ReparamState[][][] UV_Surfaces,
            Surface.ReparamState[][] UV_SurfacesT,
            ref Dictionary<FacePairKey, List<Point3D>> resultTotPts,
            bool oneFaceOnly,
            HashSet<Tuple<int, int>> conInts,
            HashSet<Tuple<FaceKey, FaceKey>> possibleInts,
            List<ICurve> iCrv,
            List<ICurve> trimmingCurve1,
            List<ICurve> trimmingCurve2)
        {
            bool toReturn = false;

            for (int fGr = 0; fGr < UV_SurfacesT.Length; fGr++)
            {
                Surface.ReparamState[] UVs = UV_SurfacesT[fGr];

                for (int i = 0; i < UVs.Length; i++)
                {
                    if (UVs[i].Reparametrized == null)
                        Surface.Reparametrize(UVs[i].Original, out UVs[i].Δ1, out UVs[i].Δ2, out UVs[i].Reparametrized);

                    Surface UV_SurfaceT = UVs[i].Reparametrized;


                    var ssiNoCheck = new List<Tuple<FaceKey, FaceKey>>();

                    // Passing true selects the reverse orientation, and the trim lists keep their
                    // left/right order.
                    brep1.BuildTrimCurves(UV_SurfaceT, brep2, fGr, UV_Surfaces, offset, out var polyCrvsAndThisSsiPts, true, oneFaceOnly, conInts, i, rGr2, UVs[i].Analytic, UVs[i].Original, iCrv, trimmingCurve1, trimmingCurve2, ssiNoCheck, possibleInts);

                    var cd = new FaceKey { GroupIndex = rGr2, FaceIndex = fGr, LoopIndex = i };

                    foreach (FaceKey c in polyCrvsAndThisSsiPts.Keys)
                    {
                        Surface UV_Surface = UV_Surfaces[c.GroupIndex][c.FaceIndex][c.LoopIndex].Reparametrized;

                        FacePairKey cdf = new FacePairKey(c, cd);

                        bool contains = resultTotPts.ContainsKey(cdf);

                        // When the key exists, ResolveInitialPoints appends straight into the
                        // stored list. Otherwise a new list collects the points.
                        List<Point3D> resultPoints = contains ? resultTotPts[cdf] : new List<Point3D>();

                        // This pass uses the larger of the two box diagonals as the resolution
                        // tolerance.
                        brep1.ResolveInitialPoints(polyCrvsAndThisSsiPts[c], UV_Surface, UV_SurfaceT, Math.Max(UV_Surface.Unsafe_GetBoundigBox().Diagonal, UV_SurfaceT.Unsafe_GetBoundigBox().Diagonal), offset, false, resultPoints);


                        List<Point3D> ap = new List<Point3D>();

                        UV_Surface.ControlBoundingBox(out Point3D bbMin, out Point3D bbMax);
                        UV_SurfaceT.ControlBoundingBox(out Point3D bbTMin, out Point3D bbTMax);

                        Size3D d = devDept.Geometry.Utility.IntersectionBox(bbMin, bbMax, bbTMin, bbTMax, out Point3D _, out Point3D _);

                        // ap receives the resolved points, de-duplicated within the overlap box
                        // diagonal.
                        for (int j = 0; j < resultPoints.Count; j++)
                        {
                            if (((InitialPoint)resultPoints[j]).Status != -1 && ((InitialPoint)resultPoints[j]).Status != -2)
                            {
                                Surface.AddUniquePointIntoFOuter(resultPoints[j], ap, d.Diagonal, UV_Surface, UV_SurfaceT, true);
                            }
                            else
                            {
                                Surface.AddUniquePointIntoFOuter_2(resultPoints[j], ap, d.Diagonal, UV_Surface, UV_SurfaceT);
                            }
                        }


                        // Success is judged on the resolved list, not on ap. Only a new key stores
                        // ap and removes the pair from possibleInts; an existing key keeps its
                        // list with the appended points.
                        if (resultPoints.Count > 0)
                        {
                            toReturn = true;

                            if (!contains)
                            {
                                resultTotPts.Add(cdf, ap);
                                possibleInts.Remove(new Tuple<FaceKey, FaceKey>(cdf.First, cdf.Second));
                            }
                            if (oneFaceOnly)
                                return true;
                        }
                    }

                    // As in the forward pass, pairs listed as needing no check leave possibleInts.
                    foreach (Tuple<FaceKey, FaceKey> t in ssiNoCheck)
                    {
                        possibleInts.Remove(t);
                    }
                }
            }

            return toReturn;
        }


        #endregion
    }
}
