/*
 * Sweeps a planar region or a profile curve with optional holes along a path curve and returns the
 * result as one or more Brep solids. SweepRegion splits a region into profile and holes and hands
 * them to SweepCurves. SweepCurves flattens the path into segments and picks a builder for each
 * segment or tangent group: BuildLineSweep, BuildArcSweep, BuildOffsetArcSweep or
 * BuildCompositeSweep. After each segment it moves working copies of the profile and holes to that
 * segment's end through AlignEntityToSweep, carrying a shared profilePlane between calls. The
 * pieces are then joined with ExtractOverlap or returned separately, and any failed build or join
 * makes the whole sweep return null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Geometry;


namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <param name="path">Trajectory</param>
		/// <param name="region">Section that has to be swept along the trajectory</param>
		/// <param name="tolerance">Position tolerance</param>
		/// <param name="merge">Groups tangent path segments and merges the resulting pieces</param>
		/// <param name="method">Sweep method type</param>
		internal static Brep[] SweepRegion(ICurve path, Region region, double tolerance, bool merge, sweepMethodType method) {
            ICurve profile;
            IList<ICurve> holes;

            // The first contour is taken as the outer profile and every later contour as a hole;
            // clones are used so the region's own curves are left unchanged.
            profile = (ICurve)region.ContourList[0].Clone();

            if (region.ContourList.Count > 1) {
                holes = new List<ICurve>();
                // The loop body is empty because the clone-and-add step sits in the increment
                // clause, which also advances index.
                for (int index = 1; index < region.ContourList.Count; holes.Add((ICurve)region.ContourList[index++].Clone()))
                    ;
            }
            else
                holes = null;

            // Arranging contour orientations according to the path start direction.
            if (Vector3D.Dot(region.Plane.AxisZ, path.StartTangent) < 1e-6) {
                profile.Reverse();
                for (int i = 0; holes != null && i < holes.Count; i++)
                    holes[i].Reverse();
            }

            // Region sweeps are always requested with capped set to true.
            return SweepCurves(path, profile, holes, tolerance, true, merge, method);
        }


        /// <param name="path">Trajectory</param>
        /// <param name="profile">Profile</param>
        /// <param name="holes">Cutting holes inside the profile</param>
        /// <param name="tolerance">Position tolerance</param>
        /// <param name="capped">Closes the open ends of the sweep</param>
        /// <param name="merge">Groups tangent path segments and merges the resulting pieces</param>
        /// <param name="method">Sweep method type</param>
        internal static Brep[] SweepCurves(ICurve path, ICurve profile, IList<ICurve> holes, double tolerance, bool capped, bool merge, sweepMethodType method) {
            ICurve[] segments;
            ICurve[] holeCopies;
            List<Brep> results;
            List<ICurve> tangentGroup;
            ICurve segment, current, next, profileCopy;
            Brep[] built;
            int nextIndex, firstIndex;
            double tangentTolerance;
            Plane profilePlane = null;
            bool continuesTangent, nextIsTangent;

            // The profile and every hole are checked against the path before any geometry is
            // built, so a rejected curve stops the sweep before any work is done.
            UtilityEx.ValidateProfileCurve(profile, path, tolerance, capped);

            if (holes != null)
                foreach (ICurve hole in holes)
                    UtilityEx.ValidateProfileCurve(hole, path, tolerance, capped);

            // The path is broken into an ordered array of individual segments, and every later
            // index such as segmentIndex and firstIndex refers to this array.
            UtilityEx.FlattenToCurves(path, tolerance, true, out segments, false);

            // The profile and holes are cloned, because AlignEntityToSweep repositions these working copies from
            // segment to segment.
            profileCopy = (ICurve)profile.Clone();

            holeCopies = null;
            if (holes != null) {
                holeCopies = new ICurve[holes.Count];
                for (int i = 0; i < holes.Count; i++)
                    holeCopies[i] = (ICurve)holes[i].Clone();
            }

            // This is the tolerance for treating two tangents as coincident; Math.Max keeps it
            // from falling below Utility.also however small the position tolerance is.
            tangentTolerance = Math.Max(tolerance * Utility.alsn, Utility.also);
            results = new List<Brep>();
            tangentGroup = new List<ICurve>();
            continuesTangent = false;
            // Each pass either builds one piece of the sweep or, in merge mode, adds a tangent
            // segment to tangentGroup and skips ahead until the group ends.
            for (int segmentIndex = 0; segmentIndex < segments.Length; segmentIndex++) {
                segment = segments[segmentIndex];
                current = segment;
                if (merge) {
                    if (!continuesTangent)
                        tangentGroup.Clear();

                    // nextIndex is -1 on the last segment, so the final segment never counts as
                    // tangent-continuing, even on a closed path.
                    nextIndex = segmentIndex < segments.Length - 1 ? segmentIndex + 1 : -1;
                    nextIsTangent = nextIndex != -1 && Vector3D.AreCoincident(segment.EndTangent, segments[nextIndex].StartTangent, tangentTolerance);
                    // The non-short-circuit | evaluates all three operands, so a segment joins the
                    // group when the group is empty, when it leads into a tangent segment, or when
                    // it was reached tangentially. Example with segments [L0, A1, L2], where L0
                    // meets A1 tangentially but A1 meets L2 at a corner: L0 starts the group and
                    // is skipped, A1 joins because continuesTangent is true, and the group becomes
                    // a CompositeCurve; L2 then starts a fresh group of one.
                    if (tangentGroup.Count == 0 | nextIsTangent | continuesTangent) {
                        tangentGroup.Add(segment);
                        continuesTangent = nextIsTangent;
                    }

                    // While the group keeps continuing, nothing is built and the profile is not
                    // aligned. The whole group is handled at once when it closes, in the composite
                    // branch of the profiling step below.
                    if (nextIsTangent)
                        continue;
                    else if (tangentGroup.Count > 1)
                        current = new CompositeCurve(tangentGroup, false);
                }

                if (current is Line) {
                    built = new Brep[1] { BuildLineSweep(segments, segmentIndex, profileCopy, holeCopies, tolerance, capped, path.IsClosed, merge) };
                }
                else if (current is Arc) {
                    // In merge mode an arc goes through BuildArcSweep. Otherwise it goes through
                    // BuildOffsetArcSweep, which receives a tolerance ten times tighter.
                    if (merge)
                        built = BuildArcSweep(segments, segmentIndex, profileCopy, holeCopies, tolerance, capped, path.IsClosed, merge);
                    else
                        built = BuildOffsetArcSweep(segments, segmentIndex, profileCopy, holeCopies, tolerance / 10.0, capped, path.IsClosed, merge);
                }
                else {
                    // segmentIndex points to the group's last segment, so firstIndex steps back to
                    // the group's first one. In the L0/A1 example, segmentIndex 1 minus (2 - 1)
                    // gives firstIndex 0.
                    firstIndex = segmentIndex - (current.GetIndividualCurves().Length - 1);
                    // For a closed path the composite piece is built closed even when capped is
                    // false.
                    built = new Brep[1] { BuildCompositeSweep(segments, firstIndex, current, profileCopy, holeCopies, tolerance, capped || path.IsClosed, merge, method, path.IsClosed) };
                }

                // Profiling
                if (current is CompositeCurve) {
                    CompositeCurve composite = (CompositeCurve)current;
                    for (int i = 0; i < composite.CurveList.Count; i++) {
                        next = null;
                        if (i + 1 < composite.CurveList.Count)
                            next = composite.CurveList[i + 1];
                        else if (segmentIndex + 1 < segments.Length)
                            next = segments[segmentIndex + 1];

                        // Holes are aligned before the profile and with the last flag set to
                        // false. All calls share profilePlane by ref, so the order of these calls
                        // affects the plane each one sees.
                        if (holeCopies != null)
                            for (int j = 0; j < holeCopies.Length; j++)
                                UtilityEx.AlignEntityToSweep(holeCopies[j], composite.CurveList[i], next, ref profilePlane, method, false);

                        UtilityEx.AlignEntityToSweep(profileCopy, composite.CurveList[i], next, ref profilePlane, method, true);
                    }
                }
                else {
                    // For a single segment, next stays null on the last segment, so alignment
                    // there has no following segment to look at.
                    next = null;
                    if (segmentIndex + 1 < segments.Length)
                        next = segments[segmentIndex + 1];

                    if (holeCopies != null)
                        for (int j = 0; j < holeCopies.Length; j++)
                            UtilityEx.AlignEntityToSweep(holeCopies[j], segment, next, ref profilePlane, method, false);

                    UtilityEx.AlignEntityToSweep(profileCopy, segment, next, ref profilePlane, method, true);
                }

                // A null first piece aborts the whole sweep. Otherwise, in merge mode each new
                // piece is fused into the last result through ExtractOverlap, and a failed fuse
                // also returns null. Without merge the pieces are simply collected in path order.
                if (built != null && built.Length != 0)
                    if (built[0] == null)
                        return null;
                    else if (results.Count == 0)
                        results.AddRange(built);
                    else if (merge) {
                        Brep joined = ExtractOverlap(results[results.Count - 1], built[0]);
                        if (joined != null)
                            results[results.Count - 1] = joined;
                        else
                            return null;
                    }
                    else
                        results.AddRange(built);
            }

            // When the flattened path has no segments, the loop never runs and an empty array is
            // returned.
            return results.ToArray();
        }


        /// <summary>
        /// Builds one Brep by sweeping the profile across every flattened segment of path in turn,
        /// collecting vertices, edges and faces into shared lists. keepClosed is passed to
        /// FlattenToCurves, and a closed path leaves the ends open instead of adding caps.
        /// </summary>
        internal static Brep BuildSweepBrep(ICurve path, ICurve profile, IList<ICurve> holes, double tolerance, bool capped, sweepMethodType method, bool keepClosed) {
            ICurve[] segments;
            ICurve profileCopy;
            List<ICurve> holeCopies;
            List<Point3D> vertices;
            List<Edge> edges;
            List<Face> faces;
            List<Face[]> holeFaces;
            Loop[] endLoops;
            Loop[] startLoops;
            Face[] segmentFaces;
            Point3D[] segmentVertices;
            Edge[] segmentEdges;
            OrientedEdge[] startEdges, endEdges;
            PlanarSurf startCap;
            PlanarSurf endCap;
            Plane startPlane, endPlane;
            bool addCaps;
            int index, holeIndex, firstHoleFace, faceIndex;
            double planarTolerance;

            UtilityEx.FlattenToCurves(path, tolerance, true, out segments, keepClosed);

            profileCopy = (ICurve)profile.Clone();

            holeCopies = new List<ICurve>();
            if (holes != null)
                foreach (ICurve curve in holes)
                    holeCopies.Add((ICurve)curve.Clone());

            // Caps are added only for an open path that was asked to be capped; a closed sweep has
            // no ends to close.
            addCaps = !path.IsClosed & capped;

            vertices = new List<Point3D>();
            edges = new List<Edge>();
            faces = new List<Face>();
            holeFaces = new List<Face[]>();
            // Slot 0 of startLoops and endLoops holds the outer profile's loop, and slot i+1 holds
            // hole i's loop, so both arrays have one entry more than the number of holes.
            endLoops = new Loop[holeCopies.Count + 1];
            startLoops = new Loop[holeCopies.Count + 1];

            // The planarity tolerance grows with the profile's size. For example, a box diagonal
            // of 50 gives 0.05.
            planarTolerance = Surface.aews(new ICurve[] { profileCopy }).Diagonal * 0.001;

            // startPlane is taken before any segment is processed and later orients the start cap.
            profileCopy.IsPlanar(planarTolerance, out startPlane);

            for (index = 0; index < segments.Length; index++) {
                // The current vertex and edge counts are passed in as offsets so each segment's
                // topology indexes into the shared lists. Null vertex and edge slots returned by
                // BuildSweepTopology are dropped before appending.
                BuildSweepTopology(segments, index, profileCopy, tolerance, vertices.Count, edges.Count, method, out segmentVertices, out segmentEdges, out segmentFaces, out startEdges, out endEdges);
                vertices.AddRange(segmentVertices.Where(point => point != null));
                edges.AddRange(segmentEdges.Where(edge => edge != null));
                faces.AddRange(segmentFaces);

                // Only the first segment's start edges and the last segment's end edges become
                // loops; these are the boundaries the caps are later built on.
                if (index == 0)
                    startLoops[0] = new Loop(startEdges, false);

                if (index == segments.Length - 1)
                    endLoops[0] = new Loop(endEdges);
            }

            // For a closed path the outer faces are reindexed through OffsetIndices once all outer
            // segments are in. The reindexed array is local, and faces itself is not reassigned
            // here.
            if (path.IsClosed) {
                Face[] faceArray = faces.ToArray();
                OffsetIndices(vertices.Count, edges.Count, ref edges, ref faceArray);
            }

            // Holes repeat the same per-segment walk with their own curve. On a closed path their
            // faces go into holeFaces, one array per segment, instead of into faces.
            for (holeIndex = 0; holeIndex < holeCopies.Count; holeIndex++) // create internal profiles
            {
                firstHoleFace = holeFaces.Count;
                for (index = 0; index < segments.Length; index++) {
                    BuildSweepTopology(segments, index, holeCopies[holeIndex], tolerance, vertices.Count, edges.Count, method, out segmentVertices, out segmentEdges, out segmentFaces, out startEdges, out endEdges);
                    vertices.AddRange(segmentVertices.Where(point => point != null));
                    edges.AddRange(segmentEdges.Where(edge => edge != null));

                    if (path.IsClosed)
                        holeFaces.Add(segmentFaces);
                    else
                        faces.AddRange(segmentFaces);

                    if (index == 0)
                        startLoops[holeIndex + 1] = new Loop(startEdges, false);

                    if (index == segments.Length - 1)
                        endLoops[holeIndex + 1] = new Loop(endEdges);
                }

                // Only the face arrays added for this hole, from firstHoleFace onward, are
                // reindexed, so earlier holes are not offset twice.
                if (path.IsClosed)
                    for (faceIndex = firstHoleFace; faceIndex < holeFaces.Count; faceIndex++) {
                        Face[] ringFaces = holeFaces[faceIndex];
                        OffsetIndices(vertices.Count, edges.Count, ref edges, ref ringFaces);
                    }
            }

            if (addCaps) {
                // caps (planar for now)
                profileCopy.IsPlanar(planarTolerance, out endPlane);
                // The cap faces take the next two face indices, faces.Count and faces.Count + 1,
                // so they follow every side face.
                startCap = new PlanarSurf((Point3D)vertices[0].Clone(), startPlane.AxisZ, startPlane.AxisX, faces.Count);
                endCap = new PlanarSurf((Point3D)profileCopy.StartPoint.Clone(), endPlane.AxisZ, endPlane.AxisX, faces.Count + 1);

                AddPlanarCapFaces(faces, startCap, endCap, startLoops, endLoops, false);
            }

            // holeFaces is empty unless the path is closed and holes were given.
            return new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), holeFaces.ToArray(), tolerance);
        }


        /// <summary>
        /// Sweeps one arc segment in merge mode. Where cut planes at the arc's ends are needed to
        /// meet the neighbouring segments, the arc is split at its midpoint, each half is swept
        /// with its straight end extension and trimmed by its own plane, and the halves are fused.
        /// </summary>
        private static Brep[] BuildArcSweep(ICurve[] segments, int index, ICurve profile, IList<ICurve> holes, double tolerance, bool capped, bool pathClosed, bool merge) {
            Plane[] planes = new Plane[2];
            double profileSize;
            Line startLine;
            Line endLine;
            ICurve firstPath, secondPath, sweptProfile;
            IList<ICurve> sweptHoles;
            Arc firstArc, secondArc;
            Brep first, second, merged;
            bool trimmed;
            int holeIndex;
            Face[] faces;

            Arc arc = (Arc)segments[index];
            profileSize = UtilityEx.GetScaledLength(profile);
            // Half the scaled profile length sets how far the end lines reach. A null plane on
            // either side means that end needs no cut.
            UtilityEx.SplitLineEnds(segments, index, profile, holes, profileSize / 2d, out startLine, out endLine, out planes[0], out planes[1], out sweptProfile, out sweptHoles, pathClosed);
            first = null;

            // With no cut planes at either end, the whole arc is a single revolution of fresh
            // profile clones through the arc's full angle. Its normals are flipped, and the
            // following trim does nothing because planes[0] is null.
            if (planes[0] == null && planes[1] == null) {
                sweptProfile = (ICurve)profile.Clone();

                if (holes != null) {
                    sweptHoles = new ICurve[holes.Count];

                    for (holeIndex = 0; holeIndex < holes.Count; ++holeIndex)
                        sweptHoles[holeIndex] = (ICurve)holes[holeIndex].Clone();
                }
                else {
                    sweptHoles = holes;
                }

                // The capping flag is merge | capped, so a merged sweep is always closed here even
                // when capped is false.
                first = RevolveCurves(sweptProfile, sweptHoles, 0.0, arc.AngleInRadians, arc.Plane.AxisZ, arc.Center, merge | capped, tolerance);

                first.FlipNormal();
            }
            else {
                // The profile and holes are rotated by half the arc angle, which places them at
                // the arc's midpoint, where both halves start.
                UtilityEx.RotateCurveCopies(profile, holes, arc.AngleInRadians / 2.0, arc, out sweptProfile, out sweptHoles);

                // The first half runs from Domain.Mid back to Domain.Low, so it is swept from the
                // midpoint toward the arc's start. This is also why startLine is reversed before
                // it is appended after the arc.
                firstArc = new Arc(arc.Plane, arc.Center, arc.Radius, arc.Domain.Mid, arc.Domain.Low);
                firstPath = new CompositeCurve((ICurve)firstArc);

                startLine.Reverse();
                if (planes[0] != null)
                    ((CompositeCurve)firstPath).CurveList.Add((ICurve)startLine);

                // When a start extension was added, the composite is merged into a single curve
                // and swept with rotation-minimizing frames. A bare half arc is revolved instead.
                if (((CompositeCurve)firstPath).CurveList.Count > 1) {
                    firstPath = Surface.MergeComposites(new List<ICurve>() { firstPath })[0];

                    first = BuildSweepBrep(firstPath, sweptProfile, sweptHoles, tolerance, true, sweepMethodType.RotationMinimizingFrames, true);
                    first.FlipNormal();
                }
                else {
                    first = RevolveCurves(sweptProfile, sweptHoles, 0.0, firstArc.AngleInRadians, firstArc.Plane.AxisZ, firstArc.Center, true, tolerance);
                }
            }

            // Only the start plane trims the first half, and trimmed records whether that trim
            // succeeded.
            trimmed = TrimByPlanes(first, new Plane[2] { planes[0], null }, merge | capped);

            // Both halves are needed only when some cut plane exists; this return covers the case
            // with no cuts.
            if (planes[0] == null && planes[1] == null)
                return new Brep[1] { first };

            // The second half runs from Domain.Mid to Domain.High, and the end line, when present,
            // is appended after it.
            secondArc = new Arc(arc.Plane, arc.Center, arc.Radius, arc.Domain.Mid, arc.Domain.High);
            secondPath = new CompositeCurve((ICurve)secondArc);

            if (planes[1] != null) {
                ((CompositeCurve)secondPath).CurveList.Add((ICurve)endLine);
                secondPath = Surface.MergeComposites(new List<ICurve>() { secondPath })[0];
                second = BuildSweepBrep(secondPath, sweptProfile, sweptHoles, tolerance, true, sweepMethodType.RotationMinimizingFrames, true);
            }
            else {
                second = RevolveCurves(sweptProfile, sweptHoles, 0.0, secondArc.AngleInRadians, secondArc.Plane.AxisZ, secondArc.Center, true, tolerance);
                second.FlipNormal();
            }

            // An open, uncapped end without a cut drops the last face. The edges' Parents are
            // cleared before the face array is shortened.
            if (planes[1] == null && !capped) {
                faces = second.Faces;
                foreach (Edge edge in second.Edges)
                    edge.Parents = null;

                Array.Resize<Face>(ref faces, faces.Length - 1);
                second.Faces = faces;
            }

            // &= keeps trimmed false if either half failed to trim.
            trimmed &= TrimByPlanes(second, new Plane[2] { null, planes[1] }, merge | capped);

            merged = null;
            // The halves are fused only when both trims succeeded. Without merge, a failed or
            // skipped fuse returns both halves; with merge, the array holds null and SweepCurves
            // then abandons the whole sweep.
            if (second != null) {
                if (trimmed)
                    merged = ExtractOverlap(first, second);

                if (merged == null && !merge)
                    return new Brep[2] { first, second };
            }

            return new Brep[1] { merged };
        }


        /// <summary>
        /// Sweeps one arc segment outside merge mode by revolving the profile about the arc's
        /// centre. TrimArcAtCutPlanes may split the arc into firstArc and secondArc and supplies
        /// the profile curve, holes and cut planes to use.
        /// </summary>
        private static Brep[] BuildOffsetArcSweep(ICurve[] segments, int index, ICurve profile, IList<ICurve> holes, double tolerance, bool capped, bool pathClosed, bool merge) {
            Brep first, second;
            Plane[] planes = new Plane[2];
            Arc firstArc, secondArc;
            bool trimmed;
            bool closeRevolution;
            Face[] firstFaces, secondFaces;
            ICurve curve;
            IList<ICurve> profileHoles;
            UtilityEx.TrimArcAtCutPlanes(segments, index, profile, holes, tolerance, out firstArc, out secondArc, out planes[0], out planes[1], out curve, out profileHoles, pathClosed, false);
            // A split arc always makes closed revolutions; otherwise they are closed only when
            // merging or capping.
            closeRevolution = secondArc != null | merge | capped;
            first = RevolveCurves(curve, profileHoles, 0.0, firstArc.AngleInRadians, firstArc.Plane.AxisZ, firstArc.Center, closeRevolution, tolerance);
            // Without a second arc, the first revolution covers the whole arc and is trimmed by
            // both planes. With one, it is trimmed only at the start and the end plane is left for
            // the second piece.
            trimmed = TrimByPlanes(first, new Plane[2]
            {
             planes[0],
             secondArc == null ? planes[1] : null
            }, merge | capped);
            // The unsplit case flips the normals and returns a single Brep. In the split case only
            // the second piece is flipped.
            if (secondArc == null) {
                first.FlipNormal();
                return new Brep[1] { first };
            }
            // When the start has no cut and no cap, the last face of the first piece is removed,
            // and edge Parents are cleared as in BuildArcSweep.
            if (planes[0] == null && !capped) {
                firstFaces = first.Faces;
                foreach (Edge edge1 in first.Edges)
                    edge1.Parents = null;
                Array.Resize<Face>(ref firstFaces, firstFaces.Length - 1);
                first.Faces = firstFaces;
            }
            // The second revolution uses the same profile curve and holes as the first, with its
            // own arc's angle, axis and centre.
            second = RevolveCurves(curve, profileHoles, 0.0, secondArc.AngleInRadians, secondArc.Plane.AxisZ, secondArc.Center, closeRevolution, tolerance);
            second.FlipNormal();
            if (planes[1] == null && !capped) {
                secondFaces = second.Faces;
                foreach (Edge edge2 in second.Edges)
                    edge2.Parents = null;
                Array.Resize<Face>(ref secondFaces, secondFaces.Length - 1);
                second.Faces = secondFaces;
            }
            trimmed &= TrimByPlanes(second, new Plane[2] { null, planes[1] }, merge | capped);
            Brep result = null;
            // A successful pair of trims is fused with ExtractOverlap. Without merge, a missing
            // fuse returns both pieces; with merge, a null entry is returned and the caller treats
            // it as failure.
            if (second != null) {
                if (trimmed)
                    result = ExtractOverlap(first, second);
                if (result == null && !merge)
                    return new Brep[2] { first, second };
            }
            return new Brep[1] { result };
        }


        /// <summary>
        /// Sweeps a tangent-continuous composite path. Where a cut plane is needed, the first and
        /// last curves are split off as startPiece and endPiece, so only those ends are trimmed;
        /// the remaining middle is swept as one Brep, and the parts are fused in order start,
        /// middle, end.
        /// </summary>
        private static Brep BuildCompositeSweep(ICurve[] segments, int index, ICurve path, ICurve profile, ICurve[] holes, double tolerance, bool capped, bool merge, sweepMethodType method, bool pathClosed) {
            ICurve[] sweptHoles, middleCurves;
            Plane[] planes = new Plane[2];
            ICurve sweptProfile, startPath, endPath, middlePath;
            Brep start, middle, end, result;
            Arc firstArc, lastArc;
            CompositeCurve composite;
            int lastIndex, segmentIndex;
            ICurve startPiece = null;
            ICurve endPiece = null;
            Plane profilePlane;
            Face[] faces;
            bool firstRemoved = false;

            // Clones are used because the composite's curve list, the profile and the holes are
            // all changed below.
            middlePath = (ICurve)path.Clone();
            sweptProfile = (ICurve)profile.Clone();
            sweptHoles = null;

            if (holes != null)
                sweptHoles = holes.Select(curve => (ICurve)curve.Clone()).ToArray();

            if (middlePath is CompositeCurve) {
                composite = (CompositeCurve)middlePath;

                if (composite.CurveList[0] is Line) {
                    double size = UtilityEx.GetScaledLength(sweptProfile);
                    Line startLine, endLine;
                    ICurve newProfile;
                    IList<ICurve> newHoles;
                    // With a leading line, a non-null start plane moves the whole first line out
                    // of the composite into startPiece, and firstRemoved records that shift for
                    // the index arithmetic further down. The profile and holes are replaced by the
                    // versions SplitLineEnds returns either way.
                    UtilityEx.SplitLineEnds(segments, index, sweptProfile, sweptHoles, size, out startLine, out endLine, out planes[0], out Plane _, out newProfile, out newHoles, pathClosed);
                    Line joinLine = new Line(startLine.StartPoint, endLine.EndPoint);
                    if (planes[0] != null) {
                        startPiece = joinLine;
                        composite.CurveList.RemoveAt(0);
                        firstRemoved = true;
                    }
                    sweptProfile = newProfile;
                    sweptHoles = newHoles != null ? newHoles.ToArray() : null;
                }
                else if (composite.CurveList[0] is Arc) {
                    double size = UtilityEx.GetScaledLength(sweptProfile);
                    Line startLine;
                    ICurve newProfile;
                    IList<ICurve> newHoles;
                    UtilityEx.SplitLineEnds(segments, index, sweptProfile, sweptHoles, size, out startLine, out Line _, out planes[0], out Plane _, out newProfile, out newHoles, pathClosed);
                    if (planes[0] != null) {
                        firstArc = (Arc)segments[index];
                        startPath = new CompositeCurve((ICurve)new Arc(firstArc.Plane, firstArc.Center, firstArc.Radius, firstArc.Domain.t0, firstArc.Domain.Mid));
                        ((CompositeCurve)startPath).CurveList.Insert(0, (ICurve)startLine);
                        if (((CompositeCurve)startPath).CurveList.Count > 1)
                            startPath = Surface.MergeComposites(new List<ICurve>() { startPath })[0];
                        else
                            startPath = ((CompositeCurve)startPath).CurveList[0];
                        startPiece = startPath;
                        composite.CurveList[0] = new Arc(firstArc.Plane, firstArc.Center, firstArc.Radius, firstArc.Domain.Mid, firstArc.Domain.t1);
                        sweptProfile = newProfile;
                        sweptHoles = newHoles != null ? newHoles.ToArray() : null;
                    }
                }

                lastIndex = composite.CurveList.Count - 1;
                // lastIndex is -1 when removing the first curve left the composite empty, so these
                // checks skip the end split.
                if (lastIndex >= 0 && composite.CurveList[lastIndex] is Line) {
                    double size = UtilityEx.GetScaledLength(sweptProfile);
                    // This maps lastIndex back into the segments array, adding one when the first
                    // curve was removed. For example, with index 3 and a three-curve group whose
                    // first curve was removed, lastIndex is 1 and segmentIndex is 3 + 1 + 1 = 5,
                    // the group's last segment.
                    segmentIndex = firstRemoved ? index + lastIndex + 1 : index + lastIndex;
                    Line startLine, endLine;
                    UtilityEx.SplitLineEnds(segments, segmentIndex, sweptProfile, sweptHoles, size, out startLine, out endLine, out Plane _, out planes[1], out ICurve _, out IList<ICurve> _, pathClosed);
                    if (planes[1] != null) {
                        // A trailing line becomes endPiece whole. A trailing arc is split instead:
                        // its second half plus endLine becomes endPiece, and the composite keeps
                        // the first half.
                        endPiece = new Line(startLine.StartPoint, endLine.EndPoint);
                        composite.CurveList.RemoveAt(lastIndex);
                    }
                }
                else if (lastIndex >= 0 && composite.CurveList[lastIndex] is Arc) {
                    double size = UtilityEx.GetScaledLength(sweptProfile);
                    segmentIndex = firstRemoved ? index + lastIndex + 1 : index + lastIndex;
                    Line endLine;
                    UtilityEx.SplitLineEnds(segments, segmentIndex, sweptProfile, sweptHoles, size, out Line _, out endLine, out Plane _, out planes[1], out ICurve _, out IList<ICurve> _, pathClosed);
                    if (planes[1] != null) {
                        lastArc = (Arc)segments[segmentIndex];
                        endPath = new CompositeCurve((ICurve)new Arc(lastArc.Plane, lastArc.Center, lastArc.Radius, lastArc.Domain.Mid, lastArc.Domain.t1));
                        ((CompositeCurve)endPath).CurveList.Add((ICurve)endLine);
                        if (((CompositeCurve)endPath).CurveList.Count > 1)
                            endPath = Surface.MergeComposites(new List<ICurve>() { endPath })[0];
                        else
                            endPath = ((CompositeCurve)endPath).CurveList[0];
                        endPiece = endPath;
                        composite.CurveList[lastIndex] = new Arc(lastArc.Plane, lastArc.Center, lastArc.Radius, lastArc.Domain.t0, lastArc.Domain.Mid);
                    }
                }
            }

            // profilePlane starts fresh here and is shared by every AlignEntityToSweep call in
            // this method.
            profilePlane = null;

            start = null;
            if (startPiece != null)
                start = BuildSweepBrep(startPiece, sweptProfile, sweptHoles, tolerance, true, method, true);

            middle = null;
            // An emptied composite yields no middle piece. Otherwise the profile is first moved
            // from startPiece onto the middle's first curve.
            if (!(middlePath is CompositeCurve) || ((CompositeCurve)middlePath).CurveList.Count > 0) {
                if (startPiece != null) {
                    ICurve firstCurve = middlePath.GetIndividualCurves()[0];
                    if (sweptHoles != null) {
                        for (int i = 0; i < sweptHoles.Length; ++i)
                            UtilityEx.AlignEntityToSweep(sweptHoles[i], startPiece, firstCurve, ref profilePlane, method, false);
                    }
                    UtilityEx.AlignEntityToSweep(sweptProfile, startPiece, firstCurve, ref profilePlane, method, true);
                }
                middle = BuildSweepBrep(middlePath, sweptProfile, sweptHoles, tolerance, true, method, true);
            }

            end = null;
            if (endPiece != null) {
                // The profile is walked through every middle curve, or through startPiece when
                // there is no middle, with endPiece as the final look-ahead, so the end piece
                // starts where the previous part ended.
                middleCurves = middle != null ? middlePath.GetIndividualCurves() : new ICurve[1] { startPiece };
                if (middleCurves != null) {
                    for (int i = 0; i < middleCurves.Length; ++i) {
                        ICurve next;
                        if (i + 1 < middleCurves.Length)
                            next = middleCurves[i + 1];
                        else
                            next = endPiece;
                        if (sweptHoles != null) {
                            for (int j = 0; j < sweptHoles.Length; ++j)
                                UtilityEx.AlignEntityToSweep(sweptHoles[j], middleCurves[i], next, ref profilePlane, method, false);
                        }
                        UtilityEx.AlignEntityToSweep(sweptProfile, middleCurves[i], next, ref profilePlane, method, true);
                    }
                }
                end = BuildSweepBrep(endPiece, sweptProfile, sweptHoles, tolerance, true, method, true);
            }

            // When only a start piece exists and neither end is cut or capped, its last face is
            // dropped.
            if (!capped && middle == null && end == null && planes[1] == null) {
                faces = start.Faces;
                foreach (Edge edge in start.Edges) // Do not use Clone.
                    edge.Parents = null;
                Array.Resize<Face>(ref faces, faces.Length - 1);
                start.Faces = faces;
            }

            // For an open, uncapped middle with no start piece and no start plane, the last face
            // is copied into the second-to-last slot and the array is shortened, which removes the
            // second-to-last face and keeps the last one.
            if (!capped && !path.IsClosed && middle != null && start == null && planes[0] == null) {
                faces = middle.Faces;
                foreach (Edge edge in middle.Edges) // Do not use Clone.
                    edge.Parents = null;
                faces[faces.Length - 2] = faces[faces.Length - 1];
                Array.Resize<Face>(ref faces, faces.Length - 1);
                middle.Faces = faces;
            }

            // An open, uncapped middle with no end piece and no end plane drops its last face.
            if (!capped && !path.IsClosed && middle != null && end == null && planes[1] == null) {
                faces = middle.Faces;
                foreach (Edge edge in middle.Edges) // Do not use Clone.
                    edge.Parents = null;
                Array.Resize<Face>(ref faces, faces.Length - 1);
                middle.Faces = faces;
            }

            // An end piece standing alone, with nothing before it and no start plane, loses its
            // second-to-last face by the same swap-and-shrink step.
            if (!capped && middle == null && start == null && planes[0] == null) {
                faces = end.Faces;
                foreach (Edge edge in end.Edges) // Do not use Clone.
                    edge.Parents = null;
                faces[faces.Length - 2] = faces[faces.Length - 1];
                Array.Resize<Face>(ref faces, faces.Length - 1);
                end.Faces = faces;
            }

            // Each end piece is trimmed only by its own plane, and the middle is trimmed by both
            // planes only when neither end piece exists. Any failed trim returns null, which
            // SweepCurves turns into a failure of the whole sweep.
            if (start != null && !TrimByPlanes(start, new Plane[1] { planes[0] }, merge | capped))
                return null;

            if (end != null && !TrimByPlanes(end, new Plane[2] { null, planes[1] }, merge | capped))
                return null;

            if (start == null && end == null && !TrimByPlanes(middle, planes, merge | capped))
                return null;

            // The parts are fused start with middle, then with end. When there is no middle, start
            // and end are fused directly, or whichever one exists is returned.
            result = middle;
            if (start != null && middle != null)
                result = ExtractOverlap(start, middle);

            if (result != null && end != null)
                result = ExtractOverlap(result, end);
            else if (middle == null)
                result = start == null ? end : end == null ? start : ExtractOverlap(start, end);

            return result;
        }


        /// <summary>
        /// Sweeps one line segment as a straight extrusion. SplitLineEnds extends the line at both
        /// ends by the full scaled profile length and gives the cut planes; the extrusion runs from
        /// the extended start to the extended end and is then trimmed back.
        /// </summary>
        private static Brep BuildLineSweep(ICurve[] segments, int index, ICurve profile, IList<ICurve> holes, double tolerance, bool capped, bool pathClosed, bool merge) {
            Plane[] planes = new Plane[2];
            double profileSize = UtilityEx.GetScaledLength(profile);
            Line startLine;
            Line endLine;
            ICurve sweptProfile;
            IList<ICurve> sweptHoles;
            UtilityEx.SplitLineEnds(segments, index, profile, holes, profileSize, out startLine, out endLine, out planes[0], out planes[1], out sweptProfile, out sweptHoles, pathClosed);
            // & binds tighter than ||, so the extrusion is closed when capped is set, or when the
            // path is closed and merging is on.
            Brep brep = ExtrudeCurves(sweptProfile, sweptHoles, new Vector3D(startLine.StartPoint, endLine.EndPoint), false, capped || pathClosed & merge, tolerance);
            // The trim result is not checked here, so a failed trim still returns the untrimmed
            // extrusion.
            TrimByPlanes(brep, planes, merge | capped);
            return brep;
        }


        /// <summary>
        /// Intersects the Brep with each non-null plane in order and reports success only when
        /// every intersection returns Success and nothing throws. The pieces output is discarded;
        /// only the returned status is used. An array with only null planes returns true without
        /// touching the Brep.
        /// </summary>
        private static bool TrimByPlanes(Brep brep, Plane[] planes, bool solid) {
            int index;
            Plane plane;

            try {
                for (index = 0; index < planes.Length; ++index) {
                    plane = planes[index];
                    if (!(plane == null)) {
                        Brep[] pieces;
                        if (brep.IntersectWithSurface(plane, null, out pieces, solid, default(Color?)) != devDept.Geometry.booleanFailureType.Success)
                            return false;
                    }
                }
            }
            catch { return false; }

            return true;
        }
    }
}
