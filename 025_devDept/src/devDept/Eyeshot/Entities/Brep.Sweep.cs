/*
 * Builds boundary-representation bodies by sweeping a profile, plus each curve in
 * gapsBetweenMultipleProfiles, along a path. SweepProfile builds the whole topology one path
 * segment at a time with BuildRevolvedTopology, using shared vertex and edge lists so that each
 * segment reuses the previous segment's end ring. It adds planar caps on open paths.
 * RevolveArcSurface, SweepArcCapped, SweepCurveSegments and ExtrudeLineSegment each build the
 * piece for one path curve or run of curves. Each of them revolves, sweeps or extrudes, then cuts
 * the piece with the planes from the Utility gap helpers through SplitByPlanes and joins halves
 * with MergeTangentFaces.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Boundary Representation, a topological model with Vertices, <see cref="Edge">Edges</see>, and <see cref="Face">Faces</see>.
    /// </summary>
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        /// <summary>
        /// Returns one Brep for the whole path. The main profile and every extra profile are swept
        /// over every path segment, and vertices, edges and faces go into shared lists whose
        /// current counts become the index offsets for the next segment. On a closed path, the
        /// faces from the extra profiles are kept apart in otherFaces as one array per segment. On
        /// an open path they join the main face list.
        /// </summary>
        internal static Brep SweepProfile(ICurve path, ICurve profile, IList<ICurve> gapsBetweenMultipleProfiles, double tolerance, bool addCaps, sweepMethodType sweepMethod, bool checkPathClosure)
        {
            ICurve[] overAllCurves;

            // overAllCurves holds the segments that both loops below walk in order, and every
            // stored vertex and edge index depends on that order.
            Utility.PreProcessSweep(path, tolerance, true, out overAllCurves, checkPathClosure);

            // The sweep works on clones of the profile and of each extra curve, never on the
            // caller's instances.
            ICurve localProfile = (ICurve)profile.Clone();

            var overallList = new List<ICurve>();
            if (gapsBetweenMultipleProfiles != null)
            {
                for (int i = 0; i < gapsBetweenMultipleProfiles.Count; i++)
                {
                    overallList.Add((ICurve)gapsBetweenMultipleProfiles[i].Clone());
                }
            }

            // Caps are only added at the two free ends of an open path. On a closed path the last
            // segment joins the first, so addCaps has no effect.
            var addCaps2 = !path.IsClosed && addCaps;
            var vertices = new List<Point3D>();
            var edges = new List<Brep.Edge>();
            var faces = new List<Brep.Face>();
            var otherFaces = new List<Face[]>();

            // There is one slot per profile: slot 0 is the main profile and slot i + 1 is
            // overallList[i]. They collect the first segment's start edges and the last segment's
            // end edges to bound the caps.
            Brep.Loop[] loopForEnd = new Brep.Loop[overallList.Count + 1];
            Brep.Loop[] loopForStart = new Brep.Loop[overallList.Count + 1];

            // This planarity tolerance scales with the profile and not with the tolerance
            // argument: a bounding-box diagonal of 10 gives 0.01.
            var tol = Surface.SurfaceBoundingBox(new ICurve[] { localProfile }).Diagonal * 0.001;

            Plane planeForStart;
            // The plane IsPlanar writes supplies the start cap's normal (AxisZ) and in-plane
            // direction (AxisX).
            localProfile.IsPlanar(tol, out planeForStart);

            for (int i = 0; i < overAllCurves.Length; i++)
            {
                Point3D[] tempVertices;
                Brep.Edge[] tempEdges;
                Brep.Face[] tempLoops;
                Brep.OrientedEdge[] startOEdges;
                Brep.OrientedEdge[] endOEdges;
                // Passing the current list counts lets the helper write global indices. For every
                // segment after the first, it shifts them back by one ring so that the new faces
                // start on the previous segment's end vertices and end edges.
                BuildRevolvedTopology(overAllCurves, i, localProfile, tolerance, vertices.Count, edges.Count, sweepMethod, out tempVertices, out tempEdges, out tempLoops, out startOEdges, out endOEdges);

                // The helper's arrays can hold null slots, such as the unused start-ring slots of
                // a segment that reuses earlier entities. Only filled entries are appended, which
                // keeps list positions equal to the indices it wrote.
                vertices.AddRange(tempVertices.Where(p => p != null));
                edges.AddRange(tempEdges.Where(p => p != null));
                faces.AddRange(tempLoops);

                // Only the open ends matter for capping: the start loop comes from the first
                // segment and the end loop from the last.
                if (i == 0)
                {
                    loopForStart[0] = new Brep.Loop(startOEdges, false);
                }

                if (i == (overAllCurves.Length - 1))
                {
                    loopForEnd[0] = new Brep.Loop(endOEdges);
                }
            }

            // On a closed path the first segment was written with negative indices that point back
            // at the last segment's entities. Now that the final totals are known, they are handed
            // to AdjustNegativeIndices together with the faces built so far.
            if (path.IsClosed)
            {
                // ToArray creates a new array, but it holds the same Face objects as the faces
                // list.
                var numA = faces.ToArray();

                AdjustNegativeIndices(vertices.Count, edges.Count, ref edges, ref numA);
            }

            // Each extra profile goes through the same per-segment build as the main profile and
            // continues the shared vertex and edge numbering after it.
            for (int i = 0; i < (overallList.Count); i++)
            {
                // Records where this profile's face arrays begin in otherFaces, so that only those
                // arrays are adjusted below.
                var beforeFacesCount = otherFaces.Count;

                for (int n = 0; n < overAllCurves.Length; n++)
                {
                    Point3D[] tempVertices;
                    Brep.Edge[] tempEdges;
                    Brep.Face[] tempLoops;
                    Brep.OrientedEdge[] startOEdges;
                    Brep.OrientedEdge[] endOEdges;

                    BuildRevolvedTopology(overAllCurves, n, overallList[i], tolerance, vertices.Count, edges.Count, sweepMethod, out tempVertices, out tempEdges, out tempLoops, out startOEdges, out endOEdges);
                    vertices.AddRange(tempVertices.Where(p => p != null));
                    edges.AddRange(tempEdges.Where(p => p != null));

                    // On a closed path each segment's faces for this profile stay a separate
                    // array. On an open path they are merged into the main face list and capped
                    // with it.
                    if (path.IsClosed)
                    {
                        otherFaces.Add(tempLoops);
                    }
                    else
                    {
                        faces.AddRange(tempLoops);
                    }

                    if (n == 0)
                    {
                        loopForStart[i + 1] = new Brep.Loop(startOEdges, false);
                    }

                    if (n == (overAllCurves.Length - 1))
                    {
                        loopForEnd[i + 1] = new Brep.Loop(endOEdges);
                    }
                }

                if (path.IsClosed)
                {
                    // Resolves this profile's negative back-references, one segment array at a
                    // time, using the totals that include this profile.
                    for (int n = beforeFacesCount; n < otherFaces.Count; n++)
                    {
                        var numA = otherFaces[n];

                        AdjustNegativeIndices(vertices.Count, edges.Count, ref edges, ref numA);
                    }
                }
            }

            // The two caps take face indices faces.Count and faces.Count + 1, right after every
            // side face.
            if (addCaps2)
            {
                Plane planeForEnd;

                localProfile.IsPlanar(tol, out planeForEnd);

                // vertices[0] is the first vertex of the first segment's start ring, because
                // BuildRevolvedTopology writes the start ring at offset 0 for the first segment of
                // a path that does not close on itself.
                PlanarSurf startPlane = new PlanarSurf((Point3D)vertices[0].Clone(), planeForStart.AxisZ, planeForStart.AxisX, faces.Count);

                // The end cap is anchored at localProfile.StartPoint. It takes its orientation
                // from planeForEnd, which is computed from the same localProfile as planeForStart.
                PlanarSurf endPlane = new PlanarSurf((Point3D)localProfile.StartPoint.Clone(), planeForEnd.AxisZ, planeForEnd.AxisX, faces.Count + 1);

                AddPlanarFacePair(faces, startPlane, endPlane, loopForStart, loopForEnd, false);
            }

            return new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), otherFaces.ToArray(), tolerance);
        }

        /// <summary>
        /// Builds the piece for the arc curves[index]. With no cut plane from
        /// AdjustGapsPositioning, the whole arc is revolved at once. Otherwise the arc is split at
        /// its mid parameter. Each half is revolved, or, where its end has a plane, swept along the
        /// half arc joined to a straight line. Each half is then cut by its own plane and the
        /// halves are merged. Returns one Brep, which may be null, or two unmerged Breps when
        /// merging fails and mergeRequired is false.
        /// </summary>
        private static Brep[] RevolveArcSurface(ICurve[] curves, int index, ICurve profile, IList<ICurve> gapsBetweenMultipleProfiles, double tolerance, bool addCaps, bool closedPath, bool mergeRequired)
        {
            Arc arc = (Arc)curves[index];
            Plane[] planes = new Plane[2];
            Brep firstBrep, secondBrep;
            IList<ICurve> localGaps;
            ICurve firstPath, localProfile;
            Arc firstArc, secondArc;
            ICurve secondPath;
            bool splitSucceeded;
            Brep mergedBrep;
            Brep.Face[] trimmedFaces;
            // Half of the profile size is passed to AdjustGapsPositioning here, whereas the other
            // segment builders pass the full size.
            double profileSize = Utility.GetProfileSize(profile);
            Line linesInProfile;
            Line linesInProfileEnd;

            Utility.AdjustGapsPositioning(curves, index, profile, gapsBetweenMultipleProfiles, profileSize / 2, out linesInProfile, out linesInProfileEnd, out planes[0], out planes[1], out localProfile, out localGaps, closedPath);

            firstBrep = null;
            firstPath = new CompositeCurve(arc);

            // With no plane at either end, clones of the original profile and gaps replace what
            // AdjustGapsPositioning returned. They are revolved through arc.AngleInRadians about
            // the arc plane's AxisZ at the arc center.
            if (planes[0] == null && planes[1] == null)
            {
                localProfile = (ICurve)profile.Clone();

                if (gapsBetweenMultipleProfiles != null)
                {
                    localGaps = new ICurve[gapsBetweenMultipleProfiles.Count];
                    for (int i = 0; i < gapsBetweenMultipleProfiles.Count; i++)
                    {
                        localGaps[i] = (ICurve)gapsBetweenMultipleProfiles[i].Clone();
                    }
                }
                else
                {
                    localGaps = gapsBetweenMultipleProfiles;
                }

                // The revolution is capped whenever a merge or caps are requested, and it is
                // flipped afterwards.
                firstBrep = RevolveCurve(localProfile, localGaps, 0, arc.AngleInRadians, arc.Plane.AxisZ, arc.Center, mergeRequired | addCaps, tolerance);
                firstBrep.FlipNormal();
            }
            else
            {
                // Rotates the profile and gaps by half the arc angle so that they sit at the arc's
                // mid parameter, where both halves begin.
                Utility.RotateProfiles(profile, gapsBetweenMultipleProfiles, arc.AngleInRadians / 2, arc, out localProfile, out localGaps);

                // The first half is built from Domain.Mid back to Domain.Low, so it starts where
                // the rotated profile now sits.
                firstArc = new Arc(arc.Plane, arc.Center, arc.Radius, arc.Domain.Mid, arc.Domain.Low);
                firstPath = new CompositeCurve(firstArc);

                // Runs the start line the same way as this backwards half before it is appended
                // after the arc.
                linesInProfile.Reverse();

                if (planes[0] != null)
                {
                    ((CompositeCurve)firstPath).CurveList.Add(linesInProfile);
                }

                // A line was appended only if the start plane exists. Then the composite is joined
                // into one curve, swept with rotation-minimizing frames and caps, and flipped.
                // Otherwise the half arc is simply revolved and keeps RevolveCurve's orientation.
                if (((CompositeCurve)firstPath).CurveList.Count > 1)
                {
                    firstPath = Surface.JoinCurves(new List<ICurve> { firstPath })[0];
                    firstBrep = SweepProfile(firstPath, localProfile, localGaps, tolerance, true, sweepMethodType.RotationMinimizingFrames, true);
                    firstBrep.FlipNormal();
                }
                else
                {
                    firstBrep = RevolveCurve(localProfile, localGaps, 0, firstArc.AngleInRadians, firstArc.Plane.AxisZ, firstArc.Center, true, tolerance);
                }
            }

            // The first half is cut only by the start plane. Its success flag is combined with the
            // second half's before any merge.
            splitSucceeded = SplitByPlanes(firstBrep, new Plane[] { planes[0], null }, mergeRequired | addCaps);

            // In the whole-arc case the single revolved piece is returned, whatever the split
            // reported.
            if (planes[0] == null && planes[1] == null)
            {
                return new Brep[] { firstBrep };
            }

            // The second half runs from Domain.Mid to Domain.High, continuing from the shared mid
            // profile.
            secondArc = new Arc(arc.Plane, arc.Center, arc.Radius, arc.Domain.Mid, arc.Domain.High);
            secondPath = new CompositeCurve(secondArc);

            // An end plane means the second half is swept along the half arc followed by the end
            // line, without flipping. Otherwise it is revolved and flipped.
            if (planes[1] != null)
            {
                ((CompositeCurve)secondPath).CurveList.Add(linesInProfileEnd);
                secondPath = Surface.JoinCurves(new List<ICurve> { secondPath })[0];
                secondBrep = SweepProfile(secondPath, localProfile, localGaps, tolerance, true, sweepMethodType.RotationMinimizingFrames, true);
            }
            else
            {
                secondBrep = RevolveCurve(localProfile, localGaps, 0, secondArc.AngleInRadians, secondArc.Plane.AxisZ, secondArc.Center, true, tolerance);
                secondBrep.FlipNormal();
            }

            // With no end plane and no caps requested, the last entry of secondBrep.Faces is
            // dropped. Every edge's Parents is cleared first, since the face array changes.
            if (planes[1] == null && !addCaps)
            {
                trimmedFaces = secondBrep.Faces;
                foreach (Brep.Edge edge in secondBrep.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref trimmedFaces, trimmedFaces.Length - 1);
                secondBrep.Faces = trimmedFaces;
            }

            splitSucceeded &= SplitByPlanes(secondBrep, new Plane[] { null, planes[1] }, mergeRequired | addCaps);

            mergedBrep = null;
            // A merge is tried only if both cuts succeeded. A null merge falls back to returning
            // both halves unless mergeRequired is set, in which case the null result is returned
            // inside the array.
            if (secondBrep != null)
            {
                if (splitSucceeded)
                {
                    mergedBrep = MergeTangentFaces(firstBrep, secondBrep);
                }

                if (mergedBrep == null && !mergeRequired)
                {
                    return new Brep[] { firstBrep, secondBrep };
                }
            }

            return new Brep[] { mergedBrep };
        }

        /// <summary>
        /// Builds the piece for one arc by revolution only. Utility.SplitArcAtGaps may return a
        /// single arc (secondArc null) or two parts, each with its own optional cut plane. Each
        /// part is revolved, cut and, for two parts, merged as in RevolveArcSurface. Returns one
        /// Brep, which may be null, or two when merging fails and mergeRequired is false.
        /// </summary>
        private static Brep[] SweepArcCapped(ICurve[] curves, int index, ICurve profile, IList<ICurve> gapsBetweenMultipleProfiles, double tolerance, bool addCaps, bool closedPath, bool mergeRequired)
        {
            Plane[] planes = new Plane[2];
            Arc firstArc;
            Arc secondArc;
            ICurve localProfile;
            IList<ICurve> localGaps;

            Utility.SplitArcAtGaps(curves, index, profile, gapsBetweenMultipleProfiles, tolerance, out firstArc, out secondArc, out planes[0], out planes[1], out localProfile, out localGaps, closedPath, false);

            // capEnds is true whenever there are two parts, even with mergeRequired and addCaps
            // both false.
            bool capEnds = secondArc != null | mergeRequired | addCaps;

            Brep firstBrep = RevolveCurve(localProfile, localGaps, 0, firstArc.AngleInRadians, firstArc.Plane.AxisZ, firstArc.Center, capEnds, tolerance);

            // A single part takes both planes in one call. With two parts, each part is cut only
            // by the plane at its own end.
            bool splitSucceeded = SplitByPlanes(firstBrep, new Plane[] { planes[0], secondArc == null ? planes[1] : null }, mergeRequired | addCaps);

            // A single part is flipped and returned directly, and the split result is not
            // consulted.
            if (secondArc == null)
            {
                firstBrep.FlipNormal();
                return new Brep[] { firstBrep };
            }

            // With no start plane and no caps requested, the last face of the first part is
            // dropped after clearing every edge's Parents.
            if (planes[0] == null && !addCaps)
            {
                Brep.Face[] trimmedFaces = firstBrep.Faces;
                foreach (Brep.Edge edge in firstBrep.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref trimmedFaces, trimmedFaces.Length - 1);
                firstBrep.Faces = trimmedFaces;
            }

            // Only the second part is flipped here. In the two-part case firstBrep keeps
            // RevolveCurve's orientation.
            Brep secondBrep = RevolveCurve(localProfile, localGaps, 0, secondArc.AngleInRadians, secondArc.Plane.AxisZ, secondArc.Center, capEnds, tolerance);
            secondBrep.FlipNormal();

            // Same trim as for the first part, applied when there is no end plane.
            if (planes[1] == null && !addCaps)
            {
                Brep.Face[] trimmedFaces = secondBrep.Faces;
                foreach (Brep.Edge edge in secondBrep.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref trimmedFaces, trimmedFaces.Length - 1);
                secondBrep.Faces = trimmedFaces;
            }

            splitSucceeded &= SplitByPlanes(secondBrep, new Plane[] { null, planes[1] }, mergeRequired | addCaps);

            // As in RevolveArcSurface, the merge runs only after both cuts succeed, and a failed
            // merge gives two pieces unless mergeRequired is set.
            Brep mergedBrep = null;
            if (secondBrep != null)
            {
                if (splitSucceeded)
                {
                    mergedBrep = MergeTangentFaces(firstBrep, secondBrep);
                }

                if (mergedBrep == null && !mergeRequired)
                {
                    return new Brep[] { firstBrep, secondBrep };
                }
            }

            return new Brep[] { mergedBrep };
        }

        /// <summary>
        /// Sweeps a run of curves starting at curves[index]. When AdjustGapsPositioning gives a cut
        /// plane for the first or last curve, that curve is peeled off into its own startPath or
        /// endPath: a line is replaced by a straight segment, and an arc is split at its mid
        /// parameter, with its outer half joined to the profile line. Up to three Breps (start,
        /// middle, end) are swept, with the profile carried across joints, trimmed, cut and merged.
        /// Returns null when any cut fails.
        /// </summary>
        private static Brep SweepCurveSegments(ICurve[] curves, int index, ICurve path, ICurve profile, ICurve[] gapsBetweenMultipleProfiles, double tolerance, bool addCaps, bool mergeRequired, sweepMethodType sweepMethod, bool closedPath)
        {
            Plane[] planes = new Plane[2];
            ICurve startPath = null;
            ICurve endPath = null;
            bool startRemoved = false;
            Plane jointFrame = null;

            // The path is cloned because its CurveList is edited below, where curves are removed
            // or replaced by half arcs.
            ICurve localPath = (ICurve)path.Clone();
            ICurve localProfile = (ICurve)profile.Clone();
            ICurve[] localGaps = null;

            if (gapsBetweenMultipleProfiles != null)
            {
                localGaps = gapsBetweenMultipleProfiles.Select(pe => (ICurve)pe.Clone()).ToArray();
            }

            if (localPath is CompositeCurve)
            {
                CompositeCurve composite = (CompositeCurve)localPath;
                Plane unusedPlane;

                if (composite.CurveList[0] is Line)
                {
                    double profileSize = Utility.GetProfileSize(localProfile);
                    Line linesInProfile;
                    Line linesInProfileEnd;
                    ICurve adjustedProfile;
                    IList<ICurve> adjustedGaps;

                    // Only the start plane is kept from this call. The adjusted profile and gaps
                    // are adopted below whether or not a plane was found.
                    Utility.AdjustGapsPositioning(curves, index, localProfile, localGaps, profileSize, out linesInProfile, out linesInProfileEnd, out planes[0], out unusedPlane, out adjustedProfile, out adjustedGaps, closedPath);

                    // The straight start piece spans from the start of linesInProfile to the end
                    // of linesInProfileEnd.
                    Line joinedLine = new Line(linesInProfile.StartPoint, linesInProfileEnd.EndPoint);

                    // Only with a start plane is the first line taken out of the composite.
                    // startRemoved records the shift for the curve index used at the end.
                    if (planes[0] != null)
                    {
                        startPath = joinedLine;
                        composite.CurveList.RemoveAt(0);
                        startRemoved = true;
                    }

                    localProfile = adjustedProfile;
                    localGaps = adjustedGaps != null ? adjustedGaps.ToArray() : null;
                }
                else if (composite.CurveList[0] is Arc)
                {
                    double profileSize = Utility.GetProfileSize(localProfile);
                    Line linesInProfile;
                    Line linesInProfileEnd;
                    ICurve adjustedProfile;
                    IList<ICurve> adjustedGaps;

                    Utility.AdjustGapsPositioning(curves, index, localProfile, localGaps, profileSize, out linesInProfile, out linesInProfileEnd, out planes[0], out unusedPlane, out adjustedProfile, out adjustedGaps, closedPath);

                    if (planes[0] != null)
                    {
                        Arc startArc = (Arc)curves[index];

                        // The outer half runs from t0 to Mid, with linesInProfile placed before
                        // it. Both are then joined into a single curve when there is more than
                        // one.
                        ICurve joinedPath = new CompositeCurve(new Arc(startArc.Plane, startArc.Center, startArc.Radius, startArc.Domain.t0, startArc.Domain.Mid));
                        ((CompositeCurve)joinedPath).CurveList.Insert(0, linesInProfile);

                        if (((CompositeCurve)joinedPath).CurveList.Count > 1)
                        {
                            joinedPath = Surface.JoinCurves(new List<ICurve> { joinedPath })[0];
                        }
                        else
                        {
                            joinedPath = ((CompositeCurve)joinedPath).CurveList[0];
                        }

                        startPath = joinedPath;

                        // The composite keeps the inner half, from Mid to t1, so the middle sweep
                        // starts where startPath ends. In this branch the adjusted profile is
                        // adopted only when a start plane exists.
                        composite.CurveList[0] = new Arc(startArc.Plane, startArc.Center, startArc.Radius, startArc.Domain.Mid, startArc.Domain.t1);

                        localProfile = adjustedProfile;
                        localGaps = adjustedGaps != null ? adjustedGaps.ToArray() : null;
                    }
                }

                // lastIndex is read after any start removal. It is -1 when the only curve was
                // removed, which skips both end branches.
                int lastIndex = composite.CurveList.Count - 1;

                if (lastIndex >= 0 && composite.CurveList[lastIndex] is Line)
                {
                    double profileSize = Utility.GetProfileSize(localProfile);
                    // Maps the composite position back into curves. For example, with index 3 and
                    // four curves of which the first was removed, lastIndex is 2 and curveIndex is
                    // 3 + 2 + 1 = 6.
                    int curveIndex = startRemoved ? index + lastIndex + 1 : index + lastIndex;
                    Line linesInProfile;
                    Line linesInProfileEnd;
                    ICurve unusedProfile;
                    IList<ICurve> unusedGaps;

                    // Only planes[1] is taken from this call. The profile and gaps it adjusts are
                    // discarded, so the profile chosen for the start stays in use.
                    Utility.AdjustGapsPositioning(curves, curveIndex, localProfile, localGaps, profileSize, out linesInProfile, out linesInProfileEnd, out unusedPlane, out planes[1], out unusedProfile, out unusedGaps, closedPath);

                    if (planes[1] != null)
                    {
                        endPath = new Line(linesInProfile.StartPoint, linesInProfileEnd.EndPoint);
                        composite.CurveList.RemoveAt(lastIndex);
                    }
                }
                else if (lastIndex >= 0 && composite.CurveList[lastIndex] is Arc)
                {
                    double profileSize = Utility.GetProfileSize(localProfile);
                    int curveIndex = startRemoved ? index + lastIndex + 1 : index + lastIndex;
                    Line linesInProfile;
                    Line linesInProfileEnd;
                    ICurve unusedProfile;
                    IList<ICurve> unusedGaps;

                    Utility.AdjustGapsPositioning(curves, curveIndex, localProfile, localGaps, profileSize, out linesInProfile, out linesInProfileEnd, out unusedPlane, out planes[1], out unusedProfile, out unusedGaps, closedPath);

                    if (planes[1] != null)
                    {
                        Arc endArc = (Arc)curves[curveIndex];

                        // For an end arc, the outer half runs from Mid to t1 followed by
                        // linesInProfileEnd. The composite keeps the inner half, from t0 to Mid.
                        ICurve joinedPath = new CompositeCurve(new Arc(endArc.Plane, endArc.Center, endArc.Radius, endArc.Domain.Mid, endArc.Domain.t1));
                        ((CompositeCurve)joinedPath).CurveList.Add(linesInProfileEnd);

                        if (((CompositeCurve)joinedPath).CurveList.Count > 1)
                        {
                            joinedPath = Surface.JoinCurves(new List<ICurve> { joinedPath })[0];
                        }
                        else
                        {
                            joinedPath = ((CompositeCurve)joinedPath).CurveList[0];
                        }

                        endPath = joinedPath;

                        composite.CurveList[lastIndex] = new Arc(endArc.Plane, endArc.Center, endArc.Radius, endArc.Domain.t0, endArc.Domain.Mid);
                    }
                }
            }

            Brep startBrep = null;
            if (startPath != null)
            {
                // Every piece is swept with caps on. Caps that are not wanted are removed by the
                // trims further down.
                startBrep = SweepProfile(startPath, localProfile, localGaps, tolerance, true, sweepMethod, true);
            }

            Brep middleBrep = null;
            // A middle piece exists when the path is a single curve or when curves remain in the
            // composite after peeling.
            if (!(localPath is CompositeCurve) || ((CompositeCurve)localPath).CurveList.Count > 0)
            {
                // The profile is carried from the end of startPath onto the first middle curve.
                // jointFrame is shared by ref across every AlignProfileAtJoint call. Each gap
                // curve is aligned first with false, then the profile with true.
                if (startPath != null)
                {
                    ICurve firstCurve = localPath.GetIndividualCurves()[0];

                    if (localGaps != null)
                    {
                        for (int i = 0; i < localGaps.Length; i++)
                        {
                            Utility.AlignProfileAtJoint(localGaps[i], startPath, firstCurve, ref jointFrame, sweepMethod, false);
                        }
                    }

                    Utility.AlignProfileAtJoint(localProfile, startPath, firstCurve, ref jointFrame, sweepMethod, true);
                }

                middleBrep = SweepProfile(localPath, localProfile, localGaps, tolerance, true, sweepMethod, true);
            }

            Brep endBrep = null;
            if (endPath != null)
            {
                // The profile is walked joint by joint to reach endPath: through each middle
                // curve, or only across startPath when there is no middle piece. With middle
                // curves A and B, the joints are A to B, then B to endPath.
                ICurve[] segments = middleBrep != null ? localPath.GetIndividualCurves() : new ICurve[] { startPath };

                if (segments != null)
                {
                    for (int i = 0; i < segments.Length; i++)
                    {
                        ICurve nextCurve;
                        if (i + 1 < segments.Length)
                        {
                            nextCurve = segments[i + 1];
                        }
                        else
                        {
                            nextCurve = endPath;
                        }

                        if (localGaps != null)
                        {
                            for (int j = 0; j < localGaps.Length; j++)
                            {
                                Utility.AlignProfileAtJoint(localGaps[j], segments[i], nextCurve, ref jointFrame, sweepMethod, false);
                            }
                        }

                        Utility.AlignProfileAtJoint(localProfile, segments[i], nextCurve, ref jointFrame, sweepMethod, true);
                    }
                }

                endBrep = SweepProfile(endPath, localProfile, localGaps, tolerance, true, sweepMethod, true);
            }

            // Only a start piece with no end plane and no caps requested: its last face is dropped
            // after clearing every edge's Parents.
            if (!addCaps && middleBrep == null && endBrep == null && planes[1] == null)
            {
                Brep.Face[] trimmedFaces = startBrep.Faces;
                foreach (Brep.Edge edge in startBrep.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref trimmedFaces, trimmedFaces.Length - 1);
                startBrep.Faces = trimmedFaces;
            }

            // Open path whose middle piece has its own free start: the second-to-last face is
            // removed by moving the last face into its slot. For example, faces [s0, s1, s2, s3,
            // c0, c1] become [s0, s1, s2, s3, c1].
            if (!addCaps && !path.IsClosed && middleBrep != null && startBrep == null && planes[0] == null)
            {
                Brep.Face[] trimmedFaces = middleBrep.Faces;
                foreach (Brep.Edge edge in middleBrep.Edges)
                {
                    edge.Parents = null;
                }
                trimmedFaces[trimmedFaces.Length - 2] = trimmedFaces[trimmedFaces.Length - 1];
                Array.Resize(ref trimmedFaces, trimmedFaces.Length - 1);
                middleBrep.Faces = trimmedFaces;
            }

            // Open path whose middle piece has its own free end: the last face is dropped. If the
            // previous block also ran, this removes the remaining cap face.
            if (!addCaps && !path.IsClosed && middleBrep != null && endBrep == null && planes[1] == null)
            {
                Brep.Face[] trimmedFaces = middleBrep.Faces;
                foreach (Brep.Edge edge in middleBrep.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref trimmedFaces, trimmedFaces.Length - 1);
                middleBrep.Faces = trimmedFaces;
            }

            // Only an end piece with no start plane: as for the middle piece, the second-to-last
            // face is removed by shifting the last face down.
            if (!addCaps && middleBrep == null && startBrep == null && planes[0] == null)
            {
                Brep.Face[] trimmedFaces = endBrep.Faces;
                foreach (Brep.Edge edge in endBrep.Edges)
                {
                    edge.Parents = null;
                }
                trimmedFaces[trimmedFaces.Length - 2] = trimmedFaces[trimmedFaces.Length - 1];
                Array.Resize(ref trimmedFaces, trimmedFaces.Length - 1);
                endBrep.Faces = trimmedFaces;
            }

            // The start piece is cut only by planes[0] and the end piece only by planes[1]. The
            // middle piece is cut by both only when it stands alone. Any failed cut makes the
            // whole result null.
            if (startBrep != null && !SplitByPlanes(startBrep, new Plane[] { planes[0] }, mergeRequired | addCaps))
            {
                return null;
            }

            if (endBrep != null && !SplitByPlanes(endBrep, new Plane[] { null, planes[1] }, mergeRequired | addCaps))
            {
                return null;
            }

            if (startBrep == null && endBrep == null && !SplitByPlanes(middleBrep, planes, mergeRequired | addCaps))
            {
                return null;
            }

            // The merge order is start with middle, then the result with end. If the first merge
            // yields null while an end piece exists, null is returned.
            Brep resultBrep = middleBrep;

            if (startBrep != null && middleBrep != null)
            {
                resultBrep = MergeTangentFaces(startBrep, middleBrep);
            }

            if (resultBrep != null && endBrep != null)
            {
                resultBrep = MergeTangentFaces(resultBrep, endBrep);
            }
            else if (middleBrep == null)
            {
                // With no middle piece, whichever of start and end exists is returned, or both are
                // merged.
                resultBrep = startBrep == null ? endBrep : endBrep == null ? startBrep : MergeTangentFaces(startBrep, endBrep);
            }

            return resultBrep;
        }

        /// <summary>
        /// Extrudes the profile and gaps along the straight vector from the start of linesInProfile
        /// to the end of linesInProfileEnd, then cuts the result by both planes. Caps are built
        /// when addCaps is set, or when closedPath and mergeRequired are both set, since &amp;&amp;
        /// binds tighter than ||.
        /// </summary>
        private static Brep ExtrudeLineSegment(ICurve[] curves, int index, ICurve profile, IList<ICurve> gapsBetweenMultipleProfiles, double tolerance, bool addCaps, bool closedPath, bool mergeRequired)
        {
            Plane[] planes = new Plane[2];
            double profileSize = Utility.GetProfileSize(profile);
            Line linesInProfile;
            Line linesInProfileEnd;
            ICurve localProfile;
            IList<ICurve> localGaps;

            Utility.AdjustGapsPositioning(curves, index, profile, gapsBetweenMultipleProfiles, profileSize, out linesInProfile, out linesInProfileEnd, out planes[0], out planes[1], out localProfile, out localGaps, closedPath);

            Vector3D direction = new Vector3D(linesInProfile.StartPoint, linesInProfileEnd.EndPoint);

            Brep extruded = ExtrudeCurve(localProfile, localGaps, direction, false, addCaps || closedPath && mergeRequired, tolerance);

            SplitByPlanes(extruded, planes, mergeRequired | addCaps);

            return extruded;
        }

        /// <summary>
        /// Cuts brep in place with CutCore for each non-null plane, in array order, forwarding
        /// closeCut. Returns false at the first non-Success result or on any exception. Returns
        /// true for an empty or all-null array, leaving brep untouched. The pieces output is not
        /// used.
        /// </summary>
        private static bool SplitByPlanes(Brep brep, Plane[] planes, bool closeCut)
        {
            try
            {
                for (int i = 0; i < planes.Length; i++)
                {
                    Plane plane = planes[i];

                    if (plane != null)
                    {
                        Brep[] pieces;
                        if (brep.CutCore(plane, null, out pieces, closeCut, default(Color?)) != booleanFailureType.Success)
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the topology of one path segment: the profile is swept along curves[index], and
        /// each resulting surface becomes one four-sided face. The first segment of a path that
        /// does not close on itself writes a start ring and an end ring of vertices and edges. Any
        /// other segment writes only its end ring and points back at the previous ring through
        /// shifted offsets. A negative index refers to the last segment of a closed path.
        /// </summary>
        private static void BuildRevolvedTopology(ICurve[] curves, int index, ICurve profile, double tolerance, int vertexOffset, int edgeOffset, sweepMethodType sweepMethod, out Point3D[] vertices, out Brep.Edge[] edges, out Brep.Face[] faces, out Brep.OrientedEdge[] startEdges, out Brep.OrientedEdge[] endEdges)
        {
            ICurve curve = curves[index];
            // closesOnFirst is true only for the first segment, and only when the last curve's end
            // point equals the first curve's start point by Point3D.Equals.
            bool closesOnFirst = curves[curves.Length - 1].EndPoint.Equals(curves[0].StartPoint) && index == 0;
            bool isCircular = curve is Arc || curve is Circle;

            Surface[] surfaces = Surface.SweepSurfaces(profile, new List<ICurve>(), new ICurve[] { curve }, curve.IsClosed, tolerance, false, sweepMethod).ToArray();

            int surfaceCount = surfaces.Length;
            ICurve[] startCurves = new ICurve[surfaceCount];
            ICurve[] endCurves = new ICurve[surfaceCount];
            ICurve[] railCurves = new ICurve[surfaceCount];

            // For arcs and circles the surface's U direction is reversed, and the start and end
            // profile curves are V-isocurves at the first and last U knots. For other curves the
            // roles of U and V are swapped.
            for (int p = 0; p < surfaceCount; p++)
            {
                if (isCircular)
                {
                    surfaces[p].ReverseU();
                    startCurves[p] = surfaces[p].IsocurveV(surfaces[p].KnotVectorU.First());
                    endCurves[p] = surfaces[p].IsocurveV(surfaces[p].KnotVectorU.Last());
                    railCurves[p] = surfaces[p].IsocurveU(surfaces[p].KnotVectorV.First());
                }
                else
                {
                    startCurves[p] = surfaces[p].IsocurveU(surfaces[p].KnotVectorV.First());
                    endCurves[p] = surfaces[p].IsocurveU(surfaces[p].KnotVectorV.Last());
                    railCurves[p] = surfaces[p].IsocurveV(surfaces[p].KnotVectorU.First());
                }
            }

            int faceCount = surfaceCount;
            int vertexCount;
            Brep.OrientedEdge[][] loopEdges;

            // For a closed profile there is one vertex per surface. For example, 4 surfaces give 8
            // vertices and 12 edges on the first segment, and 4 vertices and 8 edges later. An
            // open profile of 3 surfaces has 4 vertices per ring and 10 edges first, then 7.
            if (profile.IsClosed)
            {
                vertexCount = surfaceCount;
                vertices = new Brep.Vertex[vertexCount * (index > 0 ? 1 : 2)];
                edges = new Brep.Edge[vertexCount * (index > 0 ? 2 : 3)];
                loopEdges = new Brep.OrientedEdge[vertexCount][];
                startEdges = new Brep.OrientedEdge[vertexCount];
                endEdges = new Brep.OrientedEdge[vertexCount];
                faces = new Brep.Face[vertexCount];
            }
            else
            {
                vertexCount = surfaceCount + 1;
                vertices = new Brep.Vertex[vertexCount * (index > 0 ? 1 : 2)];
                edges = new Brep.Edge[surfaceCount * (index > 0 ? 2 : 3) + 1];
                loopEdges = new Brep.OrientedEdge[surfaceCount][];
                startEdges = new Brep.OrientedEdge[vertexCount - 1];
                endEdges = new Brep.OrientedEdge[vertexCount - 1];
                faces = new Brep.Face[surfaceCount];
            }

            // Shifts the offsets back by one ring. For example, after a 4-surface closed first
            // segment (8 vertices, 12 edges), the second segment receives offsets 8 and 12,
            // shifted to 4 and 8. Its start ring is then the previous end ring (vertices 4 to 7,
            // edges 8 to 11).
            if (index > 0 || closesOnFirst)
            {
                vertexOffset -= vertexCount;
                edgeOffset -= faceCount;
            }

            for (int m = 0; m < vertexCount; m++)
            {
                // endVertexOffset equals the unshifted offset, which is where this segment's new
                // end ring begins.
                int endVertexOffset = vertexOffset + vertexCount;

                if (profile.IsClosed || m < vertexCount - 1)
                {
                    // next wraps to 0 for a closed profile, so the last profile edge runs from the
                    // last vertex back to the first.
                    int next = (m + 1) % vertexCount;
                    // For an open profile, the later-segment layout has one more rail than end
                    // curves, so the end curves sit one slot further on.
                    int endEdgeIndex = m + (!profile.IsClosed ? 1 : 0);

                    // The first segment lays out start curves at [0, faceCount), rails at
                    // [faceCount, faceCount + vertexCount), and end curves after them.
                    if (index == 0 && !closesOnFirst)
                    {
                        Point3D point = (Point3D)startCurves[m].StartPoint.Clone();
                        vertices[m] = new Brep.Vertex(point.X, point.Y, point.Z);
                        point = (Point3D)endCurves[m].StartPoint.Clone();
                        vertices[vertexCount + m] = new Brep.Vertex(point.X, point.Y, point.Z);

                        edges[m] = new Brep.Edge(startCurves[m], vertexOffset + m, vertexOffset + next);
                        edges[faceCount + m] = new Brep.Edge(railCurves[m], vertexOffset + m, endVertexOffset + m);
                        edges[faceCount + vertexCount + m] = new Brep.Edge(endCurves[m], endVertexOffset + m, endVertexOffset + next);
                    }
                    else
                    {
                        // Other segments write only the end-ring vertex. Each rail starts on the
                        // previous end ring, or, for a closing first segment, at m - vertexCount,
                        // which points at the last segment's end ring.
                        Point3D point = (Point3D)endCurves[m].StartPoint.Clone();
                        vertices[m] = new Brep.Vertex(point.X, point.Y, point.Z);

                        edges[m] = new Brep.Edge(railCurves[m], m + (closesOnFirst ? -vertexCount : vertexOffset), endVertexOffset + m);
                        edges[faceCount + endEdgeIndex] = new Brep.Edge(endCurves[m], endVertexOffset + m, endVertexOffset + next);
                    }
                }
                else
                {
                    // For an open profile the final vertex needs an extra rail along the far side
                    // of the last surface.
                    ICurve lastRail;
                    if (isCircular)
                    {
                        lastRail = surfaces[surfaceCount - 1].IsocurveU(surfaces[surfaceCount - 1].KnotVectorV.Last());
                    }
                    else
                    {
                        lastRail = surfaces[surfaceCount - 1].IsocurveV(surfaces[surfaceCount - 1].KnotVectorU.Last());
                    }

                    if (index == 0 && !closesOnFirst)
                    {
                        Point3D point = (Point3D)startCurves[m - 1].EndPoint.Clone();
                        vertices[m] = new Brep.Vertex(point.X, point.Y, point.Z);
                        point = (Point3D)endCurves[m - 1].EndPoint.Clone();
                        vertices[vertexCount + m] = new Brep.Vertex(point.X, point.Y, point.Z);

                        edges[faceCount + m] = new Brep.Edge(lastRail, vertexOffset + m, endVertexOffset + m);
                    }
                    else
                    {
                        Point3D point = (Point3D)endCurves[m - 1].EndPoint.Clone();
                        vertices[m] = new Brep.Vertex(point.X, point.Y, point.Z);

                        edges[m] = new Brep.Edge(lastRail, m + (closesOnFirst ? -vertexCount : vertexOffset), endVertexOffset + m);
                    }
                }
            }

            for (int n = 0; n < faceCount; n++)
            {
                // Each loop goes start curve forward, rail at n + 1 forward, end curve backward,
                // rail at n backward.
                loopEdges[n] = new Brep.OrientedEdge[4];

                if (!closesOnFirst)
                {
                    loopEdges[n][0] = new Brep.OrientedEdge(edgeOffset + n, true);
                }
                else
                {
                    // For a closing first segment, n - faceCount points at the last segment's end
                    // curves, which serve as this segment's start curves.
                    loopEdges[n][0] = new Brep.OrientedEdge(n - faceCount, true);
                }

                loopEdges[n][1] = new Brep.OrientedEdge(edgeOffset + faceCount + (n + 1) % vertexCount, true);
                loopEdges[n][2] = new Brep.OrientedEdge(edgeOffset + faceCount * 2 + n + (!profile.IsClosed ? 1 : 0), false);
                loopEdges[n][3] = new Brep.OrientedEdge(edgeOffset + faceCount + n, false);

                // Forward references to each face's start and end curve edges are returned for
                // building the cap loops.
                startEdges[n] = new Brep.OrientedEdge(loopEdges[n][0].CurveIndex, true);
                endEdges[n] = new Brep.OrientedEdge(loopEdges[n][2].CurveIndex, true);

                AnalyticSurf faceSurface;
                bool oppositeOrientation;

                // A revolved surface requires the path curve to be a Circle, through this cast.
                // Its axis is the circle's plane normal at the center.
                if (surfaces[n] is RevolvedSurface)
                {
                    RevolvedSurface revolved = (RevolvedSurface)surfaces[n];
                    Circle circle = (Circle)curve;

                    Segment3D axis = new Segment3D(circle.Center, circle.Center + circle.Plane.AxisZ);

                    double distance;
                    Vector3D radialDirection = startCurves[n].GetNurbsForm().DirectionFromAxis(axis, out distance);
                    Plane radialPlane = new Plane(startCurves[n].StartPoint, radialDirection, (Vector3D)axis);

                    bool isRadialLine = false;
                    bool sameDirection = false;

                    // The start curve is treated as a radial line when it is straight, orthogonal
                    // to the revolution axis and parallel to the radial direction. sameDirection
                    // records whether it points away from the axis.
                    if (Utility.IsLine(startCurves[n]))
                    {
                        Vector3D tangent = startCurves[n].StartTangent;
                        isRadialLine = Vector3D.AreOrthogonal(tangent, revolved.Axis) && Vector3D.AreParallel(tangent, radialDirection);

                        if (isRadialLine)
                        {
                            sameDirection = !Vector3D.AreOpposite(radialDirection, tangent);
                        }
                    }

                    // The non-short-circuit & evaluates IsInPlane even when isRadialLine is false.
                    // The in-plane check scales its tolerance by the curve's distance from the
                    // axis.
                    if (startCurves[n].IsInPlane(radialPlane, distance * Utility.RelativeTolerance) & isRadialLine)
                    {
                        // A radial line sweeps a flat ring, so the face becomes planar, with its
                        // normal along AxisZ or against it depending on the line's direction.
                        Vector3D normal = sameDirection ? circle.Plane.AxisZ : circle.Plane.AxisZ * -1;
                        faceSurface = new PlanarSurf(startCurves[n].StartPoint, normal, radialDirection, 0);
                        oppositeOrientation = true;
                    }
                    else
                    {
                        // Any other revolved face keeps a RevolvedSurf rebuilt from clones of the
                        // sweep's center, axis, seam direction and generatrix.
                        faceSurface = new RevolvedSurf((Point3D)revolved.Center.Clone(), (Vector3D)revolved.Axis.Clone(), (Vector3D)revolved.SeamPlane.AxisX.Clone(), (ICurve)revolved.Generatrix.Clone(), 0);
                        oppositeOrientation = false;
                    }
                }
                else
                {
                    faceSurface = surfaces[n].ToAnalyticSurf();
                    // Non-revolved surfaces are converted directly. Their orientation flag is true
                    // for every path curve that is not an arc or circle.
                    oppositeOrientation = !isCircular;
                }

                // The surface index is local to this segment's face array.
                faceSurface.Index = n;

                faces[n] = new Brep.Face(faceSurface, new Brep.Loop[] { new Brep.Loop(loopEdges[n]) }, oppositeOrientation, default(Color?), null);
            }
        }
    }
}
