/*
 * Private Brep helpers that cut, re-stitch and orient face boundaries during trimming.
 * ComputeSurfaceIntersection trims one surface against a re-oriented clone of another through
 * Surface.Boolean, with RemoveUBoundaryCurves as its filter, and gives new edge indices to the
 * resulting trim curves. ReconnectLoopAtEdge swaps an edge in a face loop for a new one, then uses
 * TrimEdgeToPoints, ExtendCurveEnds and AddProjectedTrimEdge to adjust or bridge the neighbouring
 * edges. All of these share index lists of edges and points, in which a null entry marks a removed
 * item, and each Vertex keeps a Parents array of edge indices that must stay in step with the
 * edges. ClassifyEdgeOrientation runs CheckEdgeNormalsOpposed, FindTrimmedParametricIndex and
 * DetermineEdgeOrientation in turn, and the last of these builds on ComputeLoopNormal and
 * FindOrientedEdgeInFace.
 */
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        #region Patterns
        /// <summary>
        /// Releases both end vertices of an edge that is being simplified away. An endpoint is
        /// processed only if it is not shared and its vertex has at most three parents. In that
        /// case it is nulled outright when it lies on an inner face; otherwise loopSign is removed
        /// from its parents, and it is nulled once no parents remain. Its index goes into
        /// verticesDeleted in both cases, even when the vertex itself survives.
        /// </summary>
        private static void ReleaseEdgeEndpoints(Entities.Brep.Edge edgeToSimplify, bool startPointOnInnerFace, bool startPointIsShared, bool endPointOnInnerFace, bool endPointIsShared, List<Point3D> vertices, int loopSign, List<int> verticesDeleted)
        {
            // The limit is written as 2 + 1, so a vertex whose Parents is {4, 7, 9} qualifies,
            // while one with four parents is kept untouched.
            if (!startPointIsShared && ((Vertex)vertices[edgeToSimplify.StartPointIndex]).Parents.Length <= 2 + 1)
            {
                if (startPointOnInnerFace)  // Current Edge of outer loop and Point of inner loop
                    vertices[edgeToSimplify.StartPointIndex] = null;
                else
                {
                    var v = (Vertex)vertices[edgeToSimplify.StartPointIndex];
                    v.RemoveParent(loopSign);
                    if (v.Parents == null || v.Parents.Length == 0)
                        vertices[edgeToSimplify.StartPointIndex] = null;
                }

                verticesDeleted.Add(edgeToSimplify.StartPointIndex);
            }

            // A closed edge has equal start and end indices; this check keeps that single vertex
            // from being released or listed twice.
            if (edgeToSimplify.EndPointIndex != edgeToSimplify.StartPointIndex && !endPointIsShared && ((Vertex)vertices[edgeToSimplify.EndPointIndex]).Parents.Length <= 2 + 1)
            {
                if (endPointOnInnerFace)     // Current Edge of outer loop and Point of inner loop
                    vertices[edgeToSimplify.EndPointIndex] = null;
                else
                {
                    var v = (Vertex)vertices[edgeToSimplify.EndPointIndex];
                    v.RemoveParent(loopSign);
                    if (v.Parents == null || v.Parents.Length == 0)
                        vertices[edgeToSimplify.EndPointIndex] = null;
                }

                verticesDeleted.Add(edgeToSimplify.EndPointIndex);
            }
        }

        /// <summary>
        /// Trims tabulatedSurf against a clone of surface and tags the new trim curves with fresh
        /// edge indices in edges, each mapped to faceParent. The original surface is never changed,
        /// only its clone. Returns the Boolean failure code, or Success.
        /// </summary>
        private static ssiFailureType ComputeSurfaceIntersection(Surface surface, Surface tabulatedSurf, double tol, bool positiveDir, bool adjacentToEdge, Dictionary<int, int> edges, int faceParent)
        {
            Surface s1clone = (Surface)surface.Clone();

            // Only closed or planar clones are re-oriented using a box that bounds a strip of
            // tabulatedSurf. All other clones are flipped in parametric orientation instead.
            if (s1clone.IsClosedU || s1clone.IsClosedV || s1clone.IsPlanar(tol, out _))
            {
                // A TabulatedSurface is sampled with IsocurveU across its V domain. Any other
                // surface is sampled with IsocurveV across its U domain.
                if (tabulatedSurf is TabulatedSurface)
                {
                    // Tabulated surface
                    ICurve iso;
                    if (adjacentToEdge == false)
                    {
                        // The strip runs between a boundary and a point one fifth of the domain
                        // inward. For DomainV [0, 10] with adjacentToEdge false, this iso lies at
                        // V = 8 and the boundary isocurve at V = 10. With adjacentToEdge true they
                        // lie at 2 and 0.
                        iso = tabulatedSurf.IsocurveU(tabulatedSurf.DomainV.High - tabulatedSurf.DomainV.Length / 5);
                    }
                    else
                    {
                        iso = tabulatedSurf.IsocurveU(tabulatedSurf.DomainV.Low + tabulatedSurf.DomainV.Length / 5);
                    }

                    NurbsCurve nc1 = adjacentToEdge == false ? tabulatedSurf.IsocurveU(tabulatedSurf.DomainV.High).GetNurbsForm() : tabulatedSurf.IsocurveU(tabulatedSurf.DomainV.Low).GetNurbsForm();

                    NurbsCurve nc2 = iso.GetNurbsForm();

                    // Each control-polygon box gives two corners. The box over those four corners
                    // encloses both isocurves.
                    nc1.ControlBoundingBox(out Point3D cornerOrig1, out Point3D cornerOpposite1);
                    nc2.ControlBoundingBox(out Point3D cornerOrig2, out Point3D cornerOpposite2);

                    List<Point3D> points = new List<Point3D>() { cornerOrig1, cornerOrig2, cornerOpposite1, cornerOpposite2 };

                    Utility.ComputeBoundingBox(points, out var cornerOrig, out var cornerOpposite);

                    // The clone is replaced by its re-oriented form for the box spanning the
                    // strip, so the intersection is set up for that end of tabulatedSurf.
                    s1clone = (Surface)s1clone.ReOriented(cornerOrig, cornerOpposite, tol);
                }
                else
                {
                    ICurve iso;
                    if (adjacentToEdge == false)
                    {
                        // Same construction as the tabulated branch, but with roles swapped: the
                        // iso is taken at a fifth of the U domain from the High or Low end.
                        iso = tabulatedSurf.IsocurveV(tabulatedSurf.DomainU.High - tabulatedSurf.DomainU.Length / 5);
                    }
                    else
                    {
                        iso = tabulatedSurf.IsocurveV(tabulatedSurf.DomainU.Low + tabulatedSurf.DomainU.Length / 5);
                    }

                    NurbsCurve nc1 = adjacentToEdge == false ? tabulatedSurf.IsocurveV(tabulatedSurf.DomainU.High).GetNurbsForm() : tabulatedSurf.IsocurveV(tabulatedSurf.DomainU.Low).GetNurbsForm();

                    NurbsCurve nc2 = iso.GetNurbsForm();

                    nc1.ControlBoundingBox(out Point3D cornerOrig1, out Point3D cornerOpposite1);
                    nc2.ControlBoundingBox(out Point3D cornerOrig2, out Point3D cornerOpposite2);

                    List<Point3D> points = new List<Point3D>() { cornerOrig1, cornerOrig2, cornerOpposite1, cornerOpposite2 };

                    Utility.ComputeBoundingBox(points, out var cornerOrig, out var cornerOpposite);

                    s1clone = s1clone.ReOriented(cornerOrig, cornerOpposite, tol);
                }
            }
            else
                s1clone.FlipParametricOrientation(0.25);

            List<Surface> s1Contour = new List<Surface>();
            List<Surface> s2Contour = new List<Surface>();

            List<Surface> list1 = new List<Surface>();
            list1.Add(tabulatedSurf);

            List<Surface> list2 = new List<Surface>();
            list2.Add(s1clone);

            // tabulatedSurf is the first operand, so its trimming receives the intersection
            // contours. RemoveUBoundaryCurves filters the curves that are added.
            ssiFailureType ft = Surface.Boolean(list1, list2, tol, positiveDir, false, true, false, s1Contour, s2Contour, RemoveUBoundaryCurves);

            // BoundaryProcessingFailed is accepted like Success. Any other failure untrims
            // tabulatedSurf first, so it is not left partly trimmed.
            if (ft != ssiFailureType.Success && ft != ssiFailureType.BoundaryProcessingFailed)
            {
                tabulatedSurf.Untrim();
                return ft;
            }

            // Only the first contour is examined. ToList makes a separate list, so removing short
            // curves from it only keeps them from getting an index; the surface's trimming is
            // unchanged.
            var contourList = tabulatedSurf.Trimming.ContourList[0].GetIndividualCurves().ToList();

            //remove small curves
            for (int i = contourList.Count - 1; i >= 0; i--)
            {
                // Iterating backwards keeps RemoveAt from shifting curves that have not yet been
                // checked.
                if (((TrimCurve)contourList[i]).Edge.Length() < tol)
                    contourList.RemoveAt(i);
            }

            for (int i = 0; i < contourList.Count; i++)
            {
                var tc = (TrimCurve)contourList[i];

                if (tc.EdgeIndex < 0)
                {
                    // A curve marked -1 always gets a new index. Any other negative index gets one
                    // only if the curve's midpoint lies on the re-oriented clone within tol.
                    if (tc.EdgeIndex == -1 || s1clone.ContainsPoint(tc.Edge.PointAt(tc.Edge.Domain.Mid), tol))
                    {
                        // edges must not be empty, because Max throws on an empty sequence. With
                        // keys {0, 1, 5}, the first curve gets 6. That key is then added, so the
                        // next curve gets 7.
                        var ed = edges.Keys.Max() + 1;
                        tc.EdgeIndex = ed;

                        if (!edges.ContainsKey(ed))
                            edges.Add(ed, faceParent);
                    }
                }
            }

            // Success is also returned when Boolean reported BoundaryProcessingFailed.
            return ssiFailureType.Success;
        }

        /// <summary>
        /// Filter callback for Surface.Boolean. tcs1 and tcs2 are parallel lists, so a curve is
        /// always removed from both at the same index. Only curves at or after
        /// nTotAlreadyProcessedAddedTrimCurves are examined. Returns true if any curve was removed.
        /// </summary>
        private static bool RemoveUBoundaryCurves(Surface surf1, Surface surf2, List<ICurve> tcs1, List<ICurve> tcs2, int nTotAlreadyProcessedAddedTrimCurves)
        {
            // Keeps only the newly added intersection curves that touch one of the U boundaries

            const double distPerc = 0.20;
            // The X of a trim curve point is its U parameter. For DomainU [0, 10], dist is 2: a
            // curve from U 3 to U 7 is dropped, while one starting at U 1.5 is kept.
            double dist = distPerc * surf1.DomainU.Length;

            bool atLeastOneRemove = false;

            // Scanning from the end means earlier indices stay valid after each RemoveAt.
            for (int i = tcs1.Count - 1; i >= nTotAlreadyProcessedAddedTrimCurves; i--)
            {
                double s = tcs1[i].StartPoint.X;
                double e = tcs1[i].EndPoint.X;

                if (Math.Abs(s - surf1.DomainU.Low) >= dist && Math.Abs(s - surf1.DomainU.High) >= dist && Math.Abs(e - surf1.DomainU.Low) >= dist && Math.Abs(e - surf1.DomainU.High) >= dist)
                {
                    tcs1.RemoveAt(i);
                    tcs2.RemoveAt(i);

                    atLeastOneRemove = true;
                }
            }

            return atLeastOneRemove;
        }

        /// <summary>
        /// For each loopEdges[j], scans the edges in parentsOfPoint whose Parents contain
        /// loopEdges[j] and whose orientation can be classified. pointAdjacentToIncLoops[j] starts
        /// from the first match, then is combined with later matches by AND or by OR, depending on
        /// andingLoops. Returns true when the flags disagree.
        /// </summary>
        private bool CombineFaceEdgeFlags(int[] loopEdges, int[] parentsOfPoint, Face[] bFaces, bool andingLoops, double tol, bool[] pointAdjacentToIncLoops)
        {
            bool areaAdjacentToEdgesAreInc = false;
            bool rippleInc = false;

            for (int j = 0; j < loopEdges.Length; j++)
            {
                bool firstAdj = false; ;
                for (int k = 0; k < parentsOfPoint.Length; k++)
                {
                    int parent = parentsOfPoint[k];

                    // Edges whose face normals are parallel, or which are not found on a trimmed
                    // surface, fail ClassifyEdgeOrientation and are ignored.
                    if (Edges[parent].Parents.Contains(loopEdges[j]) && ClassifyEdgeOrientation(parent, tol, out bool edgeAdjacentToIncLoops))
                    {
                        if (!firstAdj)
                        {
                            pointAdjacentToIncLoops[j] = edgeAdjacentToIncLoops;
                            firstAdj = true;
                        }
                        else
                        {
                            if (andingLoops)
                                pointAdjacentToIncLoops[j] &= edgeAdjacentToIncLoops;
                            else
                                pointAdjacentToIncLoops[j] |= edgeAdjacentToIncLoops;
                        }

                        // The reference flag is taken only when the match occurs at j == 0 and k
                        // == 0. Otherwise it stays false, and any true flag then counts as a
                        // disagreement.
                        if (j == 0 && k == 0)
                            areaAdjacentToEdgesAreInc = edgeAdjacentToIncLoops;
                        else if (areaAdjacentToEdgesAreInc != edgeAdjacentToIncLoops)
                            rippleInc = true;
                    }
                }
            }

            // In OR mode, more than one entry in loopEdges makes the result true even when every
            // flag agreed.
            if (!rippleInc && !andingLoops && loopEdges.Length > 1)
                rippleInc = true;

            return rippleInc;
        }

        /// <summary>
        /// Classifies edgeIndex by comparing the loops of its two faces. Returns false, with the
        /// flag false, when the face normals at the edge midpoint are parallel or when either face
        /// has no trimmed surface that carries the edge.
        /// </summary>
        private bool ClassifyEdgeOrientation(int edgeIndex, double tol, out bool loopsOfEdgeAreInc)
        {
            loopsOfEdgeAreInc = false;

            Edge edge = Edges[edgeIndex];

            if (!CheckEdgeNormalsOpposed(edge, tol, out bool reversed))
                return false;

            // When the edge tangent runs against the normals' cross product, the two parents swap
            // roles, so the edge's own face is always the one on the matching side.
            int edgeLoopParent = reversed ? edge.Parents[1] : edge.Parents[0];
            int neighEdgeLoopParent = reversed ? edge.Parents[0] : edge.Parents[1];

            // Shell 0 uses Faces; shell n uses Inners[n - 1]. The same lookup recurs throughout
            // this class.
            Face[] faces = edge.ShellIndex == 0 ? Faces : Inners[edge.ShellIndex - 1];

            int loopIndex = FindTrimmedParametricIndex(edgeIndex, faces[edgeLoopParent]);
            int neighbLoopIndex = FindTrimmedParametricIndex(edgeIndex, faces[neighEdgeLoopParent]);

            if (neighbLoopIndex == -1 || loopIndex == -1)
                return false;

            DetermineEdgeOrientation(edgeIndex, faces[edgeLoopParent], faces[neighEdgeLoopParent], loopIndex, neighbLoopIndex, out loopsOfEdgeAreInc);

            return true;
        }

        /// <summary>
        /// Dissolves face faceIndex into its neighbours. The first loop segment whose edge curve
        /// has a RelativePosition of at least 0 against edgeToRemove.Edge is kept. Every other
        /// segment, except the edge at index beginningContoursCount, is removed from its other
        /// face, nulled in contours and listed in edgesToDelete. Finally the face slot itself is
        /// nulled.
        /// </summary>
        private static void MergeFaceLoops(TrimCurve edgeToRemove, List<Face> faces, int faceIndex, List<Edge> contours, int beginningContoursCount, double tol, Dictionary<int, int> edges, List<int> edgesToDelete)
        {
            int edgeToKeep = -1;
            for (int l = 0; l < faces[faceIndex].Loops.Length; l++)
            {
                for (int m = 0; m < faces[faceIndex].Loops[l].Segments.Length; m++)
                {
                    bool equals = false;
                    if (edgeToKeep == -1 && Utility.RelativePosition(contours[faces[faceIndex].Loops[l].Segments[m].CurveIndex].Curve, edgeToRemove.Edge, out _) >= 0)
                    {
                        equals = true;
                        edgeToKeep = faces[faceIndex].Loops[l].Segments[m].CurveIndex;
                    }

                    if (!equals && faces[faceIndex].Loops[l].Segments[m].CurveIndex != beginningContoursCount)
                    {
                        // Each removed edge must have a parent other than faceIndex; First throws
                        // if it does not.
                        int parent = contours[faces[faceIndex].Loops[l].Segments[m].CurveIndex].Parents.First(f => f != faceIndex);
                        faces[parent].RemoveEdgeFromLoops(faces[faceIndex].Loops[l].Segments[m].CurveIndex);
                        contours[faces[faceIndex].Loops[l].Segments[m].CurveIndex] = null;
                        edgesToDelete.Add(faces[faceIndex].Loops[l].Segments[m].CurveIndex);
                    }
                }
            }

            // The kept edge then belongs only to the other face, and edges maps the trim curve's
            // EdgeIndex to that face.
            if (edgeToKeep != -1)
            {
                int parentToKeep = contours[edgeToKeep].Parents.First(o => o != faceIndex);
                contours[edgeToKeep].Parents = new int[] { parentToKeep };
                edges[edgeToRemove.EdgeIndex] = parentToKeep;
            }

            faces[faceIndex] = null;
        }

        /// <summary>
        /// Returns the surfaces and face indices on either side of edge, or false with empty arrays
        /// and -1 indices for a seam edge whose two parents are the same face.
        /// </summary>
        private bool TryGetAdjacentSurfaces(Edge edge, out Surface[] surfaces1, out Surface[] surfaces2, out int faceIndex1, out int faceIndex2)
        {
            if (edge.Parents[0] == edge.Parents[1])
            {
                surfaces1 = new Surface[0];
                surfaces2 = new Surface[0];
                faceIndex1 = -1;
                faceIndex2 = -1;
                return false;
            }

            Face[] faces = edge.ShellIndex == 0 ? Faces : Inners[edge.ShellIndex - 1];

            // If either face lacks surfaces, the whole Brep is rebuilt first, so the Parametric
            // arrays read below are present.
            if (faces[edge.Parents[0]].Parametric == null || faces[edge.Parents[1]].Parametric == null)
                Rebuild(0, true);

            Face face1 = (Face)faces[edge.Parents[0]].Clone();
            Face face2 = (Face)faces[edge.Parents[1]].Clone();

            // The faces are cloned and every surface is cloned as well, so the returned arrays
            // hold Clone results rather than the faces' own surface objects.
            CopyParametricSurfaces(faces[edge.Parents[0]], face1);
            CopyParametricSurfaces(faces[edge.Parents[1]], face2);

            surfaces1 = face1.Parametric;
            surfaces2 = face2.Parametric;
            faceIndex1 = edge.Parents[0];
            faceIndex2 = edge.Parents[1];

            return true;
        }

        /// <summary>
        /// Gives target a new array of per-surface clones of source and copies its needRebuild
        /// flag. Nothing happens when source has no surfaces.
        /// </summary>
        private static void CopyParametricSurfaces(Face source, Face target)
        {
            if (source.Parametric == null)
                return;

            target.SetParametric(new Surface[source.Parametric.Length]);

            for (int i = 0; i < source.Parametric.Length; i++)
                target.Parametric[i] = (Surface)source.Parametric[i].Clone();

            target.needRebuild = source.needRebuild;
        }

        /// <summary>
        /// Finds the trim curve next to edgeIndex at vertexIndex and returns it only if the two
        /// meet at an angle. It returns null when their tangents are parallel within angularTol,
        /// and also when the edge is not found. Only the first trim curve carrying edgeIndex is
        /// tested.
        /// </summary>
        private TrimCurve FindAdjacentTrimCurve(int vertexIndex, int edgeIndex, int shellIndex, int faceIndex, IList<Surface> surfaces, bool flipped, double angularTol)
        {
            Loop[] loops = shellIndex == 0 ? Faces[faceIndex].Loops : Inners[shellIndex - 1][faceIndex].Loops;

            foreach (Loop loop in loops)
            {
                for (int j = 0; j < loop.Segments.Length; j++)
                {
                    if (loop.Segments[j].CurveIndex != edgeIndex)
                        continue;

                    // backward tells whether the neighbour is the previous trim curve rather than
                    // the next. Example: the edge starts at vertexIndex, the segment's Sense
                    // equals the loop's Sense, and flipped is false. Then the inner comparison is
                    // true and backward is true.
                    bool backward = (Edges[edgeIndex].StartPointIndex == vertexIndex) == ((loop.Segments[j].Sense == loop.Sense) == !flipped);

                    foreach (Surface surface in surfaces)
                    {
                        foreach (ICurve contour in surface.Trimming.ContourList)
                        {
                            ICurve[] curves = contour.GetIndividualCurves();

                            for (int i = 0; i < curves.Length; i++)
                            {
                                TrimCurve current = (TrimCurve)curves[i];

                                if (current.EdgeIndex != edgeIndex)
                                    continue;

                                // The double modulo wraps the index in both directions. For 5
                                // curves with i = 0 and backward true, ((-1 % 5) + 5) % 5 gives 4.
                                int adjacentIndex = ((backward ? i - 1 : i + 1) % curves.Length + curves.Length) % curves.Length;
                                TrimCurve adjacent = (TrimCurve)curves[adjacentIndex];

                                // The tangents are taken at the shared end: the start of the
                                // current curve and the end of the previous one, or the end of the
                                // current curve and the start of the next.
                                double currentParam = backward ? current.Edge.Domain.Low : current.Edge.Domain.High;
                                double adjacentParam = backward ? adjacent.Edge.Domain.High : adjacent.Edge.Domain.Low;

                                Vector3D currentTangent = current.Edge.TangentAt(currentParam);
                                Vector3D adjacentTangent = adjacent.Edge.TangentAt(adjacentParam);

                                currentTangent.Normalize();
                                adjacentTangent.Normalize();

                                return Vector3D.AreParallel(currentTangent, adjacentTangent, angularTol) ? null : adjacent;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the segment that refers to edgeToReplaceIndex in a loop of face faceIndex with
        /// newEdgeIndex. If the loop has other segments, the previous edge (curveA) and the next
        /// edge (curveB) are trimmed to the new edge's endpoints. When trimming fails, a bridging
        /// edge is added instead. Neighbours that become degenerate are removed. Returns false if
        /// no loop of the face uses edgeToReplaceIndex.
        /// </summary>
        private static bool ReconnectLoopAtEdge(List<Face> bFaces, int faceIndex, int edgeToReplaceIndex, int newEdgeIndex, double tol, List<Edge> edges, List<Point3D> points, List<int> fixedEdges, List<int> edgesToDelete, List<Tuple<int, int>> faceEdgesCandidatesForSimplification)
        {
            Loop[] loops = bFaces[faceIndex].Loops;
            Edge newEdge = edges[newEdgeIndex];
            bool newEdgeIsClosed = newEdge.EndPointIndex == newEdge.StartPointIndex;

            for (int l = 0; l < loops.Length; l++)
            {
                OrientedEdge[] segments = loops[l].Segments;
                bool loopreversed = loops[l].Sense;

                for (int seg = 0; seg < segments.Length; seg++)
                {
                    if (segments[seg].CurveIndex != edgeToReplaceIndex)
                        continue;

                    // Previous and next indices wrap around the loop, so for segment 0 the
                    // previous one is the last segment.
                    int idOppositeSegment = seg == 0 ? segments.Length - 1 : seg - 1;
                    int idNextSegment = seg == segments.Length - 1 ? 0 : seg + 1;

                    if (segments.Length > 1)
                    {
                        // With loop Sense true, the new edge's end vertex becomes pointToDelete
                        // and its start vertex pointToKeep; with Sense false, the roles swap.
                        int pointToDelete = loopreversed ? newEdge.EndPointIndex : newEdge.StartPointIndex;
                        int pointToKeep = loopreversed ? newEdge.StartPointIndex : newEdge.EndPointIndex;

                        OrientedEdge oppositeSegment = segments[idOppositeSegment];
                        OrientedEdge nextSegment = segments[idNextSegment];

                        int curveA = oppositeSegment.CurveIndex;
                        int curveB = nextSegment.CurveIndex;

                        // In a two-segment loop, previous and next are the same edge. Unless the
                        // new edge is closed, that one edge is simply trimmed to run between the
                        // two points, in the direction given by nextSegment.Sense.
                        if (curveA == curveB && !newEdgeIsClosed)
                        {
                            // A null fixedEdges means no edge is protected from trimming.
                            if (fixedEdges == null || !fixedEdges.Contains(curveA))
                            {
                                if (nextSegment.Sense)
                                    edges[curveA] = TrimEdgeToPoints(edges, points, curveA, pointToKeep, pointToDelete);
                                else
                                    edges[curveA] = TrimEdgeToPoints(edges, points, curveA, pointToDelete, pointToKeep);
                            }
                        }
                        else
                        {
                            int newPointVertexA = -1, newPointVertexB = -1;

                            if (fixedEdges == null || !fixedEdges.Contains(curveA))
                            {
                                ICurve curveC = edges[curveA].Curve;
                                Edge updatedEdge;

                                if (oppositeSegment.Sense)
                                {
                                    // A forward previous segment keeps its start and is cut to end
                                    // at pointToDelete. A reversed one starts at pointToDelete and
                                    // keeps its end.
                                    updatedEdge = TrimEdgeToPoints(edges, points, curveA, edges[curveA].StartPointIndex, pointToDelete);

                                    if (updatedEdge == null)
                                    {
                                        Point3D point = points[pointToDelete];
                                        Point3D prevPoint = curveC.EndPoint;
                                        // The inversion tolerance is 1e-5 of the curve length; for
                                        // a length of 200 it is 0.002.
                                        double prevParam = curveC.Length() * 0.00001;

                                        // If the previous edge cannot be trimmed to the point, a
                                        // new edge is added from its current end to pointToDelete,
                                        // drawn as a straight line in the UV space of the face's
                                        // first surface.
                                        newPointVertexA = AddProjectedTrimEdge(bFaces[faceIndex].Parametric[0], edges, edgesToDelete, prevParam, tol,
                                                                               prevPoint, point, edges[curveA].EndPointIndex, pointToDelete);
                                    }
                                }
                                else
                                {
                                    updatedEdge = TrimEdgeToPoints(edges, points, curveA, pointToDelete, edges[curveA].EndPointIndex);

                                    if (updatedEdge == null)
                                    {
                                        Point3D point = points[pointToDelete];
                                        Point3D prevPoint = curveC.StartPoint;
                                        double prevParam = curveC.Length() * 0.00001;

                                        newPointVertexA = AddProjectedTrimEdge(bFaces[faceIndex].Parametric[0], edges, edgesToDelete, prevParam, tol,
                                                                               prevPoint, point, edges[curveA].StartPointIndex, pointToDelete);
                                    }
                                }

                                if (updatedEdge != null)
                                {
                                    edges[curveA] = updatedEdge;

                                    // Appends curveA to the vertex's parents only if it is
                                    // missing, so no duplicates appear.
                                    int[] parents = ((Vertex)points[pointToDelete]).Parents;
                                    if (!parents.Contains(curveA))
                                    {
                                        Array.Resize(ref parents, parents.Length + 1);
                                        parents[parents.Length - 1] = curveA;
                                        ((Vertex)points[pointToDelete]).Parents = parents;
                                    }
                                }
                                else
                                {
                                    // The bridging edge is given this face as its first parent.
                                    edges[newPointVertexA].Parents = new int[2];
                                    edges[newPointVertexA].Parents[0] = faceIndex;

                                    // Every face of each other edge at the bridging edge's start
                                    // vertex is paired with the bridging edge as a candidate for
                                    // later simplification, skipping pairs already listed.
                                    foreach (int parentEdge in ((Vertex)points[edges[newPointVertexA].StartPointIndex]).Parents)
                                    {
                                        if (parentEdge != newEdgeIndex && parentEdge != edgeToReplaceIndex)
                                        {
                                            for (int k = 0; k < edges[parentEdge].Parents.Length; k++)
                                            {
                                                var candidate = new Tuple<int, int>(edges[parentEdge].Parents[k], newPointVertexA);

                                                if (!faceEdgesCandidatesForSimplification.Exists(o => o.Item1 == candidate.Item1 && o.Item2 == candidate.Item2))
                                                    faceEdgesCandidatesForSimplification.Add(candidate);
                                            }
                                        }
                                    }
                                }
                            }

                            if (fixedEdges == null || !fixedEdges.Contains(curveB))
                            {
                                ICurve curveC = edges[curveB].Curve;
                                Edge updatedEdge;

                                // A forward next segment is cut to start at pointToKeep and keeps
                                // its end; a reversed one keeps its start and ends at pointToKeep.
                                if (nextSegment.Sense)
                                {
                                    updatedEdge = TrimEdgeToPoints(edges, points, curveB, pointToKeep, edges[curveB].EndPointIndex);

                                    if (updatedEdge == null)
                                    {
                                        Point3D point = points[pointToKeep];
                                        Point3D prevPoint = curveC.StartPoint;
                                        double prevParam = curveC.Length() * 0.00001;

                                        newPointVertexB = AddProjectedTrimEdge(bFaces[faceIndex].Parametric[0], edges, edgesToDelete, prevParam, tol,
                                                                               point, prevPoint, pointToKeep, edges[curveB].StartPointIndex);
                                    }
                                }
                                else
                                {
                                    updatedEdge = TrimEdgeToPoints(edges, points, curveB, edges[curveB].StartPointIndex, pointToKeep);

                                    if (updatedEdge == null)
                                    {
                                        Point3D point = points[pointToKeep];
                                        Point3D prevPoint = curveC.EndPoint;
                                        double prevParam = curveC.Length() * 0.00001;

                                        newPointVertexB = AddProjectedTrimEdge(bFaces[faceIndex].Parametric[0], edges, edgesToDelete, prevParam, tol,
                                                                               point, prevPoint, pointToKeep, edges[curveB].EndPointIndex);
                                    }
                                }

                                if (updatedEdge != null)
                                {
                                    edges[curveB] = updatedEdge;

                                    int[] parents = ((Vertex)points[pointToKeep]).Parents;
                                    if (!parents.Contains(curveB))
                                    {
                                        Array.Resize(ref parents, parents.Length + 1);
                                        parents[parents.Length - 1] = curveB;
                                        ((Vertex)points[pointToKeep]).Parents = parents;
                                    }
                                }
                                else
                                {
                                    edges[newPointVertexB].Parents = new int[2];
                                    edges[newPointVertexB].Parents[0] = faceIndex;

                                    // Mirrors the candidate collection for curveA, using the
                                    // bridging edge's end vertex.
                                    foreach (int parentEdge in ((Vertex)points[edges[newPointVertexB].EndPointIndex]).Parents)
                                    {
                                        if (parentEdge != newEdgeIndex && parentEdge != edgeToReplaceIndex)
                                        {
                                            for (int k = 0; k < edges[parentEdge].Parents.Length; k++)
                                            {
                                                var candidate = new Tuple<int, int>(edges[parentEdge].Parents[k], newPointVertexB);

                                                if (!faceEdgesCandidatesForSimplification.Exists(o => o.Item1 == candidate.Item1 && o.Item2 == candidate.Item2))
                                                    faceEdgesCandidatesForSimplification.Add(candidate);
                                            }
                                        }
                                    }
                                }
                            }

                            // The new segment's Sense is the negation of the loop's Sense.
                            segments[seg] = new OrientedEdge(newEdgeIndex, !loopreversed);

                            // Neighbours shorter than CosineTolerance are removed entirely. They
                            // are detached from both vertices and from every face loop, nulled,
                            // and listed once in edgesToDelete.
                            if (edges[curveA].Curve.Length() < Utility.CosineTolerance)
                            {
                                ((Vertex)points[edges[curveA].StartPointIndex]).RemoveParent(curveA);
                                ((Vertex)points[edges[curveA].EndPointIndex]).RemoveParent(curveA);

                                foreach (int parentIndex in edges[curveA].Parents)
                                    bFaces[parentIndex].RemoveEdgeFromLoops(curveA);

                                edges[curveA].Parents = null;
                                edges[curveA] = null;

                                if (!edgesToDelete.Contains(curveA))
                                    edgesToDelete.Add(curveA);
                            }

                            if (edges[curveB].Curve.Length() < Utility.CosineTolerance)
                            {
                                ((Vertex)points[edges[curveB].StartPointIndex]).RemoveParent(curveB);
                                ((Vertex)points[edges[curveB].EndPointIndex]).RemoveParent(curveB);

                                foreach (int parentIndex in edges[curveB].Parents)
                                    bFaces[parentIndex].RemoveEdgeFromLoops(curveB);

                                edges[curveB].Parents = null;
                                edges[curveB] = null;

                                if (!edgesToDelete.Contains(curveB))
                                    edgesToDelete.Add(curveB);
                            }

                            // A bridging edge changes the face boundary, so the face is flagged
                            // for rebuild.
                            if (newPointVertexA != -1 || newPointVertexB != -1)
                                bFaces[faceIndex].needRebuild = true;

                            return true;
                        }
                    }

                    // A single-segment loop, or a two-segment loop closed by the new edge, only
                    // needs the segment replaced.
                    segments[seg] = new OrientedEdge(newEdgeIndex, !loopreversed);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Inverts both points onto parentSurface, joins the UV results with a 2D line and lifts
        /// that line back to 3D. For linearTolerance 0.01, the lift tolerance is 0.001. The result
        /// becomes an edge from indexA to indexB, and its index comes from AddOrReuseEdge.
        /// </summary>
        private static int AddProjectedTrimEdge(Surface parentSurface, List<Edge> edges, List<int> deletedEdges, double distanceTolerance, double linearTolerance, Point3D pointA, Point3D pointB, int indexA, int indexB)
        {
            parentSurface.PointInversion(pointA, distanceTolerance, out Point2D point2DA);
            parentSurface.PointInversion(pointB, distanceTolerance, out Point2D point2DB);

            var projectedLine2D = new Line(point2DA.X, point2DA.Y, point2DB.X, point2DB.Y);

            TrimCurve mergeCurveOnNonTrimmedSurface = projectedLine2D.GetNurbsForm().GetTrimCurve();

            var lifted = parentSurface.LiftCurve(mergeCurveOnNonTrimmedSurface, linearTolerance / (double)10);

            Brep.Edge unitedEdge = new Edge(lifted, indexA, indexB);
            return AddOrReuseEdge(unitedEdge, edges, deletedEdges);
        }

        /// <summary>
        /// Returns a trimmed or extended clone of edges[curveA] that runs from newStartPointIndex
        /// to newEndPointIndex, updating vertex parents to match. Returns null when either point
        /// lies off the curve, and returns the original edge when no sub-curve can be made. An edge
        /// already marked Visited is returned as it is, so each edge is reshaped at most once.
        /// </summary>
        private static Edge TrimEdgeToPoints(List<Edge> edges, List<Point3D> points, int curveA, int newStartPointIndex, int newEndPointIndex)
        {
            Edge orig = edges[curveA];

            if (orig.Visited)
                return orig;

            Point3D pt1 = points[newStartPointIndex]; // Start point
            Point3D pt2 = points[newEndPointIndex]; // End point;

            Edge clonedEdge = (Edge)orig.Clone();

            // Arcs and elliptical arcs are enlarged before projection, so points just past their
            // ends can still project onto them.
            if (clonedEdge.Curve is Arc)
                Utility.EnlargeArc((Arc)clonedEdge.Curve);
            else if (clonedEdge.Curve is EllipticalArc)
                Utility.EnlargeArc((EllipticalArc)clonedEdge.Curve);

            // paramI comes from the target end point and paramF from the target start point.
            clonedEdge.Curve.Project(pt2, out double paramI);
            clonedEdge.Curve.Project(pt1, out double paramF);

            if (clonedEdge.Curve is Circle || clonedEdge.Curve is Ellipse)
            {
                // Parameters slightly past a full turn are wrapped back. For example, 6.4 exceeds
                // 2π + 1e-5 and becomes about 0.1168.
                paramI = paramI > 2 * Math.PI + 1e-5 ? paramI - 2 * Math.PI : paramI;
                paramF = paramF > 2 * Math.PI + 1e-5 ? paramF - 2 * Math.PI : paramF;
            }

            bool invert = paramI < paramF;

            // The fit tolerance is 1e-5 of the length and is compared squared; for a length of 50
            // it is 5e-4.
            double parametricTolerance = clonedEdge.Curve.Length() * 1e-5;
            // As named, paramFIncluded records whether paramI lies in the domain within 1e-5, and
            // paramIIncluded records the same for paramF.
            bool paramFIncluded = clonedEdge.Curve.Domain.Includes(paramI, 1.0e-5);
            bool paramIIncluded = clonedEdge.Curve.Domain.Includes(paramF, 1.0e-5);

            if (Point3D.DistanceSquared(clonedEdge.Curve.PointAt(paramI), pt2) > parametricTolerance * parametricTolerance || Point3D.DistanceSquared(clonedEdge.Curve.PointAt(paramF), pt1) > parametricTolerance * parametricTolerance)
                return null;

            // After the swap paramF is the lower parameter, so the sub-curve always runs forward
            // along the curve.
            if (invert)
            {
                Point3D swap1 = pt2;
                pt2 = pt1;
                pt1 = swap1;

                double swap2 = paramI;
                paramI = paramF;
                paramF = swap2;
            }

            ICurve newCurve;
            // If either parameter falls outside the domain, generic curves are extended by
            // ExtendCurveEnds and all other curves are trimmed by Utility.TrimCurveAt.
            if (!(paramIIncluded && paramFIncluded))
            {
                if (clonedEdge.Curve is Curve)
                    newCurve = ExtendCurveEnds(clonedEdge, pt1, pt2, paramIIncluded, paramFIncluded, ref paramF, ref paramI);
                else
                    newCurve = Utility.TrimCurveAt(clonedEdge.Curve, pt1, pt2);
            }
            else
            {
                double startParamExtended = clonedEdge.Curve.Domain.t0;
                double endParamExtended = clonedEdge.Curve.Domain.t1;

                double tol = 1.0e-5;

                double localParamTol = tol;

                // Parameters within 1e-5 of a domain end snap to it. With domain [0, 1], a paramF
                // of 0.000004 becomes 0.
                if (startParamExtended - localParamTol <= paramF && paramF <= startParamExtended + localParamTol)
                    paramF = clonedEdge.Curve.Domain.t0;

                if (endParamExtended - localParamTol <= paramI && paramI <= endParamExtended + localParamTol)
                    paramI = clonedEdge.Curve.Domain.t1;

                clonedEdge.Curve.SubCurve(paramF, paramI, out newCurve);
            }

            if (newCurve == null)
            {
                // A failed sub-curve whose span is below CosineTolerance becomes a straight line
                // between the two parameter points.
                if (Math.Abs(paramF - paramI) < Utility.CosineTolerance)
                {
                    clonedEdge.Curve = new Line(clonedEdge.Curve.PointAt(paramF), clonedEdge.Curve.PointAt(paramI));
                    return clonedEdge;
                }

                // The original edge comes back unmarked, so a later call may try again.
                return orig;
            }

            clonedEdge.Curve = newCurve;

            // The old end vertex loses curveA and is nulled once it has no parents left; the new
            // end vertex gains curveA if it is missing.
            if (clonedEdge.EndPointIndex != newEndPointIndex)
            {
                if (points[clonedEdge.EndPointIndex] != null)
                {
                    ((Vertex)points[clonedEdge.EndPointIndex]).RemoveParent(curveA);
                    if (((Vertex)points[clonedEdge.EndPointIndex]).Parents.Length == 0)
                        points[clonedEdge.EndPointIndex] = null;
                }

                int[] parents = ((Vertex)points[newEndPointIndex]).Parents;
                if (!parents.Contains(curveA))
                {
                    Array.Resize(ref parents, parents.Length + 1);
                    parents[parents.Length - 1] = curveA;
                    ((Vertex)points[newEndPointIndex]).Parents = parents;
                }

                clonedEdge.EndPointIndex = newEndPointIndex;
            }

            if (clonedEdge.StartPointIndex != newStartPointIndex)
            {
                if (points[clonedEdge.StartPointIndex] != null)
                {
                    ((Vertex)points[clonedEdge.StartPointIndex]).RemoveParent(curveA);
                    if (((Vertex)points[clonedEdge.StartPointIndex]).Parents.Length == 0)
                        points[clonedEdge.StartPointIndex] = null;
                }

                int[] parents = ((Vertex)points[newStartPointIndex]).Parents;
                if (!parents.Contains(curveA))
                {
                    Array.Resize(ref parents, parents.Length + 1);
                    parents[parents.Length - 1] = curveA;
                    ((Vertex)points[newStartPointIndex]).Parents = parents;
                }

                clonedEdge.StartPointIndex = newStartPointIndex;
            }

            // Visited makes later calls on the stored edge return it unchanged. The trim curve's
            // EdgeIndex is carried over from the original.
            clonedEdge.Visited = true;
            clonedEdge.Curve.EdgeIndex = orig.Curve.EdgeIndex;

            return clonedEdge;
        }

        /// <summary>
        /// Builds the new curve when a projected parameter falls outside the domain. The in-domain
        /// part is kept through SubCurve, or the whole curve is cloned if SubCurve gives nothing,
        /// and the result is then extended to pt2, to pt1, or to both points. paramF and paramI
        /// come back snapped to the domain ends when within 1e-5.
        /// </summary>
        private static ICurve ExtendCurveEnds(Brep.Edge edge, Point3D pt1, Point3D pt2, bool paramIIncluded, bool paramFIncluded, ref double paramF, ref double paramI)
        {
            ICurve newCurve;

            double startParamExtended = edge.Curve.Domain.t0;
            double endParamExtended = edge.Curve.Domain.t1;

            double tol = 1.0e-5;

            double localTol = tol;
            double localParamTol = localTol;

            if (startParamExtended - localParamTol <= paramF && paramF <= startParamExtended + localParamTol)
                paramF = edge.Curve.Domain.t0;

            if (endParamExtended - localParamTol <= paramI && paramI <= endParamExtended + localParamTol)
                paramI = edge.Curve.Domain.t1;

            // paramIIncluded is true when paramF lies inside the domain, so only the pt2 side is
            // extended.
            if (paramIIncluded)
            {
                edge.Curve.SubCurve(paramF, paramI, out newCurve);

                if (newCurve != null)
                    ((Curve)newCurve).ExtendBy(pt2, true);
                else
                {
                    newCurve = edge.Curve.Clone() as Curve;
                    ((Curve)newCurve).ExtendBy(pt2, true);
                }
            }
            else if (paramFIncluded)
            {
                edge.Curve.SubCurve(paramF, paramI, out newCurve);

                if (newCurve != null)
                    ((Curve)newCurve).ExtendBy(pt1, false);
                else
                {
                    newCurve = edge.Curve.Clone() as Curve;
                    ((Curve)newCurve).ExtendBy(pt1, false);
                }
            }
            else
            {
                // The two points are out of the curve domain
                newCurve = edge.Curve.Clone() as Curve;
                ((Curve)newCurve).ExtendBy(pt2, true);
                ((Curve)newCurve).ExtendBy(pt1, false);
            }

            return newCurve;
        }

        /// <summary>
        /// Returns the index of the first surface in face.Parametric whose trimming has a curve
        /// that corresponds to edgeIndex, or -1 if none does.
        /// </summary>
        private int FindTrimmedParametricIndex(int edgeIndex, Face face)
        {
            int output = -1;

            for (int i = 0; i < face.Parametric.Length; i++)
            {
                if (Surface.DoesTrimCurveCorrespondsToTrimmedSurfaceEdge(edgeIndex, face.Parametric[i], 0, out _))
                {
                    output = i;
                    break;
                }
            }

            return output;
        }

        /// <summary>
        /// Projects the edge midpoint onto the first surface of each parent face and takes the
        /// surface normals there. It returns false when their cross product is zero, as with
        /// tangent faces. Otherwise reversed is true when the edge tangent points against that
        /// cross product.
        /// </summary>
        private bool CheckEdgeNormalsOpposed(Edge edge, double tol, out bool reversed)
        {
            reversed = false;

            Face[] faces = edge.ShellIndex == 0 ? Faces : Inners[edge.ShellIndex - 1];

            ICurve curve = edge.Curve;
            Point3D midPoint = curve.PointAt(edge.Curve.Domain.Mid);

            Surface surface1 = faces[edge.Parents[0]].Parametric[0];
            surface1.Project(midPoint, tol, out Point2D uv1);

            Surface surface2 = faces[edge.Parents[1]].Parametric[0];
            surface2.Project(midPoint, tol, out Point2D uv2);

            Vector3D normal1 = surface1.Normal(uv1);
            Vector3D normal2 = surface2.Normal(uv2);

            edge.Curve.Project(midPoint, out double t);
            Vector3D tangent = edge.Curve.TangentAt(t);

            Vector3D cross = Vector3D.Cross(normal1, normal2);

            if (cross.IsZero)
                return false;

            tangent.Normalize();
            cross.Normalize();

            reversed = Vector3D.AreOpposite(tangent, cross);

            return true;
        }

        /// <summary>
        /// Builds, for each of the two faces, the in-surface vector perpendicular to the edge, and
        /// sets loopsOpposed from the first face's vector against the second face's normal. Throws
        /// an EyeshotException with a localized message naming edgeIndex when the edge is missing
        /// from a loop of either face; otherwise returns true.
        /// </summary>
        private bool DetermineEdgeOrientation(int edgeIndex, Entities.Brep.Face edgeFace, Entities.Brep.Face oppFace, int edgeInnerIndex, int oppInnerLoop, out bool loopsOpposed)
        {
            if (!ComputeLoopNormal(edgeFace, edgeInnerIndex, edgeIndex, out Vector3D v1, out Vector3D n1))
                throw new EyeshotException(string.Format(StringLookup.GetString(1159800490), edgeIndex.ToString()));

            if (!ComputeLoopNormal(oppFace, oppInnerLoop, edgeIndex, out Vector3D v2, out Vector3D n2))
                throw new EyeshotException(string.Format(StringLookup.GetString(1159800559), edgeIndex.ToString()));

            loopsOpposed = IsOpposed(v1, n2);

            return true;
        }

        /// <summary>
        /// Projects the edge midpoint onto face.Parametric[loopIndex] and returns that surface's
        /// normal in loopSense. tanNorm is the normalized cross product of the normal and the
        /// midpoint tangent. The tangent is negated when the loop's Sense differs from the
        /// segment's Sense; for example, loop Sense true and segment Sense false gives a factor of
        /// -1.
        /// </summary>
        private bool ComputeLoopNormal(Entities.Brep.Face face, int loopIndex, int edgeIndex, out Vector3D tanNorm, out Vector3D loopSense)
        {
            if (!FindOrientedEdgeInFace(face, edgeIndex, out Brep.OrientedEdge orient, out Loop loop))
            {
                tanNorm = null;
                loopSense = null;
                return false;
            }

            ICurve edge = Edges[edgeIndex].Curve;

            loopSense = null;
            tanNorm = null;

            Point3D p1 = edge.PointAt(edge.Domain.Mid);
            Surface neigh = face.Parametric[loopIndex];

            neigh.Project(p1, out Point2D projected);

            loopSense = neigh.Normal(projected);
            tanNorm = Vector3D.Cross(loopSense, edge.TangentAt(edge.Domain.Mid) * ((loop.Sense ^ orient.Sense) ? -1 : 1));
            tanNorm.Normalize();

            return tanNorm != null & loopSense != null;
        }

        /// <summary>
        /// Returns the first segment that uses edgeIndex, searching loops in order, together with
        /// its loop. On failure the segment is default and the loop is null.
        /// </summary>
        private bool FindOrientedEdgeInFace(Entities.Brep.Face face, int edgeIndex, out OrientedEdge orient, out Loop loop)
        {
            orient = default;
            loop = null;

            for (int i = 0; i < face.Loops.Length; i++)
            {
                loop = face.Loops[i];
                for (int j = 0; j < loop.Segments.Length; j++)
                {
                    if (loop.Segments[j].CurveIndex == edgeIndex)
                    {
                        orient = loop.Segments[j];
                        return true;
                    }
                }
            }

            loop = null;
            return false;
        }
        #endregion
    }
}
