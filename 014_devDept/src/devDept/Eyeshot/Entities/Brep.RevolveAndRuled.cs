/*
 * Builds boundary-representation solids in two ways: by revolving a profile, with optional hole
 * curves, about an axis, and by joining two trimmed surfaces with side faces between matching trim
 * edges. RevolveProfile splits each loop into pieces and calls RevolveCurve once per piece, in
 * order. RevolveCurve appends vertices, edges and at most one face to lists shared across those
 * calls, and refers by index to entries that the next call, or the first call of the loop,
 * creates. Per-loop start-side and end-side edge rings gathered from those calls become the loops
 * for the optional caps. Ruled pairs the outer and inner trimming contours of the two surfaces
 * edge by edge, records how seam trims pair up, and adds both surfaces as bottom and top faces.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Boundary representation.
	/// </summary>
	public partial class Brep : Entity, IFace, IFaceSelectable
	{
		#region Methods

        /// <summary>
        /// axisOffset carries the signed sweep. Its sign decides face and loop orientation, its
        /// absolute value is the rotation that produces the far side, and a multiple of 2π counts
        /// as a full turn. angleRad is the start angle the profile is rotated to before sweeping.
        /// Holes go through the same steps as the base profile, except that axis segments are
        /// stripped only from the base profile. The cap planes come only from the base profile.
        /// </summary>
        internal static Brep RevolveProfile(ICurve baseProfile, IList<ICurve> holes, double angleRad, double axisOffset, Vector3D axisDir, Point3D axisOrigin, bool caps, double tolerance)
        {

            // The threshold scales with tolerance; with tolerance 1e-3 the remainder must be under
            // 1e-9. A zero sweep also passes this test.
            bool isFullTurn = Math.Abs(axisOffset % (2 * Math.PI)) < 1e-6 * tolerance;

            // makes angle in any case positive
            double signAngle = axisOffset;
            // The normalized copy is what RevolveCurve receives; the rotations in this method
            // still use axisDir as given.
            Vector3D axis = (Vector3D)axisDir.Clone();
            axis.Normalize();
            // FixRevAngle must see the signed sweep, so this step has to run before axisOffset is
            // made absolute.
            angleRad = Utility.FixRevAngle(angleRad, axisOffset).t0;
            // From here on the sweep is non-negative, and its direction survives only in
            // signAngle.
            axisOffset = Math.Abs(axisOffset);


            // One loop slot for the base profile plus one per hole; a null holes list counts as
            // none.
            int pc = 1 + (holes != null ? holes.Count : 0);

            #region Profile curves

            ICurve[][] profile = new ICurve[pc][];

            // Rotates the profile to the start angle.
            Entity curveBefore = (Entity)((Entity)baseProfile).Clone();
            // curveBefore stays at the start angle and is reused by the cap step, which rotates it
            // again by the sweep to reach the far end.
            curveBefore.Rotate(angleRad, axisDir, axisOrigin);
            // activeCurves, the output of wbc, is treated below as the ordered pieces of the base
            // profile; each piece is revolved separately.
            UtilityEx.wbc((ICurve)curveBefore, tolerance, false, out ICurve[] activeCurves, false);

            // External profile
            List<ICurve> ERCurves = activeCurves.ToList();

            #endregion


            #region Add vertices and edges


            List<Point3D> pts = new List<Point3D>(activeCurves.Length * 2);
            if (isFullTurn || !caps)
            {
                int removedCount = 0;
                for (int i = 0; i < activeCurves.Length; i++)
                {
                    ICurve curve = activeCurves[i];
                    // Bounding box corners of every piece are collected only to size eps below.
                    pts.AddRange(((Entity)curve).EstimateBoundingBox(null, null));

                    // Removes segments lying on the rotation axis.
                    if (UtilityEx.IsLine(curve))
                    {
                        // A segment counts as lying on the axis only when both of its ends project
                        // onto themselves by Equals.
                        Point3D startProj = curve.StartPoint.ProjectTo(new Segment3D(axisOrigin, axisOrigin + axis));
                        Point3D endProj = curve.EndPoint.ProjectTo(new Segment3D(axisOrigin, axisOrigin + axis));

                        if (startProj.Equals(curve.StartPoint) && endProj.Equals(curve.EndPoint))
                        {
                            // Removing a piece leaves a gap at the axis, which is why the base
                            // loop's isClosed below requires that no piece was removed.
                            ERCurves.Remove(curve);
                            removedCount++;
                        }

                        // One axis segment is allowed; a second one throws as soon as it is found.
                        if (removedCount > 1)
                            throw new EyeshotException("The profile has more than one segment lying on the revolution axis.");
                    }
                }

                Utility.ComputeBoundingBox(pts, out Point3D boxMin, out Point3D boxMax);
                // eps is one millionth of the box diagonal times tolerance; a diagonal of 100 with
                // tolerance 1e-3 gives 1e-7.
                double eps = new Size3D(boxMin, boxMax).Diagonal * 1e-6 * tolerance;

                // Only a closed profile that lost a piece goes through SortAndOrient; open or
                // untouched profiles keep the order from wbc.
                if (baseProfile.IsClosed && removedCount > 0)
                    UtilityEx.SortAndOrient(ERCurves, eps);
            }

            profile[0] = ERCurves.ToArray();
            // vertexCount counts pieces over all loops and only sets list capacities.
            int vertexCount = ERCurves.Count;

            // Topological Loops and Edges
            if (holes != null)
                for (int i = 0; i < holes.Count; i++)
                {
                    // Holes are rotated to the same start angle but keep every piece, including
                    // any that lie on the axis.
                    Entity curveBefore2 = (Entity)((Entity)holes[i]).Clone();
                    curveBefore2.Rotate(angleRad, axisDir, axisOrigin);
                    UtilityEx.wbc((ICurve)curveBefore2, tolerance, false, out ICurve[] arrCrvS, false);

                    profile[i + 1] = arrCrvS;
                    vertexCount += arrCrvS.Length;
                }


            // Points
            List<Point3D> vertices = new List<Point3D>(vertexCount * 2);
            List<Edge> edges = new List<Edge>(vertexCount * 3);
            List<Face> faces = new List<Face>(vertexCount);
            // Hole faces of a full turn are collected here, apart from faces, and are handed to
            // the Brep constructor as a separate argument.
            List<Face[]> faceDups = new List<Face[]>();
            // Per-loop rings of start-side and end-side edges, filled through RevolveCurve's
            // outerEdges and innerEdges arrays and read only by the cap step.
            Loop[] outerLoops = new Loop[profile.Length];
            Loop[] innerLoops = new Loop[profile.Length];

            #endregion



            #region Make Faces

            for (int i = 0; i < profile.Length; i++)
            {
                // Each loop's faces are gathered separately so that their sense can be flipped as
                // a group and routed to faces or faceDups.
                List<Face> internalFaces = new List<Face>(vertexCount);

                // firstVrt and firstEdge mark where this loop's entries begin; RevolveCurve uses
                // them to close the last piece back onto the first.
                int firstVrt = vertices.Count, firstEdge = edges.Count;
                bool isClosed;
                // When an axis segment was removed, the base loop is revolved as an open chain.
                // For example, a closed rectangle with one side on the axis becomes a three-piece
                // open chain.
                if (i == 0)
                    isClosed = ((activeCurves.Length == profile[i].Length) && baseProfile.IsClosed);
                else
                    isClosed = holes[i - 1].IsClosed;

                OrientedEdge[] outerEdges = new OrientedEdge[profile[i].Length];
                OrientedEdge[] innerEdges = new OrientedEdge[profile[i].Length];

                for (int j = 0; j < profile[i].Length; j++)
                {
                    // Calls must run in piece order, because each call predicts the indices of the
                    // vertices and edges that the next call adds first.
                    RevolveCurve(profile[i][j], isClosed, j, profile[i].Length, axisOffset, axis, axisOrigin, firstVrt, firstEdge, ref vertices, ref edges, ref internalFaces, ref outerEdges, ref innerEdges);
                }

                // Wrong sense if sweeping to the right so change sense        
                // to have correct material sign.
                if (signAngle < 0)
                    for (int k = 0; k < internalFaces.Count; k++)
                    {
                        // Only the first loop is flipped; a face has a second loop only in
                        // RevolveCurve's zero-angle radial case.
                        internalFaces[k].Sense = !internalFaces[k].Sense;
                        internalFaces[k].Loops[0].Sense = !internalFaces[k].Loops[0].Sense;
                    }

                // For a full turn, hole faces go to faceDups; base profile faces and all faces of
                // a partial turn go to faces.
                if (isFullTurn && i > 0)
                    faceDups.Add(internalFaces.ToArray());
                else
                    faces.AddRange(internalFaces);

                // The loop direction flags swap with the sweep sign, so the start and end rings
                // always run opposite ways.
                if (signAngle < 0)
                {
                    outerLoops[i] = new Loop(outerEdges.ToArray(), false);
                    innerLoops[i] = new Loop(innerEdges.ToArray());
                }
                else
                {
                    outerLoops[i] = new Loop(outerEdges.ToArray());
                    innerLoops[i] = new Loop(innerEdges.ToArray(), false);
                }
            }

            #endregion


            #region Fill the bases

            // Caps are built only for a partial turn, since a full turn has no open ends.
            if (caps && !isFullTurn)
            {
                // srfSize is the planarity tolerance: the Diagonal of ovk's result for the base
                // profile, scaled by tolerance.
                double srfSize = Surface.ovk(new ICurve[] { (ICurve)curveBefore }).Diagonal * tolerance;

                Plane curvePlane, curvePlaneAfter;

                ((ICurve)curveBefore).IsPlanar(srfSize, out curvePlane);

                // Rotating by the non-negative sweep moves the start-angle profile to the far side
                // for the second plane.
                curveBefore.Rotate(axisOffset, axisDir, axisOrigin);

                ((ICurve)curveBefore).IsPlanar(srfSize, out curvePlaneAfter);

                // The start cap's origin is vertices[0], the first vertex RevolveCurve added. Its
                // Index follows the last side face.
                PlanarSurf surf1 = new PlanarSurf((Point3D)vertices[0].Clone(),
                    (Vector3D)curvePlane.AxisZ.Clone(), (Vector3D)curvePlane.AxisX.Clone(), faces.Count);

                // The end cap's origin is the rotated profile start, and its Index is one past the
                // start cap's.
                PlanarSurf surf2 = new PlanarSurf(((ICurve)curveBefore).StartPoint,
                    (Vector3D)curvePlaneAfter.AxisZ.Clone(), (Vector3D)curvePlaneAfter.AxisX.Clone(), faces.Count + 1);

                // nhp receives both cap surfaces, the shared face and edge lists, and the per-loop
                // rings; the flag is true for a non-negative sweep.
                nhp(faces, edges, surf1, surf2, outerLoops, innerLoops, signAngle >= 0d);
            }


            #endregion



            return new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), faceDups.ToArray(), false, tolerance);

        }


        /// <summary>
        /// Revolves one piece of a loop, appending up to four vertices, four edges and one face.
        /// idx and totCrvs identify the last piece, and closed decides whether that last piece
        /// wraps back to firstVrt and firstEdge. angleDeg is the non-negative sweep from
        /// RevolveProfile and is reduced modulo 2π here. outerEdges[idx] and innerEdges[idx]
        /// receive the piece's start-side and end-side edges.
        /// </summary>
        private static void RevolveCurve(ICurve active, bool closed, int idx, int totCrvs, double angleDeg, Vector3D axisDir, Point3D axisOrigin, int firstVrt, int firstEdge, ref List<Point3D> vertices, ref List<Edge> edges, ref List<Face> faces, ref OrientedEdge[] outerEdges, ref OrientedEdge[] innerEdges)
        {
            int vCount = vertices.Count;

            // This uses a fixed 1e-6 threshold, not scaled by tolerance. It is true for zero and
            // full turns, where the end side coincides with the start side.
            bool isZeroAngle = Math.Abs(angleDeg % (2 * Math.PI)) < 1e-6;

            // refGen and maxDist come from nqm, applied to the NURBS form and the axis. refGen
            // then sets the in-plane direction of both arcs and of the planar surface.
            Vector3D refGen = active.GetNurbsForm().nqm(new Segment3D(axisOrigin, axisOrigin + axisDir), out double maxDist);
            // This is the second axis of the arc planes, perpendicular to both the axis and
            // refGen.
            Vector3D EULplaneAxisX = Vector3D.Cross(axisDir, refGen);
            Point3D stProj = active.StartPoint.ProjectTo(new Segment3D(axisOrigin, axisOrigin + axisDir));
            // This distance is the radius of the arc traced by the start point; below 1e-6 the
            // start is treated as lying on the axis and traces nothing.
            double stToStProj = Point3D.Distance(stProj, active.StartPoint);
            bool isStIn = stToStProj < 1e-6;
            Point3D endProj = active.EndPoint.ProjectTo(new Segment3D(axisOrigin, axisOrigin + axisDir));
            double endToEndProj = Point3D.Distance(endProj, active.EndPoint);
            bool isEndIn = endToEndProj < 1e-6;
            bool hasSameEnds = false;
            bool isColl = false;
            bool hasOppdir = false;

            // If single segment line is coplanar to axis 
            if (UtilityEx.IsLine(active))
            {
                Vector3D curDir = active.StartTangent;
                // hasSameEnds means both ends lie on the axis, so the line sweeps no area.
                hasSameEnds = isStIn & isEndIn;
                // isColl marks a line perpendicular to the axis and parallel to refGen; such a
                // line gets a planar face below if it also lies in the plane of the axis and
                // refGen.
                isColl = Vector3D.AreOrthogonal(curDir, axisDir) && Vector3D.AreParallel(curDir, refGen);
                if (isColl)
                    hasOppdir = Vector3D.AreOpposite(refGen, curDir);
            }

            int outIdx1 = -1, outIdx2 = -1, outIdx3 = -1, outIdx4 = -1;

            Point3D stPoint = (Point3D)active.StartPoint.Clone();
            Point3D endPoint = (Point3D)active.EndPoint.Clone();

            // Adding vertex 1
            outIdx1 = vCount;

            // A radial line that starts on the axis adds no start vertex under a zero or full
            // turn.
            if (!(isStIn & isColl && isZeroAngle)) vertices.Add(new Vertex(stPoint.X, stPoint.Y, stPoint.Z));

            // Adding vertex 2
            outIdx2 = outIdx1;

            // A start point on the axis does not move, and a zero or full turn maps it onto
            // itself, so outIdx2 then reuses outIdx1.
            if (!isZeroAngle && !isStIn)
            {
                outIdx2 = vertices.Count;
                stPoint.TransformBy(new Rotation(angleDeg, axisDir, axisOrigin));
                vertices.Add(new Vertex(stPoint.X, stPoint.Y, stPoint.Z));
            }

            // Adding vertex 3
            outIdx3 = outIdx2 + 1;

            // By default the end vertex is outIdx2 + 1, the index the next call gives its own
            // start vertex. Only the last piece of an open loop adds its own end vertex, and the
            // last piece of a closed loop points back at firstVrt. For example, with two off-axis
            // pieces in an open loop, piece 0 adds vertices 0 and 1 and refers to 2 and 3, which
            // piece 1 then adds.
            if (!closed && idx == totCrvs - 1)
            {
                outIdx3 = vertices.Count;
                vertices.Add(new Vertex(endPoint.X, endPoint.Y, endPoint.Z));
            }
            else if (idx == totCrvs - 1)
                outIdx3 = firstVrt;


            // Adding vertex 4
            outIdx4 = (isZeroAngle || isEndIn) ? outIdx3 : outIdx3 + 1;
            // The rotated end follows the same pattern. outIdx3 + 1 is the next piece's rotated
            // start, and it collapses to outIdx3 when the end is on the axis or the turn is zero
            // or full.
            if (!isZeroAngle && !isEndIn && !closed && idx == totCrvs - 1)
            {
                outIdx4 = vertices.Count;
                endPoint.TransformBy(new Rotation(angleDeg, axisDir, axisOrigin));
                vertices.Add(new Vertex(endPoint.X, endPoint.Y, endPoint.Z));
            }

            // Adding edges
            int ed1Idx = -1, ed2Idx = -1, ed3Idx = -1, ed4Idx = -1;

            // bef starts at the start side; it is copied for the start-side edge and then rotated
            // in place for the end-side edge.
            Entity bef = (Entity)((Entity)active).Clone();

            // ed1 is the arc traced by the start point, in the plane through stProj spanned by
            // refGen and EULplaneAxisX, with radius stToStProj.
            if (!isStIn)
            {
                ed1Idx = edges.Count;
                Arc bottomArc = new Arc(new Plane(stProj, refGen, EULplaneAxisX),
                    stProj, stToStProj, (Point3D)vertices[outIdx1].Clone(),
                    (Point3D)vertices[outIdx2].Clone(), false);

                edges.Add(new Edge(bottomArc, outIdx1, outIdx2));
            }

            // ed2 is the piece itself, from the start vertex to the end vertex; it is skipped only
            // for a radial line under a zero or full turn.
            if (!isZeroAngle || !isColl)
            {
                ed2Idx = edges.Count;
                edges.Add(new Edge((ICurve)bef.Clone(), outIdx1, outIdx3));
            }

            // ed3 defaults to ed2, so when there is no separate end side, the end ring reuses the
            // start-side edge.
            ed3Idx = ed2Idx;

            // The rotated copy is added only for a non-zero partial sweep of a piece that is not a
            // line along the axis.
            if (!isZeroAngle && !hasSameEnds)
            {
                ed3Idx = edges.Count;
                bef.TransformBy(new Rotation(angleDeg, axisDir, axisOrigin));
                edges.Add(new Edge((ICurve)bef.Clone(), outIdx2, outIdx4));
            }

            // ed4 is the arc traced by the end point. Only the last piece of an open loop creates
            // it. The last piece of a closed loop reuses firstEdge, the first piece's start arc,
            // and other pieces take edges.Count, the index the next call's start arc will receive.
            // For example, piece 0 adding edges 0, 1 and 2 sets ed4 to 3.
            if (!closed && idx == totCrvs - 1 && !isEndIn)
            {
                Arc topArc = new Arc(new Plane(endProj, refGen, EULplaneAxisX),
                    endProj, endToEndProj, (Point3D)vertices[outIdx3].Clone(),
                    (Point3D)vertices[outIdx4].Clone(), false);
                ed4Idx = edges.Count;
                edges.Add(new Edge(topArc, outIdx3, outIdx4));
            }
            else if (closed && idx == totCrvs - 1 && !isEndIn)
            {
                ed4Idx = firstEdge;
            }
            else if (idx != totCrvs - 1 && !isEndIn)
                ed4Idx = edges.Count;

            // Filling loops
            List<OrientedEdge> edgesFromActive = new List<OrientedEdge>(1);
            List<OrientedEdge> edgesFromBefore = new List<OrientedEdge>(1);

            // For a radial line under a zero or full turn, the start arc and end arc become
            // separate loops of one face, and hasOppdir decides which one is first; a missing arc
            // leaves a single loop.
            if (isZeroAngle && isColl)
            {
                if (hasOppdir)
                {
                    edgesFromActive.Add(new OrientedEdge(ed1Idx, true));

                    if (ed4Idx != -1)
                        edgesFromBefore.Add(new OrientedEdge(ed4Idx, false));
                }
                else
                {
                    edgesFromActive.Add(new OrientedEdge(ed4Idx, false));

                    if (ed1Idx != -1)
                        edgesFromBefore.Add(new OrientedEdge(ed1Idx, true));
                }
            }
            else
            {
                // Otherwise one loop runs start arc, rotated piece, end arc reversed and piece
                // reversed, skipping absent edges. A piece that starts on the axis therefore gets
                // a three-edge loop.
                edgesFromActive = new List<OrientedEdge>(4);
                if (ed1Idx != -1)
                    edgesFromActive.Add(new OrientedEdge(ed1Idx, true));

                if (ed3Idx != -1)
                    edgesFromActive.Add(new OrientedEdge(ed3Idx, true));

                if (ed4Idx != -1)
                    edgesFromActive.Add(new OrientedEdge(ed4Idx, false));

                if (ed2Idx != -1)
                    edgesFromActive.Add(new OrientedEdge(ed2Idx, false));
            }

            // These are recorded even when the piece makes no face, so lines along the axis still
            // take part in the start and end rings.
            outerEdges[idx] = new OrientedEdge(ed2Idx, true);
            innerEdges[idx] = new OrientedEdge(ed3Idx, true);

            // Skips generation of faces by lines coplanar to axis
            if (hasSameEnds)
                return;

            // Making surfaces

            AnalyticSurf srf = null;

            // This plane passes through axisOrigin and contains the axis and refGen. A radial line
            // lying in it gets a planar surface whose normal is the axis, reversed unless
            // hasOppdir.
            Plane plR = new Plane(axisOrigin, refGen, axisDir);
            if (active.IsInPlane(plR, maxDist * 1e-6) && isColl)
            {
                Vector3D validNormal = hasOppdir ? axisDir : axisDir * -1;
                srf = new PlanarSurf(active.StartPoint, validNormal, refGen, 0);
            }
            else
            {
                // Any other piece is revolved by the same sweep from angle 0, and only the first
                // returned surface is used. An empty result leaves srf null, so no face is added.
                Surface[] arrSrfs = active.RevolveAsSurface(0, angleDeg, axisDir, axisOrigin);
                if (arrSrfs.Length != 0)
                {
                    if (arrSrfs[0] is RevolvedSurface)
                    {
                        RevolvedSurface rs = (RevolvedSurface)arrSrfs[0];

                        // A RevolvedSurface is rebuilt as a RevolvedSurf from a cloned center,
                        // axis, seam X direction and generatrix; its index is set below.
                        srf = new RevolvedSurf((Point3D)rs.Center.Clone(), (Vector3D)rs.Axis.Clone(), (Vector3D)rs.SeamPlane.AxisX.Clone(), (ICurve)((Entity)rs.Generatrix).Clone(), 0);
                    }
                    else
                    {
                        // Any other surface type is converted through __n85f2c66560837e374b38794f.
                        srf = arrSrfs[0].__n85f2c66560837e374b38794f();
                    }
                }
            }

            if (srf != null)
            {
                // Making face
                srf.Index = faces.Count;

                Loop[] l;

                // A face has a second loop only in the zero-angle radial case.
                if (edgesFromBefore.Count != 0)
                    l = new Loop[] { new Loop(edgesFromActive.ToArray()), new Loop(edgesFromBefore.ToArray()) };
                else
                    l = new Loop[] { new Loop(edgesFromActive.ToArray()) };

                Face f = new Face(srf, l);
                faces.Add(f);
            }

        }



        /// <summary>
        /// Creates a ruled Brep between two surfaces.
        /// </summary>
        /// <param name="bottom">Bottom surface</param>
        /// <param name="top">Top surface</param>
        /// <param name="tolerance">Tolerance</param>
        /// <returns>The ruled Brep.</returns>
        public static Brep Ruled(Surface bottom, Surface top, double tolerance = 1e-3)
        {

            // Both surfaces must have the same number of trimming contours and the same closedness
            // in U and V, and their outer contours must have the same number of curves.
            if (bottom.Trimming.ContourList.Count != top.Trimming.ContourList.Count)
                throw new EyeshotException(devDept.Eyeshot.Translators.Local.GetString("geCutRuledHoleLoopCountDifference"));
            if (bottom.IsClosedU != top.IsClosedU || bottom.IsClosedV != top.IsClosedV)
                throw new EyeshotException(devDept.Eyeshot.Translators.Local.GetString("geCutRuledClosedStatus"));

            // Contour 0 is taken as the outer boundary; its curves are cast to TrimCurve below,
            // and their Edge curves become the paired edges.
            ICurve[] bCurves = bottom.Trimming.ContourList[0].GetIndividualCurves();

            ICurve[] tCurves = top.Trimming.ContourList[0].GetIndividualCurves();

            List<ICurve> eBCurves = new List<ICurve>(bCurves.Length),
                eTCurves = new List<ICurve>(bCurves.Length);

            if (bCurves.Length != tCurves.Length) throw new EyeshotException(devDept.Eyeshot.Translators.Local.GetString("geCutRuledEdgeCountDifference"));


            // Matching all parameter domains.
            List<ICurve[]> inB = new List<ICurve[]>(bottom.Trimming.ContourList.Count - 1), inT = new List<ICurve[]>(top.Trimming.ContourList.Count - 1);

            // kid maps a seam trim's start parameter, rounded to 9 decimals, to its trim index
            // until a twin on the opposite side of the seam is found. intDet then records each
            // twin pair, keyed by the index of the trim on the low side of the domain.
            Dictionary<double, int> kid = new Dictionary<double, int>();
            Dictionary<int, int> intDet = new Dictionary<int, int>();

            for (int i = 0; i < bCurves.Length; i++)
            {
                TrimCurve bitm = (TrimCurve)bCurves[i], eitm = (TrimCurve)tCurves[i];
                // When the surface is closed in U, seam trims are matched by their V values;
                // rounding lets values that differ only past 9 decimals share a key.
                if (bottom.IsClosedU && bottom.IsOnSeamU(bitm.Edge, 0d))
                {
                    double startKey = Math.Round(bitm.StartPoint.Y, 9),
                        endKey = Math.Round(bitm.EndPoint.Y, 9);

                    // A trim whose end does not meet a registered start opens a new entry;
                    // otherwise the two trims are tested as possible twins.
                    if (!kid.ContainsKey(endKey))
                        kid.Add(startKey, i);
                    else
                    {
                        double prevStart = ((Point2D)bCurves[kid[endKey]].StartPoint).X;
                        double curStart = ((Point2D)bCurves[i].StartPoint).X;
                        double lenU = bottom.DomainU.Length;

                        // For example, with DomainU [0, 1], trim 2 on u = 0 running v 0 to 1
                        // registers key 0. Trim 5 on u = 1 running v 1 to 0 has end key 0, its
                        // partner starts at Low and it starts at High, so intDet[2] = 5.
                        if (Utility.AreEqual(prevStart, bottom.DomainU.Low, lenU))
                        {
                            if (Utility.AreEqual(curStart, bottom.DomainU.High, lenU))
                            {
                                // The top surface must agree: its matching trim must start on the
                                // same domain side and at the V where its top partner ends.
                                if (!Utility.AreEqual(((Point2D)tCurves[i].StartPoint).X, top.DomainU.High, top.DomainU.Length) ||
                                    !Utility.AreEqual(((Point2D)tCurves[i].StartPoint).Y, ((Point2D)tCurves[kid[endKey]].EndPoint).Y, top.DomainV.Length))
                                    throw new EyeshotException("Seam edges of the two surfaces don't match.");

                                intDet.Add(kid[endKey], i);
                                // Once a pair is recorded its key is removed, so each registered
                                // trim is matched at most once.
                                kid.Remove(endKey);
                            }
                            else if (Utility.AreEqual(curStart, bottom.DomainU.Low, lenU))
                                kid.Add(startKey, i);
                        }
                        else if (Utility.AreEqual(prevStart, bottom.DomainU.High, lenU))
                        {
                            // This mirrors the case above: the earlier trim lies on the high side,
                            // so the current index becomes the intDet key.
                            if (Utility.AreEqual(curStart, bottom.DomainU.Low, lenU))
                            {
                                if (!Utility.AreEqual(((Point2D)tCurves[i].StartPoint).X, top.DomainU.Low, top.DomainU.Length) ||
                                    !Utility.AreEqual(((Point2D)tCurves[i].StartPoint).Y, ((Point2D)tCurves[kid[endKey]].EndPoint).Y, top.DomainV.Length))
                                    throw new EyeshotException("Seam edges of the two surfaces don't match.");

                                intDet.Add(i, kid[endKey]);
                                kid.Remove(endKey);
                            }
                            else if (Utility.AreEqual(curStart, bottom.DomainU.High, lenU))
                                kid.Add(startKey, i);
                        }
                    }
                }
                else if (bottom.IsClosedV && bottom.IsOnSeamV(bitm.Edge, 0d))
                {
                    // When the surface is closed in V, this mirrors the U case with the roles of X
                    // and Y swapped.
                    double startKey = Math.Round(bitm.StartPoint.X, 9),
                        endKey = Math.Round(bitm.EndPoint.X, 9);

                    if (!kid.ContainsKey(endKey))
                        kid.Add(startKey, i);
                    else
                    {
                        double prevStart = ((Point2D)bCurves[kid[endKey]].StartPoint).Y;
                        double curStart = ((Point2D)bCurves[i].StartPoint).Y;
                        double lenV = bottom.DomainV.Length;

                        if (Utility.AreEqual(prevStart, bottom.DomainV.Low, lenV))
                        {
                            if (Utility.AreEqual(curStart, bottom.DomainV.High, lenV))
                            {
                                if (!Utility.AreEqual(((Point2D)tCurves[i].StartPoint).Y, top.DomainV.High, top.DomainV.Length) ||
                                    !Utility.AreEqual(((Point2D)tCurves[i].StartPoint).X, ((Point2D)tCurves[kid[endKey]].EndPoint).X, top.DomainU.Length))
                                    throw new EyeshotException("Seam edges of the two surfaces don't match.");

                                intDet.Add(kid[endKey], i);
                                kid.Remove(endKey);
                            }
                            else if (Utility.AreEqual(curStart, bottom.DomainV.Low, lenV))
                                kid.Add(startKey, i);
                        }
                        else if (Utility.AreEqual(prevStart, bottom.DomainV.High, lenV))
                        {
                            if (Utility.AreEqual(curStart, bottom.DomainV.Low, lenV))
                            {
                                if (!Utility.AreEqual(((Point2D)tCurves[i].StartPoint).Y, top.DomainV.Low, top.DomainV.Length) ||
                                    !Utility.AreEqual(((Point2D)tCurves[i].StartPoint).X, ((Point2D)tCurves[kid[endKey]].EndPoint).X, top.DomainU.Length))
                                    throw new EyeshotException("Seam edges of the two surfaces don't match.");

                                intDet.Add(i, kid[endKey]);
                                kid.Remove(endKey);
                            }
                            else if (Utility.AreEqual(curStart, bottom.DomainV.High, lenV))
                                kid.Add(startKey, i);
                        }
                    }
                }

                // Every outer trim contributes its 3D Edge in order, seam or not, so eBCurves[i]
                // and eTCurves[i] stay paired.
                eBCurves.Add(bitm.Edge);
                eTCurves.Add(eitm.Edge);
            }

            // Inner contours are copied in the same order; counts must match per contour, but they
            // get no seam pairing.
            if (bottom.Trimming.ContourList.Count > 1)
            {
                for (int c = 1; c < bottom.Trimming.ContourList.Count; c++)
                {
                    ICurve[] arrCrvB = bottom.Trimming.ContourList[c].GetIndividualCurves();
                    inB.Add(new ICurve[arrCrvB.Length]);

                    ICurve[] arrCrvT = top.Trimming.ContourList[c].GetIndividualCurves();
                    inT.Add(new ICurve[arrCrvT.Length]);

                    if (arrCrvB.Length != arrCrvT.Length)
                        throw new EyeshotException(devDept.Eyeshot.Translators.Local.GetString("geCutRuledEdgeCountDifference"));

                    for (int i = 0; i < arrCrvB.Length; i++)
                    {
                        TrimCurve itm = (TrimCurve)arrCrvB[i];
                        ((ICurve[])(inB[inB.Count - 1]))[i] = itm.Edge;

                        TrimCurve etm = (TrimCurve)arrCrvT[i];
                        ((ICurve[])(inT[inT.Count - 1]))[i] = etm.Edge;
                    }

                }
            }

            #region Two surfaces

            // nhm takes the paired outer and inner edge lists plus intDet. Its vertices, edges and
            // faces become the Brep's, and outerLoopsB and outerLoopsA serve as the loops of the
            // bottom and top faces.
            nhm(eBCurves.ToArray(), inB.ToArray(), eTCurves.ToArray(), inT.ToArray(), out Point3D[] verticesA, out List<Edge> edgesA, out List<Face> facesA, out Loop[] outerLoopsB, out Loop[] outerLoopsA, intDet);

            // bottom face
            AnalyticSurf fsrf = bottom.__n85f2c66560837e374b38794f();

            // nhn yields the flag passed as the Face's third argument; it gets false for the
            // bottom surface and true for the top.
            bool revA = nhn(bottom, fsrf, false);

            // Face indices continue after those nhm produced: the bottom face at facesA.Count and
            // the top face one after.
            fsrf.Index = facesA.Count;

            facesA.Add(new Face(fsrf, outerLoopsB, revA));

            AnalyticSurf fsrf2 = top.__n85f2c66560837e374b38794f();

            bool revA2 = nhn(top, fsrf2, true);

            fsrf2.Index = facesA.Count;

            // top face
            facesA.Add(new Face(fsrf2, outerLoopsA, revA2));

            // A ruled body passes no duplicate faces.
            return new Brep(verticesA, edgesA.ToArray(), facesA.ToArray(), null, false, tolerance);

            #endregion
        }

        #endregion
    }
}
