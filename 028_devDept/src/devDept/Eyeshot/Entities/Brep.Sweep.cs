/*
 * Builds Breps by sweeping a planar section, with optional inner hole contours, along a rail
 * curve. The entry points take either a Region or an outer curve plus holes. The rail is split
 * into pieces, and with unify on, consecutive tangent pieces are grouped into one CompositeCurve.
 * Each piece or group goes by type to a line, arc or composite builder, which trims its sweep with
 * planes from aoud or aoua and joins parts through BuildTangentIntersection. Between pieces, the
 * profile and holes are passed to aotx together with a Plane frame held by ref, so that state
 * carries from one piece to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using static devDept.Geometry.UtilityEx;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, ISelectionModeHost, IFaceSelectable
    {
        /// <summary>
        /// Turns a Region into an outer contour and a list of holes, then sweeps them with end caps
        /// always requested. The section's contours are cloned, so the Region itself is never
        /// reversed or modified.
        /// </summary>
        internal static Brep[] SweepAlongPath(ICurve rail, Region section, double tolerance, bool unify, sweepMethodType sweepMethod)
        {
            // Contour 0 is taken as the outer boundary; it gets the region's color so the swept
            // result can inherit it.
            ICurve outer = (ICurve)((Entity)section.ContourList[0]).Clone();
            ((Entity)outer).Color = section.Color;
            // Stays null when the region has a single contour, and downstream code treats null as
            // "no holes".
            List<ICurve> inner = null;
            if (section.ContourList.Count > 1)
            {
                inner = new List<ICurve>();
                for (int h = 1; h < section.ContourList.Count; h++)
                {
                    inner.Add((ICurve)((Entity)section.ContourList[h]).Clone());
                }
            }
            // When the section normal has almost no forward component along the rail's start
            // tangent (dot below 1e-6, including perpendicular or backward), every contour is
            // reversed so the sweep runs with a consistent orientation.
            if (Vector3D.Dot(section.Plane.AxisZ, rail.StartTangent) < 0.000001)
            {
                outer.Reverse();
                for (int i = 0; inner != null && i < inner.Count; i++)
                {
                    inner[i].Reverse();
                }
            }
            return SweepAlongPath(rail, outer, inner, tolerance, true, unify, sweepMethod);
        }

        /// <summary>
        /// Sweeps a profile along the rail piece by piece and returns one Brep per independent
        /// part, or null as soon as any piece fails to build or to join. With unify, each piece is
        /// merged into the previous result, so a successful run yields a single Brep.
        /// </summary>
        internal static Brep[] SweepAlongPath(ICurve rail, ICurve section, IList<ICurve> innerSections, double tolerance, bool capEnds, bool unify, sweepMethodType sweepMethod)
        {
            // aouo is applied to the outer section and then to each hole, each time with the rail
            // and the same flags.
            aouo(section, rail, tolerance, capEnds, true);
            if (innerSections != null)
            {
                foreach (ICurve item in innerSections)
                {
                    aouo(item, rail, tolerance, capEnds, true);
                }
            }
            // railCurves receives the rail's pieces; splitPath is false here, whereas
            // CreateSweepBrep passes it through from its caller.
            aotz(rail, tolerance, true, out ICurve[] railCurves, false);
            // The profile and holes are cloned so the calls to aotx below can update them without
            // touching the caller's curves.
            ICurve profile = (ICurve)((Entity)section).Clone();
            ICurve[] holes = null;
            if (innerSections != null)
            {
                holes = new ICurve[innerSections.Count];
                for (int j = 0; j < innerSections.Count; j++)
                {
                    holes[j] = (ICurve)((Entity)innerSections[j]).Clone();
                }
            }
            // Sets the tangent-continuity tolerance for grouping. For tolerance 0.01 it is 1e-8;
            // for tolerance 1e-4 the product 1e-10 is raised to the floor of 1e-9.
            double tangentTolerance = Math.Max(tolerance * 1E-06, 1E-09);
            // Shared across every loop iteration and passed by ref to each aotx call, so its value
            // at one piece depends on all earlier pieces.
            Plane frame = null;
            List<Brep> breps = new List<Brep>();
            List<ICurve> tangentRun = new List<ICurve>();
            // True while the previous piece ended tangent to the current one, meaning the current
            // piece extends an open run.
            bool continuing = false;
            for (int i = 0; i < railCurves.Length; i++)
            {
                ICurve current = railCurves[i];
                ICurve segment = current;
                // Grouping trace for railCurves [L0, A1, L2], where only L0 to A1 is tangent. At
                // i=0, L0 is added and the loop continues. At i=1, A1 is added, the run ends and
                // the segment becomes Composite(L0, A1). At i=2, the run is cleared and L2 is
                // swept alone.
                if (unify)
                {
                    if (!continuing)
                    {
                        tangentRun.Clear();
                    }
                    // The last piece has no successor (next is -1), so a run always ends there,
                    // even on a closed rail.
                    int next = i < railCurves.Length - 1 ? i + 1 : -1;
                    bool tangent = next != -1 && Vector3D.AreCoincident(current.EndTangent, railCurves[next].StartTangent, tangentTolerance);
                    if (tangentRun.Count == 0 | tangent | continuing)
                    {
                        tangentRun.Add(current);
                        continuing = tangent;
                    }
                    if (tangent)
                    {
                        continue;
                    }
                    // A run with one member keeps segment equal to current, so it is dispatched by
                    // its own Line or Arc type.
                    if (tangentRun.Count > 1)
                    {
                        segment = new CompositeCurve((IEnumerable<ICurve>)tangentRun, false);
                    }
                }
                Brep[] segmentBreps = null;
                if (segment is Line)
                {
                    // rail.IsClosed is passed so the builders can treat the first and last pieces
                    // as neighbours.
                    segmentBreps = new Brep[] { BuildLineSegment(railCurves, i, profile, holes, tolerance, capEnds, rail.IsClosed, unify) };
                }
                else if (segment is Arc)
                {
                    if (unify)
                    {
                        segmentBreps = BuildArcSegment(railCurves, i, profile, holes, tolerance, capEnds, rail.IsClosed, unify);
                    }
                    else
                    {
                        // Without unify, arcs use the builder that works from aoua, with a
                        // tolerance ten times tighter.
                        segmentBreps = BuildArcSegmentUntrimmed(railCurves, i, profile, holes, tolerance / 10.0, capEnds, rail.IsClosed, unify);
                    }
                }
                else
                {
                    // Maps the grouped segment back to the index of its first rail piece. For
                    // example, a run of 3 curves that ends at i=5 starts at railCurves[3].
                    int firstIndex = i - (segment.GetIndividualCurves().Length - 1);
                    // Closed rails are forced down the capped path here, even when capEnds is
                    // false.
                    segmentBreps = new Brep[] { BuildCompositeSegment(railCurves, firstIndex, segment, profile, holes, tolerance, capEnds || rail.IsClosed, unify, sweepMethod) };
                }
                // After building, aotx is called for every piece in the segment, each paired with
                // the piece that follows it. The last piece of a group is paired with the next
                // rail piece, or with null at the rail's end.
                if (segment is CompositeCurve compositeCurve)
                {
                    for (int o = 0; o < compositeCurve.CurveList.Count; o++)
                    {
                        ICurve following = null;
                        if (o + 1 < compositeCurve.CurveList.Count)
                        {
                            following = compositeCurve.CurveList[o + 1];
                        }
                        else if (i + 1 < railCurves.Length)
                        {
                            following = railCurves[i + 1];
                        }
                        if (holes != null)
                        {
                            for (int w = 0; w < holes.Length; w++)
                            {
                                // Holes are passed with false and are handled before the profile,
                                // which is passed with true. All of these calls share the same
                                // frame.
                                aotx(holes[w], compositeCurve.CurveList[o], following, ref frame, sweepMethod, false);
                            }
                        }
                        aotx(profile, compositeCurve.CurveList[o], following, ref frame, sweepMethod, true);
                    }
                }
                else
                {
                    ICurve following = null;
                    if (i + 1 < railCurves.Length)
                    {
                        following = railCurves[i + 1];
                    }
                    if (holes != null)
                    {
                        for (int x = 0; x < holes.Length; x++)
                        {
                            aotx(holes[x], current, following, ref frame, sweepMethod, false);
                        }
                    }
                    aotx(profile, current, following, ref frame, sweepMethod, true);
                }
                // A builder that returns an array whose first entry is null aborts the whole sweep
                // with null. This happens, for example, when a unify join inside an arc segment
                // fails.
                if (segmentBreps != null && segmentBreps.Length != 0)
                {
                    if (segmentBreps[0] == null)
                        return null;

                    // Only the first two entries are recolored, and the arc builders return at
                    // most two Breps.
                    segmentBreps[0].Color = ((Entity)section).Color;
                    segmentBreps[0].ColorMethod = colorMethodType.byEntity;
                    if (segmentBreps.Length > 1)
                    {
                        segmentBreps[1].Color = ((Entity)section).Color;
                        segmentBreps[1].ColorMethod = colorMethodType.byEntity;
                    }
                    if (breps.Count == 0)
                    {
                        breps.AddRange(segmentBreps);
                    }
                    else if (unify)
                    {
                        Brep joined = BuildTangentIntersection(breps[breps.Count - 1], segmentBreps[0]);
                        if (joined != null)
                        {
                            breps[breps.Count - 1] = joined;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        breps.AddRange(segmentBreps);
                    }
                }
            }
            return breps.ToArray();
        }

        /// <summary>
        /// Builds a single Brep directly from swept topology. It accumulates vertices, edges and
        /// faces across every path piece, first for the outer profile and then for each hole. Open
        /// paths get planar caps when capEnds is set. Closed paths keep their hole faces in a
        /// separate list handed to the Brep constructor.
        /// </summary>
        internal static Brep CreateSweepBrep(ICurve path, ICurve section, IList<ICurve> innerSections, double tolerance, bool capEnds, sweepMethodType sweepMethod, bool splitPath)
        {
            aotz(path, tolerance, true, out ICurve[] pathCurves, splitPath);
            ICurve profile = (ICurve)((Entity)section).Clone();
            List<ICurve> holes = new List<ICurve>();
            if (innerSections != null)
            {
                foreach (ICurve item in innerSections)
                {
                    holes.Add((ICurve)((Entity)item).Clone());
                }
            }
            // Closed paths never get caps, whatever capEnds says.
            bool addCaps = !path.IsClosed & capEnds;
            List<Point3D> vertices = new List<Point3D>();
            List<Brep.Edge> edges = new List<Brep.Edge>();
            List<Brep.Face> faces = new List<Brep.Face>();
            List<Brep.Face[]> holeFaces = new List<Brep.Face[]>();
            // Slot 0 holds the outer profile's loop and slot n+1 holds the loop of hole n. Only
            // the first piece fills startLoops and only the last piece fills endLoops.
            Brep.Loop[] endLoops = new Brep.Loop[holes.Count + 1];
            Brep.Loop[] startLoops = new Brep.Loop[holes.Count + 1];
            // The planarity tolerance scales with the profile: a Diagonal of 50 gives 0.05. The
            // start plane is captured here, before any sweeping.
            double planarTolerance = Surface.afxi(new ICurve[] { profile }).Diagonal * 0.001;
            profile.IsPlanar(planarTolerance, out Plane startPlane);
            for (int m = 0; m < pathCurves.Length; m++)
            {
                // The current vertex and edge counts are passed as base offsets, so each piece
                // numbers its new elements after those already collected. Null entries in the
                // returned arrays are filtered out before appending.
                BuildSweptTopology(pathCurves, m, profile, tolerance, vertices.Count, edges.Count, sweepMethod, out Point3D[] segmentVertices, out Brep.Edge[] segmentEdges, out Brep.Face[] segmentFaces, out Brep.OrientedEdge[] startEdges, out Brep.OrientedEdge[] endEdges);
                vertices.AddRange(segmentVertices.Where(pt => pt != null));
                edges.AddRange(segmentEdges.Where(edge => edge != null));
                faces.AddRange(segmentFaces);
                if (m == 0)
                {
                    startLoops[0] = new Brep.Loop(startEdges, false);
                }
                if (m == pathCurves.Length - 1)
                {
                    endLoops[0] = new Brep.Loop(endEdges);
                }
            }
            // On a closed path, OffsetNegativeIndices is given the final vertex and edge totals of
            // the outer sweep. Note that faceArray is a local copy of the list here, while edges
            // is passed by ref.
            if (path.IsClosed)
            {
                Brep.Face[] faceArray = faces.ToArray();
                OffsetNegativeIndices(vertices.Count, edges.Count, ref edges, ref faceArray);
            }
            for (int n = 0; n < holes.Count; n++)
            {
                // Records where this hole's face arrays begin, so the closed-path pass below
                // touches only this hole's faces.
                int firstHoleFace = holeFaces.Count;
                for (int o = 0; o < pathCurves.Length; o++)
                {
                    BuildSweptTopology(pathCurves, o, holes[n], tolerance, vertices.Count, edges.Count, sweepMethod, out Point3D[] segmentVertices, out Brep.Edge[] segmentEdges, out Brep.Face[] segmentFaces, out Brep.OrientedEdge[] startEdges, out Brep.OrientedEdge[] endEdges);
                    vertices.AddRange(segmentVertices.Where(pt => pt != null));
                    edges.AddRange(segmentEdges.Where(edge => edge != null));
                    // On closed paths, hole faces go to holeFaces instead of faces, and reach the
                    // Brep constructor as a separate argument.
                    if (path.IsClosed)
                    {
                        holeFaces.Add(segmentFaces);
                    }
                    else
                    {
                        faces.AddRange(segmentFaces);
                    }
                    if (o == 0)
                    {
                        startLoops[n + 1] = new Brep.Loop(startEdges, false);
                    }
                    if (o == pathCurves.Length - 1)
                    {
                        endLoops[n + 1] = new Brep.Loop(endEdges);
                    }
                }
                if (path.IsClosed)
                {
                    for (int t = firstHoleFace; t < holeFaces.Count; t++)
                    {
                        Brep.Face[] faceArray = holeFaces[t];
                        OffsetNegativeIndices(vertices.Count, edges.Count, ref edges, ref faceArray);
                    }
                }
            }
            if (addCaps)
            {
                // The end plane is read from profile after all the BuildSweptTopology calls,
                // whereas startPlane was read before them. The start cap is anchored at the first
                // vertex and the end cap at profile.StartPoint.
                profile.IsPlanar(planarTolerance, out Plane endPlane);
                // The two cap surfaces take the next two face indices, faces.Count and faces.Count
                // + 1.
                PlanarSurf startCap = new PlanarSurf((Point3D)vertices[0].Clone(), startPlane.AxisZ, startPlane.AxisX, faces.Count);
                PlanarSurf endCap = new PlanarSurf((Point3D)profile.StartPoint.Clone(), endPlane.AxisZ, endPlane.AxisX, faces.Count + 1);
                aegq(faces, edges, startCap, endCap, startLoops, endLoops, false);
            }
            return new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), holeFaces.ToArray(), false, tolerance);
        }

        /// <summary>
        /// Sweeps one rail arc. With no trimming planes from aoud, the whole arc is swept in one
        /// piece. Otherwise the arc is split at its domain midpoint, and each half may be extended
        /// by aoud's start or end line, swept and trimmed, and then fused. When a fusion fails
        /// without unify, both halves are returned.
        /// </summary>
        private static Brep[] BuildArcSegment(ICurve[] railCurves, int index, ICurve section, IList<ICurve> innerSections, double tolerance, bool capEnds, bool closedRail, bool unify)
        {
            Arc arc = (Arc)railCurves[index];
            Plane[] planes = new Plane[2];
            double width = aoty(section);
            // aoud is given half the value from aoty here, whereas the line and composite builders
            // pass the full value.
            aoud(railCurves, index, section, innerSections, width / 2.0, out Line startLine, out Line endLine, out planes[0], out planes[1], out ICurve profile, out IList<ICurve> holes, closedRail);
            Brep first = null;
            // With no planes on either side, no split is needed, so aegi sweeps the untrimmed
            // section clones through the full arc angle about its axis.
            if (planes[0] == null && planes[1] == null)
            {
                profile = (ICurve)((Entity)section).Clone();
                if (innerSections != null)
                {
                    holes = new ICurve[innerSections.Count];
                    for (int k = 0; k < innerSections.Count; k++)
                    {
                        holes[k] = (ICurve)((Entity)innerSections[k]).Clone();
                    }
                }
                else
                {
                    holes = innerSections;
                }
                first = aegi(profile, holes, 0.0, arc.AngleInRadians, arc.Plane.AxisZ, arc.Center, unify || capEnds, tolerance);
                first.FlipNormal();
            }
            else
            {
                // aoub receives half the arc angle and supplies the profile and holes used for
                // both halves.
                aoub(section, innerSections, arc.AngleInRadians / 2.0, arc, out profile, out holes);
                // The first half runs from the domain midpoint back to Low, so it is traversed
                // toward the arc start. startLine is reversed to continue in that direction.
                Arc firstHalf = new Arc(arc.Plane, arc.Center, arc.Radius, arc.Domain.Mid, arc.Domain.Low);
                ICurve firstPath = new CompositeCurve((ICurve)firstHalf);
                startLine.Reverse();
                if (planes[0] != null)
                {
                    ((CompositeCurve)firstPath).CurveList.Add(startLine);
                }
                // The composite has more than one member only when startLine was appended. It is
                // then merged through Surface.afza and swept with rotation-minimizing frames.
                if (((CompositeCurve)firstPath).CurveList.Count > 1)
                {
                    firstPath = Surface.afza(new List<ICurve> { firstPath })[0];
                    first = CreateSweepBrep(firstPath, profile, holes, tolerance, true, sweepMethodType.RotationMinimizingFrames, true);
                    first.FlipNormal();
                }
                else
                {
                    first = aegi(profile, holes, 0.0, firstHalf.AngleInRadians, firstHalf.Plane.AxisZ, firstHalf.Center, true, tolerance);
                }
            }
            // The first half is trimmed only by the start plane. The second slot is null, so
            // TrimWithPlanes skips it.
            bool trimmed = TrimWithPlanes(first, new Plane[] { planes[0], null }, unify || capEnds);
            if (planes[0] == null && planes[1] == null)
            {
                return new Brep[] { first };
            }
            Arc secondHalf = new Arc(arc.Plane, arc.Center, arc.Radius, arc.Domain.Mid, arc.Domain.High);
            ICurve secondPath = new CompositeCurve((ICurve)secondHalf);
            Brep second;
            if (planes[1] != null)
            {
                ((CompositeCurve)secondPath).CurveList.Add(endLine);
                secondPath = Surface.afza(new List<ICurve> { secondPath })[0];
                second = CreateSweepBrep(secondPath, profile, holes, tolerance, true, sweepMethodType.RotationMinimizingFrames, true);
            }
            else
            {
                second = aegi(profile, holes, 0.0, secondHalf.AngleInRadians, secondHalf.Plane.AxisZ, secondHalf.Center, true, tolerance);
                second.FlipNormal();
            }
            // With no end plane and no caps wanted, the last face of the second half is removed,
            // and Parents is cleared on every edge first.
            if (planes[1] == null && !capEnds)
            {
                Brep.Face[] faceList = second.Faces;
                foreach (Brep.Edge edge in second.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref faceList, faceList.Length - 1);
                second.Faces = faceList;
            }
            // trimmed is true only if both halves trimmed without failure, and only then is a
            // fusion attempted.
            trimmed &= TrimWithPlanes(second, new Plane[] { null, planes[1] }, unify || capEnds);
            Brep joined = null;
            if (second != null)
            {
                if (trimmed)
                {
                    joined = BuildTangentIntersection(first, second);
                }
                if (joined == null && !unify)
                {
                    return new Brep[] { first, second };
                }
            }
            // With unify, a failed fusion returns [null], which makes SweepAlongPath return null.
            return new Brep[] { joined };
        }

        /// <summary>
        /// Arc builder driven by aoua, which yields one or two arcs plus trimming planes. A single
        /// arc is swept, trimmed on both sides and returned. Two arcs are swept separately, trimmed
        /// on their outer sides and fused.
        /// </summary>
        private static Brep[] BuildArcSegmentUntrimmed(ICurve[] railCurves, int index, ICurve section, IList<ICurve> innerSections, double tolerance, bool capEnds, bool closedRail, bool unify)
        {
            Plane[] plane = new Plane[2];
            aoua(railCurves, index, section, innerSections, tolerance, out Arc firstArc, out Arc secondArc, out plane[0], out plane[1], out ICurve profile, out IList<ICurve> holes, closedRail, false);
            // Intermediate caps are kept whenever a second arc exists, so the two halves can be
            // trimmed and fused as closed pieces.
            bool keepCaps = secondArc != null | unify | capEnds;
            Brep brep = aegi(profile, holes, 0.0, firstArc.AngleInRadians, firstArc.Plane.AxisZ, firstArc.Center, keepCaps, tolerance);
            // With a single arc, both planes apply to it. With two arcs, the end plane is kept for
            // the second arc.
            bool trimmed = TrimWithPlanes(brep, new Plane[] { plane[0], (secondArc == null) ? plane[1] : null }, unify || capEnds);
            if (secondArc == null)
            {
                brep.FlipNormal();
                return new Brep[] { brep };
            }
            // With no start plane and capEnds off, the last face of the first arc's Brep is
            // removed, and the edges' Parents are cleared before the face array shrinks.
            if (plane[0] == null && !capEnds)
            {
                Brep.Face[] faceList = brep.Faces;
                foreach (Brep.Edge edge in brep.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref faceList, faceList.Length - 1);
                brep.Faces = faceList;
            }
            Brep brep2 = aegi(profile, holes, 0.0, secondArc.AngleInRadians, secondArc.Plane.AxisZ, secondArc.Center, keepCaps, tolerance);
            brep2.FlipNormal();
            if (plane[1] == null && !capEnds)
            {
                Brep.Face[] faceList = brep2.Faces;
                foreach (Brep.Edge edge in brep2.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref faceList, faceList.Length - 1);
                brep2.Faces = faceList;
            }
            trimmed &= TrimWithPlanes(brep2, new Plane[] { null, plane[1] }, unify || capEnds);
            Brep brep3 = null;
            if (brep2 != null)
            {
                if (trimmed)
                {
                    brep3 = BuildTangentIntersection(brep, brep2);
                }
                // As in BuildArcSegment, a failed fusion returns both pieces when unify is off,
                // and [null] when it is on.
                if (brep3 == null && !unify)
                {
                    return new Brep[] { brep, brep2 };
                }
            }
            return new Brep[] { brep3 };
        }

        /// <summary>
        /// Sweeps a composite group of rail pieces. When aoud supplies a start or end plane, the
        /// group's first or last piece is split off and swept separately as startPiece or endPiece,
        /// together with aoud's line. Up to three Breps are built, trimmed by those planes and
        /// fused in order: start, middle, end.
        /// </summary>
        private static Brep BuildCompositeSegment(ICurve[] railCurves, int index, ICurve path, ICurve section, ICurve[] innerSections, double tolerance, bool capEnds, bool unify, sweepMethodType sweepMethod)
        {
            Plane[] plane = new Plane[2];
            ICurve pathCopy = (ICurve)((Entity)path).Clone();
            ICurve profile = (ICurve)((Entity)section).Clone();
            ICurve[] holes = null;
            if (innerSections != null)
            {
                holes = innerSections.Select(lc => (ICurve)((Entity)lc).Clone()).ToArray();
            }
            ICurve startPiece = null;
            ICurve endPiece = null;
            if (pathCopy is CompositeCurve compositeCurve)
            {
                // Becomes 1 when a leading Line is removed from the copy. Later rail indices must
                // then add it back to reach the original piece.
                int startOffset = 0;
                if (compositeCurve.CurveList[0] is Line)
                {
                    double width = aoty(profile);
                    aoud(railCurves, index, profile, holes, width, out Line startLine, out Line endLine, out plane[0], out _, out ICurve trimmedProfile, out IList<ICurve> trimmedHoles, pathCopy.IsClosed);
                    // The start piece spans from startLine's start to endLine's end, giving a
                    // single straight piece in place of the first line.
                    Line line = new Line(startLine.StartPoint, endLine.EndPoint);
                    if (plane[0] != null)
                    {
                        startPiece = line;
                        compositeCurve.CurveList.RemoveAt(0);
                        startOffset = 1;
                    }
                    // In the line case the trimmed profile and holes from aoud are adopted even
                    // when no start plane was returned.
                    profile = trimmedProfile;
                    holes = (trimmedHoles != null) ? trimmedHoles.ToArray() : null;
                }
                else if (compositeCurve.CurveList[0] is Arc)
                {
                    double width = aoty(profile);
                    aoud(railCurves, index, profile, holes, width, out Line startLine, out _, out plane[0], out _, out ICurve trimmedProfile, out IList<ICurve> trimmedHoles, pathCopy.IsClosed);
                    if (plane[0] != null)
                    {
                        Arc arc = (Arc)railCurves[index];
                        // For a leading arc, startPiece is aoud's startLine followed by the first
                        // half of the rail arc (t0 to Mid). The composite keeps only the second
                        // half, so the first curve is replaced rather than removed and startOffset
                        // stays 0.
                        ICurve curve = new CompositeCurve((ICurve)new Arc(arc.Plane, arc.Center, arc.Radius, arc.Domain.t0, arc.Domain.Mid));
                        ((CompositeCurve)curve).CurveList.Insert(0, startLine);
                        if (((CompositeCurve)curve).CurveList.Count > 1)
                        {
                            curve = Surface.afza(new List<ICurve> { curve })[0];
                        }
                        else
                        {
                            curve = ((CompositeCurve)curve).CurveList[0];
                        }
                        startPiece = curve;
                        compositeCurve.CurveList[0] = new Arc(arc.Plane, arc.Center, arc.Radius, arc.Domain.Mid, arc.Domain.t1);
                        profile = trimmedProfile;
                        holes = (trimmedHoles != null) ? trimmedHoles.ToArray() : null;
                    }
                }
                int lastIndex = compositeCurve.CurveList.Count - 1;
                if (lastIndex >= 0 && compositeCurve.CurveList[lastIndex] is Line)
                {
                    double width = aoty(profile);
                    // Maps the last composite member back to the rail. For example, with index 3
                    // and four members where a leading Line was removed, lastIndex is 2 and
                    // startOffset 1, giving railCurves[6], the group's original last piece.
                    aoud(railCurves, index + lastIndex + startOffset, profile, holes, width, out Line startLine, out Line endLine, out _, out plane[1], out _, out _, pathCopy.IsClosed);
                    if (plane[1] != null)
                    {
                        endPiece = new Line(startLine.StartPoint, endLine.EndPoint);
                        compositeCurve.CurveList.RemoveAt(lastIndex);
                    }
                }
                else if (lastIndex >= 0 && compositeCurve.CurveList[lastIndex] is Arc)
                {
                    double width = aoty(profile);
                    aoud(railCurves, index + lastIndex + startOffset, profile, holes, width, out _, out Line endLine, out _, out plane[1], out _, out _, pathCopy.IsClosed);
                    if (plane[1] != null)
                    {
                        Arc arc2 = (Arc)railCurves[index + lastIndex + startOffset];
                        // The end piece is the second half of the last rail arc (Mid to t1) plus
                        // aoud's endLine, and the composite keeps the arc's first half.
                        ICurve curve = new CompositeCurve((ICurve)new Arc(arc2.Plane, arc2.Center, arc2.Radius, arc2.Domain.Mid, arc2.Domain.t1));
                        ((CompositeCurve)curve).CurveList.Add(endLine);
                        if (((CompositeCurve)curve).CurveList.Count > 1)
                        {
                            curve = Surface.afza(new List<ICurve> { curve })[0];
                        }
                        else
                        {
                            curve = ((CompositeCurve)curve).CurveList[0];
                        }
                        endPiece = curve;
                        compositeCurve.CurveList[lastIndex] = new Arc(arc2.Plane, arc2.Center, arc2.Radius, arc2.Domain.t0, arc2.Domain.Mid);
                    }
                }
            }
            Plane frame = null;
            Brep startBrep = null;
            if (startPiece != null)
            {
                startBrep = CreateSweepBrep(startPiece, profile, holes, tolerance, true, sweepMethod, true);
            }
            Brep brep = null;
            // The middle sweep is skipped when splitting off both ends emptied the composite.
            if (!(pathCopy is CompositeCurve) || ((CompositeCurve)pathCopy).CurveList.Count > 0)
            {
                // Before the middle sweep, the profile and holes are passed to aotx with
                // startPiece and the first remaining curve, so the shared frame continues from the
                // start piece.
                if (startPiece != null)
                {
                    ICurve firstCurve = pathCopy.GetIndividualCurves()[0];
                    if (holes != null)
                    {
                        for (int j = 0; j < holes.Length; j++)
                        {
                            aotx(holes[j], startPiece, firstCurve, ref frame, sweepMethod, false);
                        }
                    }
                    aotx(profile, startPiece, firstCurve, ref frame, sweepMethod, true);
                }
                brep = CreateSweepBrep(pathCopy, profile, holes, tolerance, true, sweepMethod, true);
            }
            Brep brep2 = null;
            if (endPiece != null)
            {
                // If there is no middle Brep, aotx is fed the start piece alone before the end
                // piece is swept.
                ICurve[] individualCurves = (brep != null) ? pathCopy.GetIndividualCurves() : new ICurve[] { startPiece };
                if (individualCurves != null)
                {
                    for (int k = 0; k < individualCurves.Length; k++)
                    {
                        ICurve following;
                        if (k + 1 < individualCurves.Length)
                        {
                            following = individualCurves[k + 1];
                        }
                        else
                        {
                            following = endPiece;
                        }
                        if (holes != null)
                        {
                            for (int l = 0; l < holes.Length; l++)
                            {
                                aotx(holes[l], individualCurves[k], following, ref frame, sweepMethod, false);
                            }
                        }
                        aotx(profile, individualCurves[k], following, ref frame, sweepMethod, true);
                    }
                }
                brep2 = CreateSweepBrep(endPiece, profile, holes, tolerance, true, sweepMethod, true);
            }
            // Only a start Brep exists and there is no end plane, so its last face is removed when
            // caps are off.
            if (!capEnds && brep == null && brep2 == null && plane[1] == null)
            {
                Brep.Face[] faceList = startBrep.Faces;
                foreach (Brep.Edge edge in startBrep.Edges)
                {
                    edge.Parents = null;
                }
                Array.Resize(ref faceList, faceList.Length - 1);
                startBrep.Faces = faceList;
            }
            if (!capEnds && !path.IsClosed && brep != null && startBrep == null && plane[0] == null)
            {
                Brep.Face[] faceList2 = brep.Faces;
                foreach (Brep.Edge edge2 in brep.Edges)
                {
                    edge2.Parents = null;
                }
                // Removes the second-to-last face while keeping the last. For example, [s0, s1, A,
                // B] becomes [s0, s1, B].
                faceList2[faceList2.Length - 2] = faceList2[faceList2.Length - 1];
                Array.Resize(ref faceList2, faceList2.Length - 1);
                brep.Faces = faceList2;
            }
            if (!capEnds && !path.IsClosed && brep != null && brep2 == null && plane[1] == null)
            {
                Brep.Face[] faceList3 = brep.Faces;
                foreach (Brep.Edge edge3 in brep.Edges)
                {
                    edge3.Parents = null;
                }
                Array.Resize(ref faceList3, faceList3.Length - 1);
                brep.Faces = faceList3;
            }
            if (!capEnds && brep == null && startBrep == null && plane[0] == null)
            {
                Brep.Face[] faceList4 = brep2.Faces;
                foreach (Brep.Edge edge4 in brep2.Edges)
                {
                    edge4.Parents = null;
                }
                faceList4[faceList4.Length - 2] = faceList4[faceList4.Length - 1];
                Array.Resize(ref faceList4, faceList4.Length - 1);
                brep2.Faces = faceList4;
            }
            // Each split-off piece is trimmed only by its own plane. The whole middle Brep is
            // trimmed by both planes only when nothing was split off.
            if (startBrep != null && !TrimWithPlanes(startBrep, new Plane[] { plane[0] }, unify || capEnds))
            {
                return null;
            }
            if (brep2 != null && !TrimWithPlanes(brep2, new Plane[] { null, plane[1] }, unify || capEnds))
            {
                return null;
            }
            if (startBrep == null && brep2 == null && !TrimWithPlanes(brep, plane, unify || capEnds))
            {
                return null;
            }
            // Fusion order is start with middle, then that result with end. When there is no
            // middle Brep, the start and end Breps are fused directly, or whichever one exists is
            // returned.
            Brep result = brep;
            if (startBrep != null && brep != null)
            {
                result = BuildTangentIntersection(startBrep, brep);
            }
            if (result != null && brep2 != null)
            {
                result = BuildTangentIntersection(result, brep2);
            }
            else if (brep == null)
            {
                result = startBrep == null ? brep2 : brep2 == null ? startBrep : BuildTangentIntersection(startBrep, brep2);
            }
            return result;
        }

        /// <summary>
        /// Sweeps one straight rail piece using the profile and holes from aoud and the vector from
        /// startLine's start to endLine's end, then trims it with aoud's planes. The trim result is
        /// not checked, so the Brep is returned even when a trim fails.
        /// </summary>
        private static Brep BuildLineSegment(ICurve[] railCurves, int index, ICurve section, IList<ICurve> innerSections, double tolerance, bool capEnds, bool closedRail, bool unify)
        {
            Plane[] array = new Plane[2];
            double width = aoty(section);
            aoud(railCurves, index, section, innerSections, width, out Line line, out Line line2, out array[0], out array[1], out ICurve curve, out IList<ICurve> list, closedRail);
            Vector3D direction = new Vector3D(line.StartPoint, line2.EndPoint);
            // Caps are requested when the caller wants them, or when a closed rail is being
            // unified.
            Brep brep = aegh(curve, list, direction, false, capEnds || (closedRail && unify), tolerance);
            TrimWithPlanes(brep, array, unify || capEnds);
            return brep;
        }

        /// <summary>
        /// Trims brep in place by each non-null plane in order and discards the pieces returned
        /// through the out array. It returns false on the first non-Success result or on any
        /// exception, and returns true for an empty or all-null array.
        /// </summary>
        private static bool TrimWithPlanes(Brep brep, Plane[] planes, bool keepCaps)
        {
            try
            {
                for (int i = 0; i < planes.Length; i++)
                {
                    Plane plane = planes[i];
                    if (plane != null)
                    {
                        Brep[] array;
                        booleanFailureType failure = brep.aeia(plane, null, out array, keepCaps);
                        if (failure != booleanFailureType.Success)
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
    }
}
