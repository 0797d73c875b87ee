/*
 * Builds boundary-representation solids and open sheets from profile curves in four ways: lofting
 * through a sequence of profiles, extruding a profile with a twist, extruding straight along a
 * vector, and joining matching start and end profiles with ruled side faces. Each builder fills
 * flat arrays of vertices and edges. It then describes every face boundary as a loop of
 * OrientedEdge entries that point into the edge array by index, so the order in which edges are
 * appended fixes the indices the loops must use. Loft and ExtrudeWithTwist check their input, get
 * NURBS side surfaces from Surface, find the cap planes, and pass everything to BuildBrepSurface,
 * which lays out the topology and creates the Brep. CheckFlip chooses the face sense of promoted
 * ruled surfaces, and BuildClosedData lets linked profile curves share a single edge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Boundary representation entity.
    /// </summary>
    public partial class Brep : Entity, IFace
    {
        #region Methods

        /// <summary>
        /// Fills the topology of a solid bounded by an outer profile and its holes, with start and
        /// end curves matched by array index. CapsLink pairs a key curve with a value curve that
        /// share one edge; linked curves get no side face. The key runs along the shared edge
        /// forward and the value runs along it backward. EdgeIndex is written on the caller's
        /// curves, so those curves are changed. Outputs are vertices, edges, one ruled side face
        /// per unlinked outer curve and per hole curve, and start and end loops.
        /// </summary>
        private static void BuildClosedData(ICurve[] startCurves, ICurve[][] startHoles, ICurve[] endCurves, ICurve[][] endHoles,
                                      out Point3D[] Vertices, out List<Brep.Edge> edges, out List<Brep.Face> faces,
                                      out Loop[] startLoops, out Loop[] endLoops, Dictionary<int, int> CapsLink)
        {
            int curvesCount = startCurves.Length;

            int holeCurvesCount = 0;
            for (int i = 0; i < startHoles.Length; i++)
                holeCurvesCount += startHoles[i].Length;

            // Each link removes two curves from the set that get side faces. For example, 6 outer
            // curves, one link and 4 hole curves give 6 - 2 + 4 = 8 side faces.
            int sidesCount = curvesCount - 2 * CapsLink.Count + holeCurvesCount;

            Vertices = new Point3D[sidesCount * 2 + 2 * CapsLink.Count];
            edges = new List<Brep.Edge>(sidesCount * 3);

            // startLoop is indexed by curve. endLoop is a list because an end curve that is a
            // point adds no end edge.
            OrientedEdge[] startLoop = new OrientedEdge[curvesCount];
            List<OrientedEdge> endLoop = new List<OrientedEdge>(curvesCount);
            List<OrientedEdge>[] sideLoops = new List<OrientedEdge>[curvesCount];

            int vertIndex = 0;

            // edges shared by linked profile curves
            foreach (KeyValuePair<int, int> link in CapsLink)
            {
                // Only the key curve's geometry becomes the shared edges; the value curve only
                // receives the same EdgeIndex.
                ICurve linkStart = (ICurve)((Entity)startCurves[link.Key]).Clone();
                ICurve linkEnd = (ICurve)((Entity)endCurves[link.Key]).Clone();

                // Each link adds four vertices in this order: start point of the key's start
                // curve, start point of its end curve, end point of its start curve, end point of
                // its end curve. The start-profile edge therefore joins vertIndex-4 to
                // vertIndex-2, and the end-profile edge joins vertIndex-3 to vertIndex-1.
                Vertices[vertIndex++] = new Vertex(((Point3D)linkStart.StartPoint.Clone()).ToArray());
                Vertices[vertIndex++] = new Vertex(((Point3D)linkEnd.StartPoint.Clone()).ToArray());
                Vertices[vertIndex++] = new Vertex(((Point3D)linkStart.EndPoint.Clone()).ToArray());
                Vertices[vertIndex++] = new Vertex(((Point3D)linkEnd.EndPoint.Clone()).ToArray());

                edges.Add(new Edge(linkStart, vertIndex - 4, vertIndex - 2));
                linkStart.EdgeIndex = edges.Count - 1;
                startCurves[link.Key].EdgeIndex = edges.Count - 1;
                startCurves[link.Value].EdgeIndex = edges.Count - 1;

                edges.Add(new Edge(linkEnd, vertIndex - 3, vertIndex - 1));
                linkEnd.EdgeIndex = edges.Count - 1;
                endCurves[link.Key].EdgeIndex = edges.Count - 1;
                endCurves[link.Value].EdgeIndex = edges.Count - 1;
            }

            // Shared edges sit at indices 0 to linkedEdgesCount-1, and the searches for existing
            // side edges below skip them.
            int linkedEdgesCount = edges.Count;
            int edgeCounter = linkedEdgesCount;
            // These flags hold the link status of curve k-1 across iterations. For the first curve
            // they are reset from the last curve, so the profile wraps around.
            bool prevIsKey = false;
            bool prevIsLinked = false;

            // outer profile side patches
            for (int k = 0; k < curvesCount; k++)
            {
                ICurve startCrv = (ICurve)((Entity)startCurves[k]).Clone();
                ICurve endCrv = (ICurve)((Entity)endCurves[k]).Clone();

                // -1 marks a vertex that is not known yet. When the next curve is unlinked and
                // this is not the last curve, nextStartVertex and nextEndVertex stay -1, and the
                // next iteration patches them into this curve's edges.
                int startVertex = -1;
                int nextStartVertex = -1;
                int endVertex = -1;
                int nextEndVertex = -1;
                int prev = k - 1;

                if (k == 0)
                {
                    // For the first curve, the previous curve is the last curve of the closed
                    // profile.
                    prevIsKey = CapsLink.ContainsKey(curvesCount - 1);
                    prevIsLinked = prevIsKey | CapsLink.ContainsValue(curvesCount - 1);
                    prev = curvesCount - 1;
                }

                bool isKey = CapsLink.ContainsKey(k);
                bool isLinked = isKey | CapsLink.ContainsValue(k);

                bool nextIsKey = false;
                bool nextIsLinked = false;
                // For the last curve nextIsKey and nextIsLinked stay false, and the wrap to the
                // first curve is handled separately below.
                if (k < curvesCount - 1)
                {
                    nextIsKey = CapsLink.ContainsKey(k + 1);
                    nextIsLinked = nextIsKey | CapsLink.ContainsValue(k + 1);
                }

                if (!isLinked)
                {
                    // A fresh pair of vertices is created only after an unlinked curve. That
                    // curve's start and end edges were built with -1 as their end vertex, so their
                    // EndPointIndex is set here. At k == 0 no previous edge exists yet.
                    if (!prevIsLinked)
                    {
                        Vertices[vertIndex++] = new Vertex(((Point3D)startCrv.StartPoint.Clone()).ToArray());
                        Vertices[vertIndex++] = new Vertex(((Point3D)endCrv.StartPoint.Clone()).ToArray());
                        startVertex = vertIndex - 2;
                        endVertex = vertIndex - 1;

                        if (k > 0)
                        {
                            edges[startCurves[prev].EdgeIndex].EndPointIndex = startVertex;
                            edges[endCurves[prev].EdgeIndex].EndPointIndex = endVertex;
                        }
                    }
                    else if (prevIsKey)
                    {
                        // A key runs forward along the shared edge, so this curve starts at that
                        // edge's end vertex.
                        startVertex = edges[startCurves[prev].EdgeIndex].EndPointIndex;
                        endVertex = edges[endCurves[prev].EdgeIndex].EndPointIndex;
                    }
                    else
                    {
                        // A value runs backward along the shared edge, so this curve starts at
                        // that edge's start vertex.
                        startVertex = edges[startCurves[prev].EdgeIndex].StartPointIndex;
                        endVertex = edges[endCurves[prev].EdgeIndex].StartPointIndex;
                    }

                    if (nextIsLinked)
                    {
                        // The join with a linked next curve is the shared edge's start vertex when
                        // the next curve is a key, or its end vertex when it is a value.
                        if (nextIsKey)
                        {
                            nextStartVertex = edges[startCurves[k + 1].EdgeIndex].StartPointIndex;
                            nextEndVertex = edges[endCurves[k + 1].EdgeIndex].StartPointIndex;
                        }
                        else
                        {
                            nextStartVertex = edges[startCurves[k + 1].EdgeIndex].EndPointIndex;
                            nextEndVertex = edges[endCurves[k + 1].EdgeIndex].EndPointIndex;
                        }
                    }

                    // The last curve closes the profile at the first curve's start vertex, read
                    // through the EdgeIndex stored on startCurves[0] earlier in this loop. With a
                    // single curve the profile closes on itself.
                    if (k == curvesCount - 1)
                    {
                        if (curvesCount > 1)
                        {
                            nextStartVertex = edges[startCurves[0].EdgeIndex].StartPointIndex;
                            nextEndVertex = edges[endCurves[0].EdgeIndex].StartPointIndex;
                        }
                        else
                        {
                            nextStartVertex = startVertex;
                            nextEndVertex = endVertex;
                        }
                    }

                    int endEdge = 0;
                    int startSideEdge = 0;

                    edgeCounter++;
                    // A point end curve adds no end edge, so the counter advances by two instead
                    // of three.
                    if (!endCrv.IsPoint)
                        edgeCounter++;
                    edgeCounter++;

                    // These edge indices are predicted before the edges are added. Each unlinked
                    // curve appends its start edge, then its end edge unless the end curve is a
                    // point, then a side edge, so the next curve's start side edge lands at
                    // edgeCounter + 2. With no links, the first curve takes 0, 1 and 2, and the
                    // second curve's side edge is 5. For the last curve the side edge wraps to
                    // linkedEdgesCount + 2, or + 1 when the end curve is a point, which is where
                    // the first curve's side edge sits after the linked edges.
                    int nextSideEdge = k + 1 == curvesCount ? (!endCrv.IsPoint ? linkedEdgesCount + 2 : linkedEdgesCount + 1) : edgeCounter + 2;

                    // Edges are appended as start, then end unless it is a point, then side, which
                    // is the order assumed when nextSideEdge was predicted.
                    edges.Add(new Edge(startCrv, startVertex, nextStartVertex));
                    int startEdge = edges.Count - 1;
                    startLoop[k] = new OrientedEdge(startEdge, true);
                    startCurves[k].EdgeIndex = startEdge;
                    startCrv.EdgeIndex = startEdge;

                    if (!endCrv.IsPoint)
                    {
                        edges.Add(new Edge(endCrv, endVertex, nextEndVertex));
                        endEdge = edges.Count - 1;
                        endLoop.Add(new OrientedEdge(endEdge, true));
                        endCurves[k].EdgeIndex = endEdge;
                        endCrv.EdgeIndex = endEdge;
                    }

                    // When the previous curve is linked, an unlinked curve on the other side of
                    // that link may already have added a side edge between these same two
                    // vertices. That edge is reused rather than duplicated.
                    bool found = false;
                    if (prevIsLinked)
                    {
                        for (int e = linkedEdgesCount; e < edges.Count; e++)
                        {
                            if (edges[e].StartPointIndex == startVertex && edges[e].EndPointIndex == endVertex)
                            {
                                found = true;
                                startSideEdge = e;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        Line startSide = new Line((Point3D)startCrv.StartPoint.Clone(), (Point3D)endCrv.StartPoint.Clone());
                        edges.Add(new Edge(startSide, startVertex, endVertex));
                        startSideEdge = edges.Count - 1;
                    }

                    found = false;
                    // The predicted nextSideEdge holds only when the next curve is unlinked and
                    // builds that edge itself. Next to a linked curve, the side edge is looked up,
                    // or else built from this curve's end points.
                    if (nextIsLinked)
                    {
                        for (int e = linkedEdgesCount; e < edges.Count; e++)
                        {
                            if (edges[e].StartPointIndex == nextStartVertex && edges[e].EndPointIndex == nextEndVertex)
                            {
                                found = true;
                                nextSideEdge = e;
                                break;
                            }
                        }

                        if (!found)
                        {
                            Line nextSide = new Line((Point3D)startCrv.EndPoint.Clone(), (Point3D)endCrv.EndPoint.Clone());
                            edges.Add(new Edge(nextSide, nextStartVertex, nextEndVertex));
                            nextSideEdge = edges.Count - 1;
                        }
                    }

                    // The side face loop is: start curve forward, next side edge forward, end
                    // curve backward, start side edge backward. A point end curve leaves a
                    // three-edge loop.
                    sideLoops[k] = new List<OrientedEdge>(4);
                    sideLoops[k].Add(new OrientedEdge(startEdge, true));
                    sideLoops[k].Add(new OrientedEdge(nextSideEdge, true));
                    if (!endCrv.IsPoint)
                        sideLoops[k].Add(new OrientedEdge(endEdge, false));
                    sideLoops[k].Add(new OrientedEdge(startSideEdge, false));
                }
                else
                {
                    // A linked curve adds only the shared edge to the cap loops, forward for a key
                    // and backward for a value.
                    startLoop[k] = new OrientedEdge(startCurves[k].EdgeIndex, isKey);
                    endLoop.Add(new OrientedEdge(endCurves[k].EdgeIndex, isKey));
                }

                prevIsKey = isKey;
                prevIsLinked = isLinked;
            }

            // hole side patches
            edgeCounter = edges.Count;

            OrientedEdge[][] holeStartLoops = new OrientedEdge[startHoles.Length][];
            List<OrientedEdge>[] holeEndLoops = new List<OrientedEdge>[endHoles.Length];
            List<OrientedEdge>[][] holeSideLoops = new List<OrientedEdge>[startHoles.Length][];

            for (int n = 0; n < startHoles.Length; n++)
            {
                int holeCount = startHoles[n].Length;
                holeStartLoops[n] = new OrientedEdge[holeCount];
                holeEndLoops[n] = new List<OrientedEdge>(holeCount);
                holeSideLoops[n] = new List<OrientedEdge>[holeCount];

                // These two values let the last curve of each hole wrap its edges back to that
                // hole's first curve.
                int firstHoleEdge = edgeCounter;
                int firstHoleVertex = vertIndex;

                for (int o = 0; o < holeCount; o++)
                {
                    ICurve holeStart = (ICurve)((Entity)startHoles[n][o]).Clone();
                    ICurve holeEnd = (ICurve)((Entity)endHoles[n][o]).Clone();

                    // Each hole curve gets its own two vertices. After the two increments,
                    // vertIndex is the start vertex of the next curve in the same hole.
                    Vertices[vertIndex++] = new Vertex(((Point3D)holeStart.StartPoint.Clone()).ToArray());
                    Vertices[vertIndex++] = new Vertex(((Point3D)holeEnd.StartPoint.Clone()).ToArray());

                    // Indices are predicted in append order (start, end unless it is a point,
                    // side). These are the positions the three edges below take.
                    int startEdge = edgeCounter;
                    edgeCounter++;

                    int endEdge = 0;
                    if (!holeEnd.IsPoint)
                    {
                        endEdge = edgeCounter;
                        edgeCounter++;
                    }

                    int sideEdge = edgeCounter;
                    edgeCounter++;

                    // For example, with three hole curves, firstHoleEdge 10 and no point ends, the
                    // side edges are 12, 15 and 18. Curve 0 gets next side 15, curve 1 gets 18,
                    // and curve 2 wraps to 12.
                    int nextSideEdge = o + 1 == holeCount ? (!holeEnd.IsPoint ? firstHoleEdge + 2 : firstHoleEdge + 1) : edgeCounter + 2;

                    holeStartLoops[n][o] = new OrientedEdge(startEdge, true);
                    // The last curve of a hole ends at the hole's first vertex, and its end curve
                    // ends at the vertex after it.
                    edges.Add(new Edge(holeStart, vertIndex - 2, o == holeCount - 1 ? firstHoleVertex : vertIndex));

                    if (!holeEnd.IsPoint)
                    {
                        holeEndLoops[n].Add(new OrientedEdge(endEdge, true));
                        edges.Add(new Edge(holeEnd, vertIndex - 1, o == holeCount - 1 ? firstHoleVertex + 1 : vertIndex + 1));
                    }

                    Line side = new Line((Point3D)holeStart.StartPoint.Clone(), (Point3D)holeEnd.StartPoint.Clone());
                    edges.Add(new Edge(side, vertIndex - 2, vertIndex - 1));

                    holeSideLoops[n][o] = new List<OrientedEdge>(4);
                    holeSideLoops[n][o].Add(new OrientedEdge(startEdge, true));
                    holeSideLoops[n][o].Add(new OrientedEdge(nextSideEdge, true));
                    if (!holeEnd.IsPoint)
                        holeSideLoops[n][o].Add(new OrientedEdge(endEdge, false));
                    holeSideLoops[n][o].Add(new OrientedEdge(sideEdge, false));
                }
            }

            faces = new List<Brep.Face>(sidesCount + 2);
            int faceIndex = 0;

            for (int u = 0; u < startCurves.Length; u++)
            {
                // Side faces are built in curve order and skip linked curves, in the same way the
                // side loops were filled.
                if (!(CapsLink.ContainsKey(u) | CapsLink.ContainsValue(u)))
                {
                    // Promote may give a more specific surface type; a null result keeps the plain
                    // ruled surface.
                    Surface ruled = Surface.Ruled(startCurves[u], endCurves[u]);
                    Surface promoted = ruled.Promote();
                    if (promoted != null)
                        ruled = promoted;

                    AnalyticSurf analyticSurf = ruled.ToAnalyticSurf();
                    // Sense starts as true, and CheckFlip toggles it for some spherical and
                    // cylindrical results.
                    bool sense = CheckFlip(ruled, analyticSurf, true);
                    // Face indices run consecutively over the outer sides first, then the hole
                    // sides.
                    analyticSurf.Index = faceIndex;
                    faceIndex++;

                    faces.Add(new Face(analyticSurf, new Loop(sideLoops[u].ToArray()), sense));
                }
            }

            for (int z = 0; z < startHoles.Length; z++)
            {
                for (int h = 0; h < startHoles[z].Length; h++)
                {
                    Surface ruled = Surface.Ruled(startHoles[z][h], endHoles[z][h]);
                    Surface promoted = ruled.Promote();
                    if (promoted != null)
                        ruled = promoted;

                    AnalyticSurf analyticSurf = ruled.ToAnalyticSurf();
                    bool sense = CheckFlip(ruled, analyticSurf, true);
                    analyticSurf.Index = faceIndex;
                    faceIndex++;

                    faces.Add(new Face(analyticSurf, new Loop(holeSideLoops[z][h].ToArray()), sense));
                }
            }

            // Index 0 holds the outer loop and index r holds the loop of hole r-1. Start loops
            // pass false to Loop, while end loops use the single-argument constructor.
            startLoops = new Loop[startHoles.Length + 1];
            endLoops = new Loop[startHoles.Length + 1];

            for (int r = 0; r < startHoles.Length + 1; r++)
            {
                startLoops[r] = r == 0 ? new Loop(startLoop, false) : new Loop(holeStartLoops[r - 1], false);
                endLoops[r] = r == 0 ? new Loop(endLoop.ToArray()) : new Loop(holeEndLoops[r - 1].ToArray());
            }
        }

        #region Loft

        /// <summary>
        /// Creates a Brep by lofting given profiles. Each Curve can be open or closed, all must have the same orientation and they need to be in the same order.
        /// The point can be placed only at the beginning or at the end of the list.
        /// </summary>   
        public static Brep Loft(params ICurve[] curveList)
        {
            // Uses degree 3, splitting at corners, end caps, speedChange set to true and a
            // tolerance of 0.001.
            return Loft(curveList, 3, true, true, true, 0.001);
        }

        /// <summary>
        /// Creates a Brep by lofting given profiles. Each Curve can be open or closed, all must have the same orientation and they need to be in the same order.
        /// The Point can be placed only at the beginning or at the end of the list.
        /// </summary>
        /// <param name="curveList">Curves to build Brep surface.</param>
        /// <param name="degree">Degree of resulting Brep surface.</param>
        /// <param name="splitAtCorners">True for splitting the surface at the corner points.</param>
        /// <param name="endCaps">True for capping the resulting Brep surface.</param>
        /// <param name="speedChange">Indicates how the curve direction two handles have across profiles. A value of "true" means that direction of a handle on "i+2" config. is normalized to Vector defined by Point "i" and "i+1" config.</param>
        /// <param name="tolerance">Rebuild tolerance. Used when MirrorAcrossPlane is invoked or when two different Breps are joined.</param>
        public static Brep Loft(IList<ICurve> curveList, int degree, bool splitAtCorners = true, bool endCaps = true, bool speedChange = false, double tolerance = 0.001)
        {
            #region Check validity of data passed to the method

            // The degree is passed by reference, so it can be changed according to the number of
            // profiles.
            UtilityEx.AdjustDegree(curveList.Count, ref degree);

            bool firstIsPoint = curveList[0] is Point;
            bool lastIsPoint = curveList[curveList.Count - 1] is Point;
            // Closure is read from the first real profile, skipping a leading point.
            bool allCurvesClosed = firstIsPoint ? curveList[1].IsClosed : curveList[0].IsClosed;

            bool reverseEndCap = false;

            if (!allCurvesClosed && endCaps)
                throw new EyeshotException(Utility.LocalString("A solid cannot be closed unless all profiles are closed."));

            for (int i = 0; i < curveList.Count; i++)
            {
                if (i != curveList.Count - 1 && i != 0 && curveList[i] is Point)
                    throw new EyeshotException(Utility.LocalString("Point profile must be only the first or the last one"));

                //check if curves closure is the same for all profiles
                if (curveList[i].IsClosed != allCurvesClosed)
                {
                    // A point profile at either end is exempt from the closure check. A point
                    // anywhere else has already been rejected above.
                    if ((i == 0 || i == curveList.Count - 1) && curveList[i] is Point)
                        continue;
                    else
                        throw new EyeshotException(Utility.LocalString("All curves must have the same shape."));
                }

            }

            #endregion
            Surface[] surfaces = Surface.Loft(curveList, degree, splitAtCorners, speedChange);

            int surfacesCount = surfaces.Length;

            // Slot 0 is the start cap loop and slot 1 the end cap loop. BuildBrepSurface fills
            // them when capping; otherwise they stay null.
            OrientedEdge[][] endCapsOuterLoops = new OrientedEdge[2][];

            Plane plane = null;
            Plane plane2 = null;

            if (endCaps)
            {
                endCapsOuterLoops[0] = new OrientedEdge[surfacesCount];
                endCapsOuterLoops[1] = new OrientedEdge[surfacesCount];

                // The planarity tolerance scales with profile size: a control bounding box
                // diagonal of 100 gives 1e-7.
                double pl0Tol = curveList[0].GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;
                double pl1Tol = curveList[curveList.Count - 1].GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;

                if (!curveList[0].IsPlanar(pl0Tol, out plane) || !curveList[curveList.Count - 1].IsPlanar(pl1Tol, out plane2))
                    throw new EyeshotException(Utility.LocalString("Non planar curves not supported to create solid end caps."));

                // check if the generatrix is not coplanar to the cap (this avoids problems in swapping the u and v curves)
                Surface gen = surfaces[0];
                // This is the first side surface's isocurve across the profiles, taken at the
                // lowest V. If its start tangent's dot product with the start plane normal is not
                // below 1e-6, reverseEndCap is set, and BuildBrepSurface then flips the sense of
                // the side faces and both caps.
                ICurve iso = gen.IsocurveU(gen.DomainV.Low);
                if (!(Vector3D.Dot(plane.AxisZ, iso.StartTangent) < 1e-6))
                    reverseEndCap = true;
            }

            Brep brep = BuildBrepSurface(surfaces, plane, plane2, endCapsOuterLoops, endCaps, allCurvesClosed, reverseEndCap, firstIsPoint, lastIsPoint);
            // The tolerance is stored on the result; it does not affect how the topology above was
            // built.
            brep.RebuildTolerance = tolerance;
            return brep;
        }

        #endregion // Loft

        #region ExtrudeWithTwist
        /// <summary>
        /// Creates a Brep by extruding the Curve in the specified direction. 
        /// </summary>
        /// <param name="curve">Curve to extrude.</param>
        /// <param name="direction">Direction of extrusion.</param>
        /// <param name="center">Center of twist rotation.</param>
        /// <param name="angle">Angle to twist the profile.</param>
        /// <param name="tol">Tolerance.</param>
        /// <param name="endCaps">True for capping the resulting extrusion surface.</param>
        public static Brep ExtrudeWithTwist(ICurve curve, Vector3D direction, Point3D center, double angle, double tol, bool endCaps = true)
        {
            // The section count is computed from the NURBS form, twist center, angle and
            // tolerance. The same tol is then passed on as the rebuild tolerance.
            int numberOfSections = Surface.ExtrudeWithTwistNumberOfSections(curve.GetNurbsForm(), center, angle, tol) ;
            return ExtrudeWithTwist(curve, direction, center, angle, numberOfSections, endCaps, tol);
        }

        /// <summary>
        /// Creates a Brep by extruding the Curve in the specified direction. 
        /// </summary>
        /// <param name="curve">Circle profile to be extruded.</param>
        /// <param name="direction">Direction of extrusion.</param>
        /// <param name="center">Center of twist rotation.</param>
        /// <param name="angle">Angle to twist the profile.</param>
        /// <param name="numberOfSections">Number of sections used to extrude the circle.</param>
        /// <param name="endCaps">True for capping the resulting extrusion surface.</param>
        /// <param name="rebuildTol">Rebuild tolerance. Used when two different Breps are joined.</param>
        public static Brep ExtrudeWithTwist(ICurve curve, Vector3D direction, Point3D center, double angle, int numberOfSections, bool endCaps = true, double rebuildTol = 0.001)
        {
            #region Check validity of data passed to the method

            if (curve is Point)
                throw new EyeshotException(Utility.LocalString("Point profiles are not supported."));

            bool curveIsClosed = curve.IsClosed;

            bool reverseEndCap = false;

            if (!curveIsClosed && endCaps)
                throw new EyeshotException(Utility.LocalString("A solid cannot be closed unless all profiles are closed."));

            #endregion

            // The U and V directions are swapped so that IsocurveU gives curves running from the
            // start profile to the end profile. BuildBrepSurface builds its side edges from those
            // curves.
            Surface[] surfaces = Surface.ExtrudeWithTwist(curve, direction, center, angle, numberOfSections);
            foreach (Surface surface in surfaces)
                surface.SwapUV();

            int surfacesCount = surfaces.Length;

            OrientedEdge[][] endCapsOuterLoops = new OrientedEdge[2][];

            Plane plane = null;
            Plane plane2 = null;
            

            if (endCaps)
            {
                endCapsOuterLoops[0] = new OrientedEdge[surfacesCount];
                endCapsOuterLoops[1] = new OrientedEdge[surfacesCount];

                // The tolerance scales with the profile's control bounding box diagonal, as in
                // Loft.
                double planarTol = curve.GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;

                if (!curve.IsPlanar(planarTol, out plane))
                    throw new EyeshotException(Utility.LocalString("Non planar curves not supported to create solid end caps."));

                // The end cap plane is the start plane moved by the extrusion vector, then turned
                // by the twist angle about an axis along direction through center.
                plane2 = (Plane)plane.Clone();
                plane2.Translate(direction);
                plane2.Rotate(angle, direction, center);

                // check if the generatrix is not coplanar to the cap (this avoids problems in swapping the u and v curves)
                Surface gen = surfaces[0];
                ICurve iso = gen.IsocurveU(gen.DomainV.Low);
                if (!(Vector3D.Dot(plane.AxisZ, iso.StartTangent) < 1e-6))
                    reverseEndCap = true;
            }

            // Twisted extrusions never have point profiles, so both point flags are false.
            Brep brep = BuildBrepSurface(surfaces, plane, plane2, endCapsOuterLoops, endCaps, curveIsClosed, reverseEndCap, false, false);
            brep.RebuildTolerance = rebuildTol;
            return brep;
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Returns shouldFlip toggled according to how the promoted surface's generatrix is
        /// oriented. A SphericalSurface whose analytic form is a RevolvedSurf is left unchanged, as
        /// is any type other than spherical or cylindrical.
        /// </summary>
        internal static bool CheckFlip(Surface surface, AnalyticSurf analytSurf, bool shouldFlip)
        {
            if (surface is SphericalSurface && !(analytSurf is RevolvedSurf))
            {
                SphericalSurface sp = (SphericalSurface)surface;

                // The sense is toggled when the generatrix arc's plane normal points opposite to
                // the seam plane normal.
                if (Vector3D.AreOpposite(((Arc)sp.Generatrix).Plane.AxisZ, sp.SeamPlane.AxisZ))
                    shouldFlip = !shouldFlip;
            }
            else if (surface is CylindricalSurface)
            {
                CylindricalSurface sp = (CylindricalSurface)surface;

                // The sign of this dot product shows whether the generatrix line runs along the
                // cylinder axis or against it.
                double dot = Vector3D.Dot(((Line)sp.Generatrix).StartTangent, sp.Axis);

                // When the dot product is within 1e-9 of zero, analytSurf is treated as a
                // PlanarSurf, and the line tangent is compared with that plane's X axis instead.
                if (Math.Abs(dot) < 1e-9)
                {
                    // generatrix orthogonal to the cylinder axis

                    if (Vector3D.AreOpposite(((Line)sp.Generatrix).StartTangent, ((PlanarSurf)analytSurf).Plane.AxisX))
                        shouldFlip = !shouldFlip;

                }
                else if (dot < 0)
                {
                    shouldFlip = !shouldFlip;
                }

            }
            return shouldFlip;
        }


        /// <summary>
        /// Builds a Brep from n side surfaces placed around a profile. With closed profiles the
        /// last surface wraps to the first. A leading or trailing point profile collapses that end
        /// to a single vertex. The caps are planar faces on plane and plane2, and reverseEndCap
        /// flips the sense of every face.
        /// </summary>
        private static Brep BuildBrepSurface(Surface[] surfaces, Plane plane, Plane plane2, OrientedEdge[][] endCapsOuterLoops, bool endCaps, bool closed, bool reverseEndCap, bool firstIsPoint, bool lastIsPoint)
        {
            int surfacesCount = surfaces.Length;
            int vertCount;

            // A point start gives one vertex. Otherwise an open profile needs one more vertex than
            // it has surfaces.
            if (firstIsPoint)
                vertCount = 1;
            else
                vertCount = surfacesCount + (closed ? 0 : 1);

            int endCapsVertCount;
            if (lastIsPoint)
                endCapsVertCount = 1;
            else
                endCapsVertCount = surfacesCount + (closed ? 0 : 1);

            // Start-profile vertices come first, then the end-profile vertices starting at
            // vertCount.
            int vC = vertCount + endCapsVertCount;

            Point3D[] vertices = new Point3D[vC];
            // Edge layout: [0,n) start profile, [n,2n) end profile, [2n,3n) side edges, plus one
            // last closing edge for open profiles. Integer division keeps Length/3 = n and
            // Length*2/3 = 2n in both cases; for an open profile with n=4, Length is 13, 13/3 = 4
            // and 26/3 = 8, and the closing edge is 12.
            Edge[] edges = new Edge[surfacesCount * 3 + (closed ? 0 : 1)];

            OrientedEdge[][] loops = new OrientedEdge[surfacesCount][];

            List<Face> faces = new List<Face>();

            // build trimmed surfaces

            ICurve crvU = null;
            ICurve crvUonSeam = null;
            ICurve crvV = null;
            ICurve crvVonSeam = null;
            ICurve iso = null;
            Surface surface = null;

            // side patches
            for (int s = 0; s < surfacesCount; s++)
            {
                surface = surfaces[s];
                // crvU and crvUonSeam run across the profiles at the low and high V; crvV and
                // crvVonSeam lie on the start and end profiles.
                crvU = surface.IsocurveU(surface.DomainV.Low);
                crvUonSeam = surface.IsocurveU(surface.DomainV.High);
                crvV = surface.IsocurveV(surface.DomainU.Low);
                crvVonSeam = surface.IsocurveV(surface.DomainU.High);

                int uFirstVertexIndex = vertCount;
                // This is the next vertex around the profile. When the end is not a point, closed
                // profiles wrap to 0 after the last surface, and open ones reach n, the extra
                // vertex.
                int uSecondVertexIndex = (s + 1) % endCapsVertCount;
				
				// set vertices as a single point if there is a point at the beginning or at the end
				if (!firstIsPoint || s == 0)
                    vertices[s] = new Vertex(crvU.StartPoint.X, crvU.StartPoint.Y, crvU.StartPoint.Z);
				
				// With a point at the end, only the first surface writes the single end vertex.
				if (!lastIsPoint || s == 0)
                    vertices[s + uFirstVertexIndex] = new Vertex(crvU.EndPoint.X, crvU.EndPoint.Y, crvU.EndPoint.Z);

                double eps = 1e-12;

                // A point start makes every side edge begin at vertex 0.
                int index = firstIsPoint ? 0 : s;

                // A point start has no start-profile edges, so those slots stay null.
                edges[index] = !firstIsPoint ? new Edge(crvV, index, uSecondVertexIndex) : null;

                edges[s + edges.Length / 3] = !lastIsPoint ? new Edge(crvVonSeam, s + uFirstVertexIndex, uSecondVertexIndex + vertCount) : null;

                // Side edges no longer than 1e-12, for example where a surface collapses, are left
                // null.
                edges[s + edges.Length * 2 / 3] = crvU.Length() > eps ? new Edge(crvU, index, s + vertCount) : null;
				
                // The loop is: start edge backward, next side edge backward, end edge forward, own
                // side edge forward, with -1 standing in for any missing edge. For an open
                // profile, the last surface's next side index is n + 2n = 3n, the closing edge.
                loops[s] = new OrientedEdge[4];
                int edged = s;
                loops[s][0] = new OrientedEdge(edges[edged] != null ? edged : -1, false);
                edged = uSecondVertexIndex + edges.Length * 2 / 3;
                loops[s][1] = new OrientedEdge(crvUonSeam.Length() > eps ? edged : -1, false);
                edged = s + edges.Length / 3;
                loops[s][2] = new OrientedEdge(edges[edged] != null ? edged : -1, true);
                edged = s + edges.Length * 2 / 3;
                loops[s][3] = new OrientedEdge(edges[edged] != null ? edged : -1, true);
                if (endCaps)
                {
                    // Cap loops reuse the start-profile and end-profile edges, both forward.
                    endCapsOuterLoops[0][s] = new OrientedEdge(s, true);
                    endCapsOuterLoops[1][s] = new OrientedEdge(s + edges.Length / 3, true);
                }

                // Each side face gets its own NurbsSurf built from the surface's degrees, knots
                // and control points, indexed by its position s.
                NurbsSurf sTemp = new NurbsSurf(surface.DegreeU, surface.KnotVectorU, surface.DegreeV, surface.KnotVectorV, surface.ControlPoints, s);
                faces.Add(new Face(sTemp, new Loop(loops[s], !reverseEndCap), !reverseEndCap));
            }

            // closing edge for open profiles
            if (!closed)
            {
                // For an open profile, Length/2 - 1 is the last start vertex and Length-1 the last
                // end vertex. Both come from the last surface, which is still held in surface and
                // crvUonSeam after the loop.
                vertices[vertices.Length / 2 - 1] = new Vertex(crvUonSeam.StartPoint.X, crvUonSeam.StartPoint.Y, crvUonSeam.StartPoint.Z);
                vertices[vertices.Length - 1] = new Vertex(crvUonSeam.EndPoint.X, crvUonSeam.EndPoint.Y, crvUonSeam.EndPoint.Z);

                iso = surface.IsocurveU(surface.DomainV.High);
                edges[edges.Length - 1] = new Edge(iso, vertices.Length / 2 - 1, vertices.Length - 1);
            }

            // planar caps
            if (endCaps)
            {
                PlanarSurf cPlane, nPlane;

                //Initialize start CAP
                if (!firstIsPoint)
                {
                    // The start cap takes sense !reverseEndCap and the end cap takes
                    // reverseEndCap, so the two caps always have opposite senses.
                    cPlane = new PlanarSurf(plane.Origin, plane.AxisZ, plane.AxisX, 0);
                    faces.Add(new Face(cPlane, new Loop(endCapsOuterLoops[0], !reverseEndCap), !reverseEndCap));
                }
                //Initialize end CAP
                if (!lastIsPoint)
                {
                    nPlane = new PlanarSurf(plane2.Origin, plane2.AxisZ, plane2.AxisX, 0);
                    faces.Add(new Face(nPlane, new Loop(endCapsOuterLoops[1], reverseEndCap), reverseEndCap));
                }

            }

            Face[] array = faces.ToArray();

            // Vertices, edges, loops, faces and the end cap loop are passed by reference, so the
            // Brep below is built from whatever arrays this call leaves.
            BuildIntermediateCap(vertCount,
                                 edges.Length / 3, 0, 0,
                                 ref vertices, ref edges, ref loops, ref array, ref endCapsOuterLoops[1]);

            return new Brep(vertices, edges, array, (Face[][])null, false, 0.001);
        }

        /// <summary>
        /// Adds two cap faces with opposite senses: capPlane with crvLoop and reverseCap, and
        /// capPlaneOpposite with crvLoopOpposite and the negated flag.
        /// </summary>
        private static void BuildCapData(List<Brep.Face> faceList, List<Brep.Edge> edgeList, PlanarSurf capPlane, PlanarSurf capPlaneOpposite,
                                         Loop[] crvLoop, Loop[] crvLoopOpposite, bool reverseCap)
        {
            Brep.Face capFace = new Face(capPlane, crvLoop, reverseCap);
            Brep.Face capFaceOpposite = new Face(capPlaneOpposite, crvLoopOpposite, !reverseCap);

            faceList.Add(capFace);
            faceList.Add(capFaceOpposite);
        }

        /// <summary>
        /// Builds the topology of a straight extrusion. The profile is split at corners into m
        /// pieces; each piece gives a bottom edge, a top edge translated by direction, a side line
        /// and a tabulated side face. Vertex indices are offset by initialEdgeIndex, and the edge
        /// indices in the loops are offset by initialFaceIndex.
        /// </summary>
        private static void BuildExtrudedData(ICurve profileBase, Vector3D direction, int initialEdgeIndex, int initialFaceIndex,
                                              bool endCaps, out Point3D[] Vertices, out Edge[] Edges, out Brep.Face[] Faces,
                                              out Loop startCapLoop, out Loop endCapLoop)
        {
            int i;
            int t;
            int j;
            int v;
            int j1;
            ICurve[] startCrvSplit;
            UtilityEx.SplitCornersNewEx(profileBase, 0, false, out startCrvSplit, false);

            int curveListCount = startCrvSplit.Length;

            int curCount;
            // curCount is the number of distinct vertices per profile. An open profile split into
            // 3 pieces gives curCount 4, 8 vertices, 10 edges (3 bottom, 3 top, 4 sides) and 3
            // faces.
            if (profileBase.IsClosed)
            {
                curCount = startCrvSplit.Length;
                Vertices = new Vertex[curCount * 2];
                Edges = new Edge[curCount * 3];
                Faces = new Brep.Face[curCount];
            }
            else
            {
                curCount = startCrvSplit.Length + 1;
                Vertices = new Vertex[curCount * 2];
                Edges = new Edge[curCount * 3 - 2];
                Faces = new Brep.Face[curCount - 1];
            }


            for (j1 = 0; j1 < curCount; j1++)
            {
                Point3D tempStart;


                // The extra vertex of an open profile is the end point of the last piece.
                if (profileBase.IsClosed || (j1 < curCount - 1))
                    tempStart = (Point3D)((Point3D)startCrvSplit[j1].StartPoint).Clone();
                else
                    tempStart = (Point3D)((Point3D)startCrvSplit[j1 - 1].EndPoint).Clone();

                Vertices[j1] = new Vertex(tempStart.X, tempStart.Y, tempStart.Z);
                ((Point2D)tempStart).TransformBy(new Translation(direction));
                Vertices[curCount + j1] = new Vertex(tempStart.X, tempStart.Y, tempStart.Z);
            }


            for (i = 0; i < curveListCount; i++)
            {
                // For closed profiles v wraps the last piece back to vertex 0.
                v = (i + 1) % curCount;
                int top = initialEdgeIndex + curCount;

                Entity temp = (Entity)((Entity)startCrvSplit[i]).Clone();
                // The bottom edge takes a clone of temp; temp is then translated to make the top
                // edge.
                Edges[i] = new Edge((ICurve)temp.Clone(), i + initialEdgeIndex, initialEdgeIndex + v);
                temp.TransformBy(new Translation(direction));
                Edges[curveListCount + i] = new Edge((ICurve)temp.Clone(), top + i, top + v);

                // Side lines join each bottom vertex to the vertex directly above it.
                Edges[curveListCount * 2 + i] = new Edge(new Line((Point3D)Vertices[i].Clone(), (Point3D)Vertices[i + curCount].Clone()), i + initialEdgeIndex, initialEdgeIndex + i + curCount);
            }
            // An open profile needs one extra side line at its free end, stored in the last slot.
            if (!profileBase.IsClosed)
                Edges[Edges.Length - 1] = new Edge(new Line((Point3D)Vertices[curCount - 1].Clone(), (Point3D)Vertices[curCount * 2 - 1].Clone()), initialEdgeIndex + curCount - 1, initialEdgeIndex + curCount * 2 - 1);


            OrientedEdge[][] lp = new OrientedEdge[curveListCount][];

            OrientedEdge[] startCapEdges = new OrientedEdge[curveListCount];
            OrientedEdge[] endCapEdges = new OrientedEdge[curveListCount];

            for (t = 0; t < curveListCount; t++)
            {
                lp[t] = new OrientedEdge[4];
                lp[t][0] = new OrientedEdge(initialFaceIndex + t, true);
                // The next side edge wraps to side 0 for closed profiles. For open ones the last
                // piece lands on index 3m, the closing line; with m=3 and curCount 4, t=2 gives 6
                // + 3 = 9, the last of 10 edges.
                lp[t][1] = new OrientedEdge(initialFaceIndex + curveListCount * 2 + (t + 1) % curCount, true);
                lp[t][2] = new OrientedEdge(initialFaceIndex + curveListCount + t, false);
                lp[t][3] = new OrientedEdge(initialFaceIndex + curveListCount * 2 + t, false);

                startCapEdges[t] = new OrientedEdge(initialFaceIndex + t, true);
                endCapEdges[t] = new OrientedEdge(initialFaceIndex + curveListCount + t, true);
            }

            // The flags follow endCaps: the start cap gets endCaps, while the end cap and the side
            // faces get its negation.
            startCapLoop = new Loop(startCapEdges, endCaps);
            endCapLoop = new Loop(endCapEdges, !endCaps);


            TabulatedSurf[] tempSurfs = new TabulatedSurf[curveListCount];

            for (j = 0; j < curveListCount; j++)
            {
                // Each side face sweeps a clone of its piece along a copy of direction. Arcs are
                // replaced by the result of ConvertToAnalytic when that result is not null.
                tempSurfs[j] = new TabulatedSurf((ICurve)((Entity)startCrvSplit[j]).Clone(), (Vector3D)((Point2D)direction).Clone(), initialEdgeIndex + j);
                if (startCrvSplit[j] is Arc)
                {
                    Arc arc = UtilityEx.ConvertToAnalytic((Arc)startCrvSplit[j]);
                    if (arc != null)
                        tempSurfs[j] = new TabulatedSurf((ICurve)arc, (Vector3D)((Point2D)direction).Clone(), initialEdgeIndex + j);
                }

                Faces[j] = new Face(tempSurfs[j], new Loop[] { new Loop(lp[j], !endCaps) }, !endCaps);
            }
        }

        #endregion // Private methods

        #endregion // Methods
    }
}
