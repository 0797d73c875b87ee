/*
 * Splits a Brep face into several faces along intersection curves and rewrites the loop topology
 * that points into the parent's shared edge and vertex lists. Both SubdivideBy overloads build
 * fresh bookkeeping maps and lead into SplitByCurves, either directly from curves dropped onto the
 * surface or through SplitByPlaneCore, which first intersects the face's surface with a bounded
 * plane. SplitByCurves works on cloned edge, vertex and face lists. It maps each trimmed surface
 * piece back to edges through the splittedEdges, sharedEdges and edgeReplacements maps, and
 * assigns the lists to the parent only when it reaches success. Other helpers edit loop segment
 * lists: inserting a bridging edge, redirecting or removing edge references, and expanding a split
 * edge into its pieces. The remaining members compute a control bounding box over the loops and
 * rebuild the draw mesh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    using booleanFailureType = devDept.Geometry.booleanFailureType;

    public partial class Brep : Entity
    {
        public partial class Face : ISerializable, ICloneable
        {
            /// <summary>
            /// Looks for the first place in loop loopIndex where two consecutive segments do not
            /// meet geometrically (their tips are more than tolerance apart) and one of them shares
            /// a vertex index with edge edgeIndex, then bridges that gap with the edge. The
            /// neighbouring edges are trimmed to the bridge's vertices through TrimEdge, which
            /// overwrites entries of edges. Neighbours that shrink below Utility.also are dropped
            /// from the loop and get null Parents. Returns true after writing the new segment array
            /// back to the loop, or false when no gap qualifies.
            /// </summary>
            internal bool TryInsertEdgeIntoLoop(List<Edge> edges, List<Point3D> vertices, int loopIndex, int edgeIndex, double tolerance)
            {
                // Works on a list copy so segments can be inserted and removed; the loop only sees
                // the result at the final assignment.
                List<OrientedEdge> segments = Loops[loopIndex].Segments.ToList();

                // Forward loops are scanned pair by pair in stored order; reversed loops are
                // scanned from the end, with the roles of the two neighbours mirrored.
                if (Loops[loopIndex].Sense)
                {
                    for (int i = 0; i < segments.Count; i++)
                    {
                        int j;
                        // k is the segment before the gap and j the one after it; the last segment
                        // pairs with the first to close the loop, e.g. with 4 segments the pairs
                        // are (0,1), (1,2), (2,3), (3,0).
                        int k = i;
                        if (i == segments.Count - 1)
                        {
                            k = i;
                            j = 0;
                        }
                        else
                            j = i + 1;

                        // pt1Index is the vertex where segment k ends in traversal direction, so a
                        // reversed segment (Sense false) ends at its edge's StartPointIndex.
                        int pt1Index;
                        if (segments[k].Sense)
                            pt1Index = edges[segments[k].CurveIndex].EndPointIndex;
                        else
                            pt1Index = edges[segments[k].CurveIndex].StartPointIndex;


                        int pt2Index = segments[j].Sense ? edges[segments[j].CurveIndex].StartPointIndex : edges[segments[j].CurveIndex].EndPointIndex;

                        // The gap test uses the actual curve end points rather than vertex
                        // indices, so two segments whose vertex indices differ but whose curves
                        // touch within tolerance are not treated as a gap.
                        Point3D prevTip = segments[k].Sense ? edges[segments[k].CurveIndex].Curve.EndPoint : edges[segments[k].CurveIndex].Curve.StartPoint;
                        Point3D nextTip = segments[j].Sense ? edges[segments[j].CurveIndex].Curve.StartPoint : edges[segments[j].CurveIndex].Curve.EndPoint;

                        int startPointIndex = edges[edgeIndex].StartPointIndex;
                        int endPointIndex = edges[edgeIndex].EndPointIndex;

                        // Squared distances are compared to avoid a square root, e.g. tolerance
                        // 0.01 gives a threshold of 0.0001.
                        if (Point3D.DistanceSquared(prevTip, nextTip) > tolerance * tolerance)
                        {
                            // Only bridges a gap when the new edge touches at least one side of it
                            // through a shared vertex index.
                            if (pt2Index == startPointIndex || pt2Index == endPointIndex || pt1Index == startPointIndex || pt1Index == endPointIndex)
                            {
                                // The new edge is later inserted with Sense false, so traversal
                                // runs k, then the edge from its end point to its start point,
                                // then j. startMatch is true when segment k does not already end
                                // at the new edge's end point and must be trimmed to it.
                                bool startMatch = pt1Index != endPointIndex;
                                bool endMatch = pt2Index != startPointIndex;

                                // Trims k so that its traversal end becomes endPointIndex, keeping
                                // its other end; a null result from TrimEdge leaves the edge
                                // unchanged.
                                if (startMatch)
                                {
                                    Edge newEdge;
                                    if (segments[k].Sense)
                                        newEdge = TrimEdge(edges, vertices, segments[k].CurveIndex, edges[segments[k].CurveIndex].StartPointIndex, endPointIndex);
                                    else
                                        newEdge = TrimEdge(edges, vertices, segments[k].CurveIndex, endPointIndex, edges[segments[k].CurveIndex].EndPointIndex);

                                    if (newEdge != null)
                                        edges[segments[k].CurveIndex] = newEdge;
                                }

                                // Trims j so that its traversal start becomes startPointIndex,
                                // matching where the reversed bridge edge finishes.
                                if (endMatch)
                                {
                                    Edge newEdge;
                                    if (segments[j].Sense)
                                        newEdge = TrimEdge(edges, vertices, segments[j].CurveIndex, startPointIndex, edges[segments[j].CurveIndex].EndPointIndex);
                                    else
                                        newEdge = TrimEdge(edges, vertices, segments[j].CurveIndex, edges[segments[j].CurveIndex].StartPointIndex, startPointIndex);

                                    if (newEdge != null)
                                        edges[segments[j].CurveIndex] = newEdge;
                                }

                                bool removedJ = false;
                                // A trim can collapse segment j to almost nothing; such a segment
                                // is taken out of the loop and its edge gets null Parents, before
                                // the bridge is inserted at its position.
                                if (edges[segments[j].CurveIndex].Curve.Length() < Utility.also)
                                {
                                    edges[segments[j].CurveIndex].Parents = null;
                                    segments.RemoveAt(j);
                                    removedJ = true;
                                }

                                // Inserting at j puts the bridge between k and j, or in place of a
                                // removed j.
                                segments.Insert(j, new OrientedEdge(edgeIndex, false));
                                // Only in the wrap-around pair (k last, j = 0) does the insertion
                                // shift k up by one. If j was removed first, the removal and
                                // insertion cancel out and k already points at the right segment.
                                if (j < k && !removedJ)
                                    k++;

                                // Segment k gets the same degenerate-length check as j, now at its
                                // corrected position.
                                if (edges[segments[k].CurveIndex].Curve.Length() < Utility.also)
                                {
                                    edges[segments[k].CurveIndex].Parents = null;
                                    segments.RemoveAt(k);
                                }

                                // Only one gap is bridged per call; the method returns right after
                                // the first qualifying pair.
                                Loops[loopIndex].Segments = segments.ToArray();
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // Reversed loops are walked from the last segment down, pairing each segment k
                    // with the one stored before it (j = i - 1), and segment 0 with the last one.
                    for (int i = segments.Count - 1; i >= 0; i--)
                    {
                        int j;
                        int k = i;
                        if (i == 0)
                        {
                            k = i;
                            j = segments.Count - 1;
                        }
                        else
                            j = i - 1;

                        // Here j precedes k in storage, so pt1Index is where j ends in stored
                        // direction and pt2Index is where k starts.
                        int pt1Index = segments[j].Sense ? edges[segments[j].CurveIndex].EndPointIndex : edges[segments[j].CurveIndex].StartPointIndex;
                        int pt2Index;
                        if (segments[k].Sense)
                            pt2Index = edges[segments[k].CurveIndex].StartPointIndex;
                        else
                            pt2Index = edges[segments[k].CurveIndex].EndPointIndex;

                        // The gap is measured between k's start tip and j's end tip, the mirror of
                        // the forward branch.
                        Point3D prevTip = segments[k].Sense ? edges[segments[k].CurveIndex].Curve.StartPoint : edges[segments[k].CurveIndex].Curve.EndPoint;
                        Point3D nextTip = segments[j].Sense ? edges[segments[j].CurveIndex].Curve.EndPoint : edges[segments[j].CurveIndex].Curve.StartPoint;

                        int startPointIndex = edges[edgeIndex].StartPointIndex;
                        int endPointIndex = edges[edgeIndex].EndPointIndex;


                        // Same squared-distance gap test as the forward branch.
                        if (Point3D.DistanceSquared(prevTip, nextTip) > tolerance * tolerance)
                        {
                            if (pt1Index == startPointIndex || pt1Index == endPointIndex || pt2Index == startPointIndex || pt2Index == endPointIndex)
                            {
                                // startMatch chooses the bridge's orientation: when j ends at the
                                // new edge's start or k starts at its end, the edge is inserted
                                // with Sense true (start to end). Otherwise it is inserted
                                // reversed, and the trim targets below swap the two vertex
                                // indices.
                                bool startMatch = pt1Index == startPointIndex || pt2Index == endPointIndex;
                                // endMatch is true when k does not already start at the vertex the
                                // bridge finishes on (endPointIndex for startMatch,
                                // startPointIndex otherwise), so k must be trimmed there.
                                bool endMatch = startMatch ? pt2Index != endPointIndex : pt2Index != startPointIndex;
                                // startMatch2 is the counterpart for j: true when j does not
                                // already end at the vertex the bridge starts from.
                                bool startMatch2 = startMatch ? pt1Index != startPointIndex : pt1Index != endPointIndex;


                                // Trims k so that its stored-direction start lands on the bridge's
                                // finishing vertex; for a reversed k the edge's start index is
                                // kept and its end index is replaced.
                                if (endMatch)
                                {
                                    Edge newEdge;
                                    if (segments[k].Sense)
                                        newEdge = TrimEdge(edges, vertices, segments[k].CurveIndex, startMatch ? endPointIndex : startPointIndex, edges[segments[k].CurveIndex].EndPointIndex);
                                    else
                                        newEdge = TrimEdge(edges, vertices, segments[k].CurveIndex, edges[segments[k].CurveIndex].StartPointIndex, startMatch ? endPointIndex : startPointIndex);

                                    if (newEdge != null)
                                        edges[segments[k].CurveIndex] = newEdge;
                                }

                                // Trims j so that its stored-direction end lands on the bridge's
                                // starting vertex.
                                if (startMatch2)
                                {
                                    Edge newEdge;
                                    if (segments[j].Sense)
                                        newEdge = TrimEdge(edges, vertices, segments[j].CurveIndex, edges[segments[j].CurveIndex].StartPointIndex, startMatch ? startPointIndex : endPointIndex);
                                    else
                                        newEdge = TrimEdge(edges, vertices, segments[j].CurveIndex, startMatch ? startPointIndex : endPointIndex, edges[segments[j].CurveIndex].EndPointIndex);

                                    if (newEdge != null)
                                        edges[segments[j].CurveIndex] = newEdge;
                                }


                                // If j is removed and j is less than k, k is moved back so that
                                // it still refers to segment k in the shifted list.
                                if (edges[segments[j].CurveIndex].Curve.Length() < Utility.also)
                                {
                                    edges[segments[j].CurveIndex].Parents = null;
                                    segments.RemoveAt(j);
                                    if (j < k)
                                        k--;
                                }

                                // The bridge goes in front of k, between j and k in storage; k is
                                // then incremented so it again names the original segment k.
                                segments.Insert(k, new OrientedEdge(edgeIndex, startMatch));
                                k++;

                                // A k that the trim shrank below Utility.also is removed after the
                                // insertion, so the bridge stays in place.
                                if (edges[segments[k].CurveIndex].Curve.Length() < Utility.also)
                                {
                                    edges[segments[k].CurveIndex].Parents = null;
                                    segments.RemoveAt(k);
                                }

                                Loops[loopIndex].Segments = segments.ToArray();
                                return true;
                            }
                        }
                    }
                }

                // Reached when every pair in the loop either meets within tolerance or shares no
                // vertex index with the new edge; the loop is left untouched.
                return false;
            }

            /// <summary>
            /// Points every segment, in every loop, that uses edge original at edge newOne. When
            /// sense is false the segment's Sense is kept, and when it is true the Sense is
            /// flipped. Returns whether any segment changed.
            /// </summary>
            internal bool ReplaceCurveIndex(int original, int newOne, bool sense)
            {
                int j;
                bool modified = false;
                foreach (Loop loop in Loops)
                {
                    for (j = 0; j < loop.Segments.Length; j++)
                    {
                        if (loop.Segments[j].CurveIndex == original)
                        {
                            // !(sense == Sense) is an exclusive or, e.g. sense true with a stored
                            // Sense of true gives false, and sense false keeps the stored value.
                            loop.Segments[j] = new OrientedEdge(newOne, !(sense == loop.Segments[j].Sense));
                            modified = true;
                        }
                    }
                }

                return modified;
            }

            /// <summary>
            /// Deletes every segment, in every loop, that refers to edge edgeIndex; a loop whose
            /// only segments used that edge ends up with an empty array rather than being removed.
            /// </summary>
            internal void RemoveCurveSegments(int edgeIndex)
            {
                foreach (Loop loop in Loops)
                {
                    List<OrientedEdge> newSegments = loop.Segments.ToList();

                    // Walks backwards so RemoveAt does not shift the positions still to be
                    // visited.
                    for (int j = newSegments.Count - 1; j >= 0; j--)
                    {
                        if (newSegments[j].CurveIndex == edgeIndex)
                        {
                            newSegments.RemoveAt(j);
                        }
                    }

                    loop.Segments = newSegments.ToArray();
                }
            }

            /// <summary>
            /// Subdivides a Face into two when intersected with a Plane.
            /// </summary>
            /// <param name="pln">Plane spliting the surface.</param>
            /// <param name="parent">Parent Solid. This parameter is passed by reference because new vertices and edges will be added to it.</param>
            public booleanFailureType SubdivideBy(Plane pln, Brep parent)
            {
                Dictionary<int, List<int>> splittedEdges = new Dictionary<int, List<int>>();
                List<int> newFaces = new List<int>();
                Dictionary<int, int> sharedEdges = new Dictionary<int, int>();
                Dictionary<int, int> edgeReplacements = new Dictionary<int, int>();

                // Passing null for newEdges and newVertices makes SplitByCurves start from clones
                // of the parent's lists, and cleanMesh true asks it to rebuild trimming of
                // adjacent faces and clear topology flags.
                return SplitByPlaneCore(pln, parent, true, splittedEdges, newFaces, null, null, sharedEdges, edgeReplacements);
            }

            /// <summary>
            /// Subdivides a Face that has a nonplanar surface into two when intersected with a closed contour.
            /// </summary>
            /// <param name="contours">Contour cutting the surface. Two surfaces will be generated.</param>
            /// <param name="parent">Parent Solid. This parameter is passed by reference because new vertices and edges will be added to it.</param>
            public booleanFailureType SubdivideBy(IList<ICurve> contours, Brep parent)
            {
                // Only faces with a parametric surface are supported; any other face throws.
                if (Parametric != null)
                {
                    // Works on a reparametrized copy of the first parametric surface, so the
                    // projections and edge rebuilds below run against working rather than against
                    // Parametric[0] itself.
                    Entities.Surface.Reparametrize(Parametric[0], out _, out _, out Surface working);

                    int i;

                    List<ICurve> trimCurves = new List<ICurve>();

                    for (int x = 0; x < contours.Count; x++)
                    {
                        // Composite contours are broken into their individual curves so each piece
                        // is dropped and trimmed on its own.
                        ICurve[] crvs = contours[x].GetIndividualCurves();

                        for (i = 0; i < crvs.Length; i++)
                        {
                            // DropCurve and CreateTrimCurve each receive a clone rather than the
                            // caller's curve. A false result from DropCurve aborts the whole split
                            // with Failed, while a true result with a null curve just skips that
                            // piece.
                            if (working.DropCurve((ICurve)crvs[i].Clone(), out Curve out_crv))
                            {
                                if (out_crv != null)
                                {
                                    TrimCurve trimmedCrv = out_crv.CreateTrimCurve((ICurve)crvs[i].Clone());

                                    // A trim curve whose 3D edge lies in the same plane as a
                                    // planar face is kept as is; any other curve has its 3D edge
                                    // rebuilt on the surface first.
                                    bool isCoPlanar = false;
                                    Plane plane = IsPlanar();
                                    if (plane != null && trimmedCrv.Edge is PlanarEntity plEnt)
                                    {
                                        if (Plane.Intersection(plEnt.Plane, plane, out Segment3D segment) == planeIntersectionType.Coincide)
                                            isCoPlanar = true;
                                    }

                                    if (isCoPlanar)
                                        trimCurves.Add(trimmedCrv);
                                    else
                                    {
                                        // RebuildEdge acts on the surface's trimming contours, so
                                        // the contour list is swapped for a one-curve list,
                                        // rebuilt, read back, and then restored. This keeps the
                                        // working surface's own trimming unchanged for the next
                                        // curve.
                                        List<ICurve> tmpContours = working.Trimming.ContourList;
                                        working.Trimming.ContourList = new List<ICurve> { trimmedCrv };
                                        working.RebuildEdge(0, 0, parent.RebuildTolerance);
                                        trimCurves.Add(working.Trimming.ContourList[0]);
                                        working.Trimming.ContourList = tmpContours;
                                    }
                                }
                            }
                            else
                                return booleanFailureType.Failed;
                        }
                    }

                    // Every dropped curve came back null, so there is nothing to split with.
                    if (trimCurves.Count == 0) return booleanFailureType.NotIntersecting;

                    Dictionary<int, List<int>> splittedEdges = new Dictionary<int, List<int>>();
                    List<int> newFaces = new List<int>();
                    Dictionary<int, int> sharedEdges = new Dictionary<int, int>();
                    Dictionary<int, int> edgeReplacements = new Dictionary<int, int>();
                    // The maps start empty; SplitByCurves fills them as it splits and matches
                    // edges.
                    return SplitByCurves(trimCurves, parent, true, splittedEdges, newFaces, null, null, sharedEdges, edgeReplacements);
                }
                else
                    throw new EyeshotException("The current entity does not support this operation.");
            }

            internal booleanFailureType SplitByPlaneCore(Plane pln, Brep parent, bool cleanMesh, Dictionary<int, List<int>> splittedEdges, List<int> newFaces, List<Edge> newEdges, List<Point3D> newVertices, Dictionary<int, int> sharedEdges, Dictionary<int, int> edgeReplacements)
            {
                // A face that records a boolean plane is only cut when that plane and pln meet in
                // a single line; parallel or coincident planes report NotIntersecting without
                // touching the surface.
                if (HasBooleanPlane && BooleanPlane != null && Plane.Intersection(pln, BooleanPlane, Utility.also, out Segment3D segment) != planeIntersectionType.UniqueLine)
                    return booleanFailureType.NotIntersecting;

                if (Parametric != null)
                {
                    Entities.Surface.Reparametrize(Parametric[0], out _, out _, out Surface working);

                    double tolerance = parent.RebuildTolerance;

                    // The cutter plane is bounded by the control-point box of the working surface,
                    // so the plane patch spans the whole face.
                    working.ControlBoundingBox(out Point3D min, out Point3D max);

                    Surface cutter = Entities.Surface.CreateTrimmedSurface(pln, min, max);
                    Entities.Surface.Reparametrize(cutter, out _, out _, out Surface cutterWorking);

                    List<ICurve> intersections = new List<ICurve>();
                    List<ICurve> overlaps = new List<ICurve>();

                    // Intersection curves land in intersections; overlaps, tangent points and the
                    // two parameters are produced but not used afterwards.
                    Entities.Surface.IntersectSurfaces(working, cutterWorking, intersections, overlaps, tolerance, false, out List<PointTangent[]> pointTangents, out double firstParam, out double secondParam, true);

                    if (intersections.Count == 0)
                        return booleanFailureType.NotIntersecting;

                    // Unlike the contour overload, the incoming bookkeeping maps and lists are
                    // passed straight through, so callers can share them across several faces of
                    // the same solid.
                    return SplitByCurves(intersections, parent, cleanMesh, splittedEdges, newFaces, newEdges, newVertices, sharedEdges, edgeReplacements);
                }

                throw new EyeshotException("The current entity does not support this operation.");
            }

            internal booleanFailureType SplitByCurves(List<ICurve> curves, Brep parent, bool cleanMesh, Dictionary<int, List<int>> splittedEdges, List<int> newFaces, List<Edge> newEdges, List<Point3D> newVertices, Dictionary<int, int> sharedEdges, Dictionary<int, int> edgeReplacements)
            {
                // When no lists are supplied, edges and vertices are cloned so the parent's arrays
                // are replaced only on the success path at the end.
                if (newEdges == null)
                    newEdges = parent.Edges.Select(edge => (Edge)edge.Clone()).ToList();

                if (newVertices == null)
                    newVertices = parent.Vertices.Select(vertex => (Point3D)vertex.Clone()).ToList();

                if (Parametric == null || Parametric.Length == 0)
                    return booleanFailureType.Failed;

                int faceIndex = -1;
                // Faces are cloned as well, and faceIndex is located by reference identity with
                // this. It stays -1 when this face is not among the parent's faces.
                List<Face> faces = parent.CloneFaces(parent.Faces, false).ToList();

                for (int i = 0; i < parent.Faces.Length; i++)
                {
                    // Each clone also receives the parametric surfaces and edge attributes of its
                    // source face, which the face cloning call is asked to leave out.
                    if (ReferenceEquals(parent.Faces[i], this))
                        faceIndex = i;

                    CopyParametricSurfaces(parent.Faces[i], faces[i], false, null, 0d);
                    CopyEdgeAttributes(parent.Faces[i], faces[i]);
                }

                Dictionary<int, Dictionary<double, int>> vertexSplits = new Dictionary<int, Dictionary<double, int>>();
                Dictionary<int, List<int>> intersectionEdges = new Dictionary<int, List<int>>();

                // working is used only to test whether a curve lies on the face's existing
                // contour.
                Entities.Surface.Reparametrize((Surface)Parametric[0].Clone(), out _, out _, out Surface working);

                double tolerance = parent.RebuildTolerance;
                List<ICurve> reversedCurves = new List<ICurve>(curves.Count);
                List<ICurve> forwardCurves = new List<ICurve>(curves.Count);
                // Intersection curves get temporary edge indices beyond any existing edge and
                // beyond the curve count, so they cannot be mistaken for real edges. For example,
                // 10 edges and 3 curves give 14, 15 and 16. These temporary indices become the
                // keys of intersectionEdges.
                int firstEdgeIndex = parent.Edges.Length + curves.Count + 1;

                for (int i = 0; i < curves.Count; i++)
                {
                    // A curve that runs along the face boundary does not split anything; the
                    // matching boundary edge is only tagged OnIntersection, both in the parent and
                    // in the working copy.
                    if (working.IsCurveOnContour(curves[i], out bool _, out int boundaryEdge, false, false))
                    {
                        if (boundaryEdge != -1)
                        {
                            parent.Edges[boundaryEdge].Kind = EdgeKind.OnIntersection;
                            newEdges[boundaryEdge].Kind = EdgeKind.OnIntersection;
                        }
                    }
                    else
                    {
                        // Curves that do split are expected to be TrimCurve instances; a different
                        // type throws on this cast.
                        TrimCurve trim = (TrimCurve)curves[i];
                        trim.FromBooleanIntersection = true;
                        trim.EdgeIndex = firstEdgeIndex + i;
                        forwardCurves.Add(trim);

                        // Each splitting curve is used in both directions so that
                        // PrepareSurfaceSplit yields the pieces on both sides of it.
                        TrimCurve reversed = (TrimCurve)trim.Clone();
                        reversed.Reverse();
                        reversedCurves.Add(reversed);
                    }
                }

                // Every curve lay on the boundary, so the face is left whole.
                if (forwardCurves.Count == 0)
                    return booleanFailureType.NotIntersecting;

                // The tolerance used for all later matching is whatever the second call returns,
                // and pieces lists the forward pieces before the reversed ones. Piece 0 is the one
                // that later replaces this face.
                int forwardResult = parent.PrepareSurfaceSplit(Parametric[0], forwardCurves, sharedEdges, out tolerance, out List<Surface> pieces);
                int reversedResult = parent.PrepareSurfaceSplit(Parametric[0], reversedCurves, sharedEdges, out tolerance, out List<Surface> reversedPieces);
                pieces.AddRange(reversedPieces);

                // A result of -2 from either direction aborts the split before any topology is
                // touched.
                if (forwardResult == -2 || reversedResult == -2)
                    return booleanFailureType.Failed;

                // Real edges and vertices are created from the reversed pieces' intersection
                // trims. The forward pieces keep their temporary indices and are matched to these
                // edges later through intersectionEdges.
                foreach (Surface piece in reversedPieces)
                {
                    foreach (ICurve contour in piece.Trimming.ContourList)
                    {
                        foreach (ICurve crv in contour.GetIndividualCurves())
                        {
                            TrimCurve trim = (TrimCurve)crv;
                            // Trims that came from the original boundary are skipped here and
                            // matched against existing loop segments further down.
                            if (!trim.FromBooleanIntersection)
                                continue;

                            trim.ContourInfo = new FaceKey { FaceIndex = faceIndex };
                            ICurve edgeCurve = trim.Edge;
                            Point3D start = edgeCurve.StartPoint;
                            Point3D end = edgeCurve.EndPoint;

                            Vertex startVertex = new Vertex(start.X, start.Y, start.Z);
                            // LocateVertex returns -1 when no existing vertex fits, and a new
                            // vertex is then appended. It also records in vertexSplits where
                            // existing edges must be divided.
                            int startIndex = LocateVertex(startVertex, parent, trim, newEdges, vertexSplits, edgeReplacements, newVertices, false);
                            if (startIndex == -1)
                            {
                                startIndex = newVertices.Count;
                                newVertices.Add(startVertex);
                            }

                            Vertex endVertex = new Vertex(end.X, end.Y, end.Z);
                            int endIndex = LocateVertex(endVertex, parent, trim, newEdges, vertexSplits, edgeReplacements, newVertices, false);
                            if (endIndex == -1)
                            {
                                endIndex = newVertices.Count;
                                newVertices.Add(endVertex);
                            }

                            // Through FindOrAddEdge, several pieces that share an intersection
                            // curve end up on a single edge index.
                            int addedEdge = FindOrAddEdge(new Edge(edgeCurve, startIndex, endIndex), newEdges, null, null);

                            // One temporary index can map to several real edges when an
                            // intersection curve is cut into pieces by the contours.
                            if (!intersectionEdges.ContainsKey(trim.EdgeIndex))
                                intersectionEdges.Add(trim.EdgeIndex, new List<int>());

                            intersectionEdges[trim.EdgeIndex].Add(addedEdge);
                            trim.EdgeIndex = addedEdge;
                        }
                    }
                }

                // Divides existing edges at the recorded vertices. splittedEdges is filled as a
                // map from an original edge index to the indices of its pieces, which the loop
                // building below and ReplaceSplitEdges rely on.
                SplitEdges(vertexSplits, newEdges, splittedEdges, true);

                Loop[][] pieceLoops = new Loop[pieces.Count][];

                for (int p = 0; p < pieces.Count; p++)
                {
                    Region region = pieces[p].Trimming;
                    // Piece 0 keeps this face's index; piece p ≥ 1 gets the index it will have
                    // once appended to faces. For example, with 8 faces, piece 1 becomes face 8
                    // and piece 2 becomes face 9.
                    int newFaceIndex = p + (faces.Count - 1);
                    List<Loop> loops = new List<Loop>(region.ContourList.Count);

                    for (int c = 0; c < region.ContourList.Count; c++)
                    {
                        ICurve[] contourCurves = region.ContourList[c].GetIndividualCurves();
                        List<OrientedEdge> segments = new List<OrientedEdge>(contourCurves.Length);
                        int loopIndex = 0;
                        int s = 0;

                        // Each trim curve of the contour is looked up in this face's loops one
                        // loop at a time. After a match the search restarts at the first loop with
                        // the next trim. If a trim is found in no loop, the walk stops there and
                        // the rest of the contour is not added.
                        while (s < contourCurves.Length && loopIndex < Loops.Length)
                        {
                            bool found = false;
                            OrientedEdge[] loopSegments = Loops[loopIndex].Segments;
                            TrimCurve trim = (TrimCurve)contourCurves[s];
                            int edgeIndex = ((ICurve)trim).EdgeIndex;

                            // A trim without an edge is tolerated only when it is no longer than
                            // the rebuild tolerance; it is then skipped as degenerate.
                            if (((ICurve)trim).EdgeIndex == -1)
                            {
                                if (trim.Edge.Length() > parent.RebuildTolerance)
                                    return booleanFailureType.Failed;

                                s++;
                                loopIndex = 0;
                                continue;
                            }

                            // Intersection trims are resolved to real edges. Forward trims go
                            // through FindMatchingEdge over the edges recorded for their temporary
                            // index, and an unchanged index means no match. Reversed trims already
                            // carry a real index, which must lie inside newEdges.
                            if (trim.FromBooleanIntersection)
                            {
                                if (intersectionEdges.ContainsKey(trim.EdgeIndex))
                                {
                                    Edge matched = null;
                                    parent.FindMatchingEdge(trim, intersectionEdges[edgeIndex], sharedEdges, newEdges, newEdges, newVertices, edgeReplacements, tolerance, ref edgeIndex, ref matched);
                                    if (trim.EdgeIndex == edgeIndex)
                                        return booleanFailureType.Failed;
                                }
                                else if (edgeIndex > newEdges.Count - 1)
                                    return booleanFailureType.Failed;

                                int current = edgeIndex;
                                // A segment runs in its edge's direction only when the trim starts
                                // at the edge's start vertex within tolerance and both start
                                // tangents coincide; otherwise it is stored reversed.
                                bool sameSense = Point3D.Distance(trim.Edge.StartPoint, newVertices[newEdges[current].StartPointIndex]) < tolerance && Vector3D.AreCoincident(trim.Edge.StartTangent, newEdges[current].Curve.StartTangent);
                                segments.Add(new OrientedEdge(current, sameSense));
                                found = true;
                                trim.FromBooleanIntersection = false;
                                trim.EdgeIndex = current;

                                // An intersection edge borders two faces. The first piece to claim
                                // it fills Parents[0] and the second fills Parents[1].
                                if (newEdges[current].Parents == null)
                                {
                                    newEdges[current].Parents = new int[2];
                                    newEdges[current].Parents[0] = p != 0 ? newFaceIndex : faceIndex;
                                }
                                else
                                    newEdges[current].Parents[1] = p != 0 ? newFaceIndex : faceIndex;
                            }
                            else
                            {
                                // Boundary trims are matched against a loop segment that uses the
                                // same edge, or one of the pieces that edge was split into.
                                for (int t = 0; t < loopSegments.Length; t++)
                                {
                                    if (!(loopSegments[t].CurveIndex == edgeIndex || splittedEdges.ContainsKey(edgeIndex) && splittedEdges[edgeIndex].Contains(loopSegments[t].CurveIndex)))
                                        continue;

                                    OrientedEdge segment = loopSegments[t];
                                    found = true;
                                    int matchIndex;

                                    // When the matched edge was split, the faces on its other side
                                    // are queued in newFaces so their loops are expanded later.
                                    // Faces that are already boolean results are not queued.
                                    if (splittedEdges.ContainsKey(edgeIndex))
                                    {
                                        if (parent.Edges[edgeIndex].Parents.Length > 1)
                                        {
                                            if (newEdges[edgeIndex].Parents[1] < parent.Faces.Length && !ReferenceEquals(parent.Faces[parent.Edges[edgeIndex].Parents[1]], this))
                                            {
                                                int adjacent = parent.Edges[edgeIndex].Parents[1];
                                                if (!newFaces.Contains(adjacent) && !parent.Faces[adjacent].IsBooleanResult)
                                                    newFaces.Add(adjacent);
                                            }

                                            if (newEdges[edgeIndex].Parents[0] < parent.Faces.Length && !ReferenceEquals(parent.Faces[newEdges[edgeIndex].Parents[0]], this))
                                            {
                                                int adjacent = parent.Edges[edgeIndex].Parents[0];
                                                if (!newFaces.Contains(adjacent) && !parent.Faces[adjacent].IsBooleanResult)
                                                    newFaces.Add(adjacent);
                                            }
                                        }

                                        splittedEdges.TryGetValue(edgeIndex, out List<int> splits);
                                        Edge matched = null;
                                        matchIndex = parent.FindMatchingEdge(trim, splits, sharedEdges, newEdges, newEdges, newVertices, edgeReplacements, tolerance, ref edgeIndex, ref matched);

                                        // When no split piece matches, the trim curve is itself
                                        // split along the pieces and matched again. If the split
                                        // changed the curve list, the region's contour is rebuilt
                                        // and re-read so later indices follow the new curves.
                                        if (matchIndex == -1)
                                        {
                                            bool resplit = false;
                                            List<ICurve> trimList = contourCurves.ToList();
                                            if (!SplitTrimCurve(newEdges, splits, s, trimList, false, ref trim, ref resplit))
                                                return booleanFailureType.Failed;

                                            matchIndex = parent.FindMatchingEdge(trim, splits, sharedEdges, newEdges, newEdges, newVertices, edgeReplacements, tolerance, ref edgeIndex, ref matched);
                                            if (matchIndex == -1)
                                                return booleanFailureType.Failed;

                                            if (resplit)
                                            {
                                                region.ContourList[c] = new CompositeCurve(trimList);
                                                contourCurves = region.ContourList[c].GetIndividualCurves();
                                            }
                                        }
                                    }
                                    else
                                        matchIndex = segment.CurveIndex;

                                    // For pieces other than piece 0, the edge's parent slot that
                                    // pointed at this face is redirected to the new face index;
                                    // piece 0 keeps faceIndex.
                                    if (p != 0)
                                    {
                                        if (newEdges[matchIndex].Parents[0] < parent.Faces.Length && ReferenceEquals(parent.Faces[newEdges[matchIndex].Parents[0]], this))
                                            newEdges[matchIndex].Parents[0] = newFaceIndex;
                                        else if (newEdges[matchIndex].Parents[1] < parent.Faces.Length && ReferenceEquals(parent.Faces[newEdges[matchIndex].Parents[1]], this))
                                            newEdges[matchIndex].Parents[1] = newFaceIndex;
                                    }

                                    newEdges[matchIndex].Modified = true;
                                    trim.EdgeIndex = matchIndex;
                                    trim.Edge.EdgeIndex = matchIndex;

                                    // The segment's sense is decided with the same start-point and
                                    // tangent test used for intersection edges.
                                    bool sameSense = Point3D.Distance(trim.Edge.StartPoint, newVertices[newEdges[matchIndex].StartPointIndex]) < tolerance && Vector3D.AreCoincident(trim.Edge.StartTangent, newEdges[matchIndex].Curve.StartTangent);
                                    segments.Add(new OrientedEdge(matchIndex, sameSense));
                                    break;
                                }
                            }

                            // On a miss, only the loop index advances, so the same trim is tried
                            // against the next loop.
                            if (found)
                            {
                                s++;
                                loopIndex = 0;
                            }
                            else
                                loopIndex++;
                        }

                        // Every loop built here is created with Sense true, and a contour that
                        // produced no segments adds no loop.
                        if (segments.Count > 0)
                            loops.Add(new Loop(segments.ToArray(), true));

                        // Refreshed after each contour, so after the last contour it holds all
                        // loops of the piece.
                        pieceLoops[p] = loops.ToArray();
                    }
                }

                for (int p = 0; p < pieceLoops.Length; p++)
                {
                    Loop[] loops = pieceLoops[p];

                    // Piece 0 overwrites the cloned entry of this face, while other pieces become
                    // new faces that copy this face's surface, sense, boolean plane, color,
                    // material and FaceData.
                    if (p == 0)
                    {
                        faces[faceIndex].Loops = loops;
                        faces[faceIndex].SetParametric(new Surface[] { pieces[p] });
                        faces[faceIndex].IsBooleanResult = true;
                    }
                    else
                    {
                        // The analytic surface is cloned per new face and is expected to be an
                        // AnalyticSurf, otherwise this cast throws.
                        AnalyticSurf surface = (AnalyticSurf)this.Surface.Clone();
                        Plane booleanPlane = BooleanPlane != null ? (Plane)BooleanPlane.Clone() : null;

                        Face newFace = new Face(surface, loops, Sense, (Color?)null, (string)null);
                        newFace.SetParametric(new Surface[] { pieces[p] });
                        newFace.HasBooleanPlane = HasBooleanPlane;
                        newFace.BooleanPlane = booleanPlane;
                        newFace.IsBooleanResult = true;
                        newFace.Color = faces[faceIndex].Color;
                        newFace.MaterialName = faces[faceIndex].MaterialName;
                        newFace.FaceData = faces[faceIndex].FaceData;

                        faces.Add(newFace);
                    }
                }

                // Flags the original face object as well as its clone, so adjacent-face handling
                // skips it.
                IsBooleanResult = true;

                // Adjacent faces queued earlier have their loops rewritten to use the split edge
                // pieces. When cleanMesh is set, their trimming curves are split too.
                foreach (int adjacent in newFaces)
                {
                    if (!faces[adjacent].IsBooleanResult)
                        faces[adjacent].ReplaceSplitEdges(splittedEdges, newEdges, cleanMesh);
                }

                // The parent's arrays are replaced together, so edge, face and vertex indices stay
                // consistent with each other.
                parent.Edges = newEdges.ToArray();
                parent.Faces = faces.ToArray();
                parent.Vertices = newVertices.ToArray();

                if (cleanMesh)
                    ClearTopologyFlags(parent.Vertices, parent.Edges, parent.Faces, parent.Inners, false);

                return booleanFailureType.Success;
            }

            /// <summary>
            /// Moves an edge's two end vertices from parent oldParent to newParent. A vertex where
            /// ReplaceParent does not succeed gets newParent appended instead. Both vertices must
            /// be Vertex instances, or the casts throw.
            /// </summary>
            private static void AddParentToVertices(List<Point3D> vertices, Edge edge, int oldParent, int newParent)
            {
                Vertex start = (Vertex)vertices[edge.StartPointIndex];
                if (!start.ReplaceParent(oldParent, newParent))
                {
                    int[] parents = start.Parents;
                    // Array.Resize on a null array creates a new one, so a vertex without parents
                    // ends up with exactly one.
                    Array.Resize(ref parents, (parents?.Length ?? 0) + 1);
                    parents[parents.Length - 1] = newParent;
                    start.Parents = parents;
                }

                Vertex end = (Vertex)vertices[edge.EndPointIndex];
                if (!end.ReplaceParent(oldParent, newParent))
                {
                    int[] parents = end.Parents;
                    Array.Resize(ref parents, (parents?.Length ?? 0) + 1);
                    parents[parents.Length - 1] = newParent;
                    end.Parents = parents;
                }
            }

            /// <summary>
            /// Rewrites every loop so a segment on a split edge is replaced by the split pieces,
            /// listed in traversal order. The new loop keeps the old loop's Sense. When
            /// updateTrimming is true, the matching trim curve in the first trimming contour is
            /// split as well.
            /// </summary>
            internal void ReplaceSplitEdges(Dictionary<int, List<int>> splittedEdges, List<Edge> edges, bool updateTrimming)
            {
                for (int i = 0; i < Loops.Length; i++)
                {
                    OrientedEdge[] loopSegments = Loops[i].Segments;
                    List<OrientedEdge> segments = new List<OrientedEdge>(loopSegments.Length);

                    for (int j = 0; j < loopSegments.Length; j++)
                    {
                        // Segments on edges that were not split are copied unchanged.
                        if (!splittedEdges.ContainsKey(loopSegments[j].CurveIndex))
                        {
                            segments.Add(loopSegments[j]);
                            continue;
                        }

                        List<int> splits = splittedEdges[loopSegments[j].CurveIndex];
                        bool replaced = false;

                        if (loopSegments[j].Sense)
                        {
                            // A forward segment is expanded unless the loop already holds the run,
                            // which is detected by finding the last piece splits.Count - 1 places
                            // ahead, wrapping around. For example, with 5 segments, j = 3 and 3
                            // pieces, the check looks at position (3 + 2) % 5 = 0.
                            int lastIndex = (j + (splits.Count - 1)) % loopSegments.Length;
                            if (loopSegments.Length < splits.Count || loopSegments[lastIndex].CurveIndex != splits[splits.Count - 1])
                            {
                                replaced = true;
                                for (int k = 0; k < splits.Count; k++)
                                    segments.Add(new OrientedEdge(splits[k], loopSegments[j].Sense));
                            }
                            else
                                segments.Add(loopSegments[j]);
                        }
                        else
                        {
                            // A reversed segment walks the pieces backwards, so the check looks
                            // splits.Count - 1 places behind it. For j = 0 the count is taken from
                            // the end of the loop, e.g. 5 segments and 3 pieces give 5 - 2 = 3. A
                            // negative position means the run is not there and the segment is
                            // expanded.
                            int firstIndex = j == 0 ? loopSegments.Length - (splits.Count - 1) : j - (splits.Count - 1);
                            if (firstIndex < 0 || loopSegments[firstIndex].CurveIndex != splits[splits.Count - 1])
                            {
                                replaced = true;
                                for (int k = splits.Count - 1; k >= 0; k--)
                                    segments.Add(new OrientedEdge(splits[k], loopSegments[j].Sense));
                            }
                            else
                                segments.Add(loopSegments[j]);
                        }

                        // Only ContourList[0] of the first parametric surface is searched. trim
                        // stays null and trimIndex -1 when no trim curve carries the original edge
                        // index.
                        if (updateTrimming && replaced)
                        {
                            bool resplit = false;
                            List<ICurve> trimCurves = Parametric[0].Trimming.ContourList[0].GetIndividualCurves().ToList();
                            TrimCurve trim = null;
                            int trimIndex = -1;

                            for (int k = 0; k < trimCurves.Count; k++)
                            {
                                if (trimCurves[k].EdgeIndex == loopSegments[j].CurveIndex)
                                {
                                    trim = (TrimCurve)trimCurves[k];
                                    trimIndex = k;
                                    break;
                                }
                            }

                            SplitTrimCurve(edges, splits, trimIndex, trimCurves, true, ref trim, ref resplit);

                            if (resplit)
                                Parametric[0].Trimming.ContourList[0] = new CompositeCurve(trimCurves);
                        }
                    }

                    // A new Loop is built from the rewritten segments rather than editing the old
                    // one's array.
                    Loops[i] = new Loop(segments.ToArray(), Loops[i].Sense);
                }
            }

            /// <summary>
            /// Builds an axis-aligned box around the NURBS control points of every edge used by
            /// this face's loops, with edges indexed by segment CurveIndex.
            /// </summary>
            public void GetLoopsControlBoundingBox(IList<Edge> edges, out Point3D min, out Point3D max)
            {
                // Starting from inverted extremes lets the first control box set both corners. A
                // face with no segments returns min above max.
                min = Point3D.MaxValue;
                max = Point3D.MinValue;

                foreach (Loop loop in Loops)
                {
                    foreach (OrientedEdge segment in loop.Segments)
                    {
                        // Each axis is widened independently, so the result is the union of the
                        // per-edge control boxes.
                        edges[segment.CurveIndex].Curve.GetNurbsForm().ControlBoundingBox(out Point3D boxMin, out Point3D boxMax);

                        if (boxMin.X < min.X) min.X = boxMin.X;
                        if (boxMax.X > max.X) max.X = boxMax.X;
                        if (boxMin.Y < min.Y) min.Y = boxMin.Y;
                        if (boxMax.Y > max.Y) max.Y = boxMax.Y;
                        if (boxMin.Z < min.Z) min.Z = boxMin.Z;
                        if (boxMax.Z > max.Z) max.Z = boxMax.Z;
                    }
                }
            }

            /// <summary>
            /// Initializes the mesh used to draw the face.
            /// </summary>
            public bool InitDrawTessellation()
            {
                // Releases any previous mesh before it is replaced; on the first call there is
                // nothing to dispose.
                drawTessellation?.Dispose();

                drawTessellation = BuildSimplifiedMesh();

                return drawTessellation != null;
            }
        }
    }
}
