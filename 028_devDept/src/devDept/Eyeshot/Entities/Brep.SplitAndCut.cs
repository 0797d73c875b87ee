/*
 * Edits the topology of a boundary-represented solid in three ways: it joins pairs of edges that
 * meet at a removable vertex, rebuilds split edges and trim curves when faces are divided, and
 * cuts or splits the solid by a plane or surface. The public SplitBy methods clone the solid twice
 * and call CutBy with opposite orientations. CutBy works on the instance it is called on and hands
 * the cut to aeia. The private helpers share edgeMap (old to new edge indices), vertexMap, and the
 * Visited and SplitStatus flags on edges and faces, which ResetTopologyFlags returns to their
 * unassigned state. New edges pass through AddOrFindEdge, so repeated requests for an equal edge
 * return one index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;


namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Represents a Boundary Representation or Brep. A <c>singly</c> connected set of <c>faces</c> that completely covers the boundary of a finite part of three-space is known as the <c>b</c>oundary <c>rep</c>resentation of that part.<br />
    /// Example 1: <br />
    /// <code source="Examples.cs.vb" lang="cs" region="Entities.Brep.Constructor" title="[C#] Create a brep from its faces and edges" />
    /// [C#]<br />
    /// Example 2: <br />
    /// <code source="Examples.cs.vb" lang="cs" region="Entities.Brep.Constructor.Simple" title="[C#] Create a brep from its faces and edges" />
    /// [C#]<br />
    /// </summary>
    public partial class Brep : Entity, IFace, ISelectionModeHost, IFaceSelectable
    {
        /// <summary>
        /// At each vertex that IsMergeable accepts, joins its two parent edges into one edge with a
        /// rebuilt curve, then drops the removed edges from the loops of every face that uses a
        /// survivor. Returns the number of merges, or -1 when a closed elliptical result does not
        /// start at its vertex. With compact set, the topology is compacted using that count and
        /// the entity is marked for regeneration.
        /// </summary>
        private int MergeEdgesAtVertices(bool compact)
        {
            // mergedInto[i] holds the index of the edge that absorbed edge i, or -1 while i is
            // still its own edge. The chains this forms let later vertices find the current
            // survivor of an edge that was already merged away.
            int[] mergedInto = new int[_edges.Length];
            for (int j = 0; j < mergedInto.Length; j++)
            {
                mergedInto[j] = -1;
            }

            int mergedCount = 0;

            for (int vertexIndex = 0; vertexIndex < Vertices.Length; vertexIndex++)
            {
                Vertex vertex = (Vertex)Vertices[vertexIndex];

                // The code below reads Parents[0] and Parents[1], so a vertex that passes this
                // test is expected to have two parent edges.
                if (!vertex.IsMergeable(vertexIndex, _edges, _faces))
                    continue;

                int keptIndex = vertex.Parents[0];
                int removedIndex = vertex.Parents[1];

                // Follows the redirection chain to a non-null edge. Example: if edge 2 was merged
                // into 1 and edge 1 into 0, mergedInto gives 2 → 1 → 0, and keptIndex ends at 0.
                while (_edges[keptIndex] == null)
                {
                    keptIndex = mergedInto[keptIndex];
                }

                while (_edges[removedIndex] == null)
                {
                    removedIndex = mergedInto[removedIndex];
                }

                Edge kept = _edges[keptIndex];
                Edge removed = _edges[removedIndex];
                // The vertex no longer ends any edge, so its parent list is cleared.
                vertex.Parents = null;

                int startIndex;
                int endIndex;

                // When the kept edge starts at the vertex, the far end of the removed edge becomes
                // the new start; otherwise it becomes the new end. Example: kept runs 4→7, removed
                // runs 3→4, and the vertex is 4. Removed's start 3 differs from 4, so kept becomes
                // 3→7, and vertex 3 lists the kept edge in place of the removed one.
                if (kept.StartPointIndex == vertexIndex)
                {
                    startIndex = removed.StartPointIndex == vertexIndex ? removed.EndPointIndex : removed.StartPointIndex;
                    endIndex = kept.EndPointIndex;
                    kept.StartPointIndex = startIndex;
                    ((Vertex)Vertices[startIndex]).ReplaceParent(removedIndex, keptIndex);
                }
                else
                {
                    startIndex = kept.StartPointIndex;
                    endIndex = removed.StartPointIndex == vertexIndex ? removed.EndPointIndex : removed.StartPointIndex;
                    kept.EndPointIndex = endIndex;
                    ((Vertex)Vertices[endIndex]).ReplaceParent(removedIndex, keptIndex);
                }

                ICurve merged;

                // The merged curve's type follows the kept edge only. Lines and arcs are rebuilt
                // from clones of the new end vertices.
                if (kept.Curve is Line)
                {
                    merged = new Line((Point3D)Vertices[startIndex].Clone(), (Point3D)Vertices[endIndex].Clone());
                }
                else if (kept.Curve is Arc)
                {
                    Arc arc = (Arc)kept.Curve;
                    merged = new Arc(arc.Plane, arc.Center, arc.Radius, (Point3D)Vertices[startIndex].Clone(), (Point3D)Vertices[endIndex].Clone(), false);

                    // Equal start and end indices mean the two edges closed into a loop, so the
                    // arc domain is widened to a full turn of 2π from its start parameter.
                    if (startIndex == endIndex)
                    {
                        ((Arc)merged).Domain = new Interval(merged.Domain.t0, 2 * Math.PI + merged.Domain.t0);
                    }
                }
                else if (kept.Curve is EllipticalArc)
                {
                    // A closed elliptical result is rebuilt as a full ellipse. The whole merge is
                    // abandoned with -1 when its start point misses the vertex, and edges already
                    // merged in this pass stay merged.
                    if (startIndex == endIndex)
                    {
                        Ellipse ellipse = (Ellipse)kept.Curve;
                        merged = new Ellipse(ellipse.Plane, ellipse.Center, ellipse.RadiusX, ellipse.RadiusY);

                        if (!merged.StartPoint.Equals(Vertices[startIndex]))
                            return -1;
                    }
                    else
                    {
                        EllipticalArc ellipticalArc = (EllipticalArc)kept.Curve;
                        merged = new EllipticalArc(ellipticalArc.Plane, ellipticalArc.Center, ellipticalArc.RadiusX, ellipticalArc.RadiusY, (Point3D)Vertices[startIndex].Clone(), (Point3D)Vertices[endIndex].Clone(), false);
                    }
                }
                else
                {
                    // Other curve types are joined with Curve.Merge. For a closed loop whose
                    // removed edge starts at the shared vertex, the removed curve goes first.
                    // Otherwise the pair is sorted and oriented, merged, and reversed if its end
                    // lies closer than its start to the start vertex.
                    Curve first = (Curve)kept.Curve;
                    Curve second = (Curve)removed.Curve;

                    if (startIndex == endIndex && removed.StartPointIndex == startIndex)
                    {
                        merged = Curve.Merge((ICurve)second, (ICurve)first);
                    }
                    else
                    {
                        List<ICurve> curves = new List<ICurve>() { first, second };
                        devDept.Geometry.UtilityEx.SortAndOrient(curves);
                        merged = Curve.Merge(curves);

                        double startDistance = Point3D.DistanceSquared(merged.StartPoint, Vertices[startIndex]);
                        double endDistance = Point3D.DistanceSquared(merged.EndPoint, Vertices[startIndex]);

                        if (startDistance > endDistance)
                            merged.Reverse();
                    }
                }

                // The removed slot is nulled and redirected to the survivor, so chain walks for
                // later vertices land on this edge.
                kept.Curve = merged;
                _edges[removedIndex] = null;
                mergedCount++;
                mergedInto[removedIndex] = keptIndex;
            }

            // Second pass: each edge that was merged away starts a chain ending at its survivor,
            // whose parent faces need their loops cleaned.
            bool[] checkedEdges = new bool[_edges.Length];

            for (int edgeIndex = 0; edgeIndex < _edges.Length; edgeIndex++)
            {
                if (checkedEdges[edgeIndex])
                    continue;

                int lastIndex = edgeIndex;
                int chainLength = 0;

                // Counts the links from edgeIndex to the first edge with no redirection. A count
                // of 0 means the edge was never merged and its faces need no change here.
                for (; mergedInto[lastIndex] != -1; lastIndex = mergedInto[lastIndex])
                {
                    chainLength++;
                    checkedEdges[lastIndex] = true;
                }

                if (chainLength == 0)
                    continue;

                Edge target = _edges[lastIndex];

                for (int p = 0; p < target.Parents.Length; p++)
                {
                    // ShellIndex 0 selects the outer faces; any other value n selects inner shell
                    // n - 1.
                    Face face = target.ShellIndex == 0 ? _faces[target.Parents[p]] : _inners[target.ShellIndex - 1][target.Parents[p]];
                    // Clearing Parametric and setting needRebuild makes the face rebuild against
                    // the new edge curve.
                    face.Parametric = null;
                    face.needRebuild = true;

                    for (int r = 0; r < face.Loops.Length; r++)
                    {
                        List<OrientedEdge> segments = face.Loops[r].Segments.ToList();

                        // Walks backwards so that RemoveAt does not shift indices still to be
                        // visited. Surviving edges are marked checked, so the outer loop skips
                        // them.
                        for (int l = segments.Count - 1; l >= 0; l--)
                        {
                            if (_edges[segments[l].CurveIndex] == null)
                                segments.RemoveAt(l);
                            else
                                checkedEdges[segments[l].CurveIndex] = true;
                        }

                        face.Loops[r].Segments = segments.ToArray();
                    }
                }
            }

            if (compact)
            {
                // CompactTopology is given the number of merges made in this pass.
                CompactTopology(null, null, mergedCount, null);
                RegenMode = regenType.RegenAndCompile;
            }

            return mergedCount;
        }

        /// <summary>
        /// Finds the first curve whose polygonal approximation, projected onto plane, contains the
        /// start point of the next curve in the array; the last curve tests the first. index stays
        /// -1 when no curve passes. Example with three curves: f = 2 tests curves[0].StartPoint
        /// against the polygon of curves[2].
        /// </summary>
        internal static void FindContainingCurve(ICurve[] curves, out int index, Plane plane, double tolerance)
        {
            index = -1;
            Point2D[][] polygons = new Point2D[curves.Length][];

            for (int f = 0; f < curves.Length; f++)
            {
                Entity entity = (Entity)curves[f];
                // Regen at the given tolerance fills the entity's Vertices, which then serve as
                // the polygon.
                entity.Regen(tolerance);
                polygons[f] = new Point2D[entity.Vertices.Length];

                for (int h = 0; h < entity.Vertices.Length; h++)
                {
                    polygons[f][h] = plane.Project(entity.Vertices[h]);
                }

                if (devDept.Geometry.Utility.PointInPolygon(plane.Project(curves[(f + 1) % curves.Length].StartPoint), polygons[f]))
                {
                    index = f;
                    return;
                }
            }
        }

        /// <summary>
        /// Finds or creates the new edge for one trim curve of a face being split, appends an
        /// OrientedEdge for it to segments, and stamps that index on the trim curve. Returns -1
        /// when no edge is found, 0 on success, and 1 on success after the trim curve was split; in
        /// that last case the contour at contourIndex is replaced.
        /// </summary>
        private int AppendTrimmedEdge(OrientedEdge orientedEdge, int edgeIndex, List<Edge> sourceEdges, List<Edge> newEdges, List<int> splitEdgeIndices, Dictionary<int, int> edgeMap, List<Point3D> vertices, Dictionary<int, int> vertexMap, Surface surface, List<OrientedEdge> segments, int contourIndex, int curveIndex)
        {
            int newIndex = -1;
            bool splitted = false;
            Edge edge = sourceEdges[edgeIndex];
            SplitEdgeStatus status = edge.SplitStatus;

            // A composite contour holds several trim curves and curveIndex picks one of them; a
            // single-curve contour is itself the trim curve.
            TrimCurve trimCurve = (TrimCurve)(surface.Trimming.ContourList[contourIndex] is CompositeCurve ? ((CompositeCurve)surface.Trimming.ContourList[contourIndex]).CurveList[curveIndex] : surface.Trimming.ContourList[contourIndex]);
            TrimCurve trimCopy = (TrimCurve)trimCurve.Clone();
            // The tolerance scales with edge size. Example: with RebuildTolerance 0.01 and an edge
            // of length 0.5, tol is min(0.01, 0.005) = 0.005.
            double tol = Math.Min(RebuildTolerance, trimCopy.Edge.Length() / 100d);
            // SplitTrimCurveAtEdges edits this list in place when the trim curve is split, and the
            // list is later rebuilt into the contour.
            List<ICurve> contourCurves = surface.Trimming.ContourList[contourIndex].GetIndividualCurves().ToList();

            switch (status)
            {
                // An edge that needs a trim is first matched against the existing split edges. If
                // none matches, the trim curve is cut at the split edges' end points and matched
                // again using its first piece. A failed cut returns -1 at once.
                case SplitEdgeStatus.NeedToTrim:
                    newIndex = FindMatchingSplitEdge(trimCopy, splitEdgeIndices, edgeMap, sourceEdges, newEdges, vertices, vertexMap, tol, ref edgeIndex, ref edge);
                    if (newIndex == -1)
                    {
                        if (SplitTrimCurveAtEdges(sourceEdges, splitEdgeIndices, curveIndex, contourCurves, false, ref trimCopy, ref splitted))
                            newIndex = FindMatchingSplitEdge(trimCopy, splitEdgeIndices, edgeMap, sourceEdges, newEdges, vertices, vertexMap, tol, ref edgeIndex, ref edge);
                        else
                            return -1;
                    }
                    break;

                case SplitEdgeStatus.NotAssigned:
                case SplitEdgeStatus.Included:
                case SplitEdgeStatus.OnBothEdges:
                    // An unassigned edge becomes Included. A Sense of true then takes
                    // GetEndSplitEdgeIndex, and false takes GetStartSplitEdgeIndex.
                    edge.SplitStatus = edge.SplitStatus == SplitEdgeStatus.NotAssigned ? SplitEdgeStatus.Included : edge.SplitStatus;
                    if (orientedEdge.Sense)
                        newIndex = GetEndSplitEdgeIndex(edgeIndex, newEdges, edgeMap, vertices, vertexMap, edge, tol);
                    else
                        newIndex = GetStartSplitEdgeIndex(edgeIndex, newEdges, edgeMap, vertices, vertexMap, edge, tol);
                    break;

                case SplitEdgeStatus.EndToVertex:
                    newIndex = GetEndSplitEdgeIndex(edgeIndex, newEdges, edgeMap, vertices, vertexMap, edge, tol);
                    break;

                case SplitEdgeStatus.StartFromVertex:
                    newIndex = GetStartSplitEdgeIndex(edgeIndex, newEdges, edgeMap, vertices, vertexMap, edge, tol);
                    break;

                case SplitEdgeStatus.MiddleSubEdge:
                    newIndex = GetMiddleSubEdgeIndex(edgeIndex, newEdges, edgeMap, edge, tol);
                    break;

                case SplitEdgeStatus.NewEdge:
                    // An edge created by the split itself is already mapped.
                    newIndex = edgeMap[edgeIndex];
                    break;
            }

            if (newIndex == -1)
                return -1;

            // FindMatchingSplitEdge may have changed edgeIndex, so the edge marked visited is the
            // matched source edge.
            sourceEdges[edgeIndex].Visited = true;

            double startDistance = Point3D.Distance(trimCurve.Edge.StartPoint, vertices[newEdges[newIndex].StartPointIndex]);
            double endDistance = Point3D.Distance(trimCurve.Edge.StartPoint, vertices[newEdges[newIndex].EndPointIndex]);
            // The segment runs forward only when the trim curve starts at the new edge's start
            // point (within tol) and both curves leave that point in the same direction; otherwise
            // it is reversed.
            bool sense = startDistance < endDistance + tol && Vector3D.AreCoincident(trimCurve.Edge.StartTangent, newEdges[newIndex].Curve.StartTangent);

            segments.Add(new OrientedEdge(newIndex, sense));
            trimCurve.EdgeIndex = newIndex;
            trimCopy.EdgeIndex = newIndex;

            // After a split, contourCurves holds the pieces in place of the original trim curve.
            // The contour is rebuilt as a composite of clones, with EntityData, EdgeIndex and
            // FromBooleanIntersection set explicitly on each clone.
            if (splitted)
            {
                int count = contourCurves.Count;
                List<ICurve> copies = new List<ICurve>(contourCurves.Count);

                for (int r = 0; r < count; r++)
                {
                    Entity copy = (Entity)((Entity)contourCurves[r]).Clone();
                    copy.EntityData = ((Entity)contourCurves[r]).EntityData;
                    ((ICurve)copy).EdgeIndex = contourCurves[r].EdgeIndex;
                    ((ICurve)copy).FromBooleanIntersection = contourCurves[r].FromBooleanIntersection;
                    copies.Add((ICurve)copy);
                }

                surface.Trimming.ContourList[contourIndex] = new CompositeCurve(copies, false);
            }

            if (!splitted)
                return 0;

            return 1;
        }

        /// <summary>
        /// Cuts trimCurve and its 3D Edge at the points where the split edges end, and writes the
        /// pieces into curves at curveIndex. Returns true with trimCurve set to the first piece.
        /// Returns false for null indices, a curveIndex of -1, no interior cut point, or unequal
        /// piece counts.
        /// </summary>
        private static bool SplitTrimCurveAtEdges(List<Edge> edges, List<int> splitEdgeIndices, int curveIndex, List<ICurve> curves, bool useSplitIndices, ref TrimCurve trimCurve, ref bool splitted)
        {
            if (splitEdgeIndices == null || curveIndex == -1)
                return false;

            ICurve firstPiece = null;
            List<double> edgeParams = new List<double>();
            List<double> trimParams = new List<double>();
            bool reversed = false;

            for (int p = 0; p < splitEdgeIndices.Count; p++)
            {
                Point3D endPoint = edges[splitEdgeIndices[p]].Curve.EndPoint;
                double edgeParam;
                // Projecting each split edge's end point onto the 3D edge gives the cut parameter
                // on that edge.
                trimCurve.Edge.Project(endPoint, out edgeParam);

                // Once a parameter falls below the first one recorded, later parameters are
                // inserted at the front. Example: inputs 8, 5, 2 give [8], then [5, 8], then [2,
                // 5, 8].
                if (!reversed && edgeParams.Count > 0 && edgeParam < edgeParams[0])
                    reversed = true;

                Interval edgeDomain = trimCurve.Edge.Domain;

                // Parameters outside the domain, or equal to either end when compared relative to
                // the domain length, are skipped, so only interior cuts are made.
                if (!edgeDomain.Includes(edgeParam, true) ||
                    devDept.Geometry.Utility.AreEqual(edgeParam, edgeDomain.Low, edgeDomain.Length) ||
                    devDept.Geometry.Utility.AreEqual(edgeParam, edgeDomain.High, edgeDomain.Length))
                    continue;

                Interval trimDomain = trimCurve.Domain;
                // Maps the edge parameter linearly into the trim curve's domain. Example: with
                // edge domain [0, 10] and trim domain [0, 1], an edgeParam of 4 gives a trimParam
                // of 0.4.
                double trimParam = (edgeParam - edgeDomain.Low) / edgeDomain.Length * trimDomain.Length + trimDomain.Low;

                if (!trimDomain.Includes(trimParam, true) ||
                    devDept.Geometry.Utility.AreEqual(trimParam, trimDomain.Low, trimDomain.Length) ||
                    devDept.Geometry.Utility.AreEqual(trimParam, trimDomain.High, trimDomain.Length))
                    continue;

                if (reversed)
                {
                    edgeParams.Insert(0, edgeParam);
                    trimParams.Insert(0, trimParam);
                }
                else
                {
                    edgeParams.Add(edgeParam);
                    trimParams.Add(trimParam);
                }

                splitted = true;
            }

            if (!splitted)
                return false;

            List<ICurve> edgePieces = new List<ICurve>();
            List<ICurve> trimPieces = new List<ICurve>();
            // aowi divides both curves at their matching parameter lists. The piece counts must
            // agree so that each trim piece pairs with one edge piece.
            devDept.Geometry.UtilityEx.aowi(trimCurve.Edge, edgeParams, edgePieces);
            devDept.Geometry.UtilityEx.aowi(trimCurve, trimParams, trimPieces);

            if (trimPieces.Count != edgePieces.Count)
                return false;

            for (int i = 0; i < trimPieces.Count; i++)
            {
                // With useSplitIndices, each piece takes the index of its split edge, read from
                // the end of the list when the parameters were reversed. Otherwise every piece
                // keeps the trim curve's own edge index.
                int pieceEdgeIndex = useSplitIndices ? (reversed ? splitEdgeIndices[splitEdgeIndices.Count - i - 1] : splitEdgeIndices[i]) : trimCurve.EdgeIndex;
                edgePieces[i].EdgeIndex = pieceEdgeIndex;
                // The trim piece is replaced by the result of aesu called with its matching edge
                // piece.
                trimPieces[i] = (ICurve)((Curve)trimPieces[i]).aesu(edgePieces[i]);

                if (i == 0)
                {
                    // The first piece overwrites the original trim curve and the rest are inserted
                    // right after it, keeping contour order. Example: with curveIndex 2, three
                    // pieces fill slots 2, 3 and 4, and later curves shift by two.
                    curves[curveIndex] = trimPieces[i];
                    firstPiece = curves[curveIndex];
                }
                else
                {
                    curves.Insert(curveIndex + i, trimPieces[i]);
                }
            }

            if (firstPiece != null)
            {
                trimCurve = (TrimCurve)firstPiece;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches the split edges for candidates whose curve matches the trim curve's edge,
        /// counting aoxq returning 0 as a match. Returns the new index chosen by the matching
        /// candidate's status, or -1. Each match overwrites edge and edgeIndex through ref, so the
        /// last matching candidate is the one left in them. A match whose status is not
        /// StartFromVertex, EndToVertex or MiddleSubEdge updates them without setting an index.
        /// </summary>
        private int FindMatchingSplitEdge(TrimCurve trimCurve, List<int> splitEdgeIndices, Dictionary<int, int> edgeMap, List<Edge> sourceEdges, List<Edge> newEdges, List<Point3D> vertices, Dictionary<int, int> vertexMap, double tol, ref int edgeIndex, ref Edge edge)
        {
            int newIndex = -1;

            foreach (int index in splitEdgeIndices)
            {
                Edge candidate = sourceEdges[index];
                bool flag = false;

                if (devDept.Geometry.UtilityEx.aoxq(candidate.Curve, trimCurve.Edge, tol, ref flag) == 0)
                {
                    edge = candidate;
                    edgeIndex = index;

                    if (candidate.SplitStatus == SplitEdgeStatus.StartFromVertex)
                        newIndex = GetStartSplitEdgeIndex(edgeIndex, newEdges, edgeMap, vertices, vertexMap, edge, tol);

                    if (candidate.SplitStatus == SplitEdgeStatus.EndToVertex)
                        newIndex = GetEndSplitEdgeIndex(edgeIndex, newEdges, edgeMap, vertices, vertexMap, edge, tol);

                    if (candidate.SplitStatus == SplitEdgeStatus.MiddleSubEdge)
                        newIndex = GetMiddleSubEdgeIndex(edgeIndex, newEdges, edgeMap, edge, tol);
                }
            }

            return newIndex;
        }

        /// <summary>
        /// Returns the new index for a middle piece of a split edge, creating it on the first call
        /// and caching it in edgeMap. The new edge takes the curve and vertex indices as they are,
        /// without remapping through vertexMap.
        /// </summary>
        private int GetMiddleSubEdgeIndex(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, Edge edge, double tol)
        {
            int newIndex;

            if (!edgeMap.ContainsKey(edgeIndex))
            {
                newIndex = AddOrFindEdge(new Edge(edge.Curve, edge.StartPointIndex, edge.EndPointIndex), newEdges, tol);
                edgeMap.Add(edgeIndex, newIndex);
            }
            else
            {
                newIndex = edgeMap[edgeIndex];
            }

            return newIndex;
        }

        /// <summary>
        /// Returns the new index for the piece of a split edge on its start side, cached in edgeMap
        /// after the first call. The start index is always remapped by aegw. The end index is also
        /// remapped unless the status is StartFromVertex, in which case the clone keeps the
        /// original end index.
        /// </summary>
        private int GetStartSplitEdgeIndex(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, List<Point3D> vertices, Dictionary<int, int> vertexMap, Edge edge, double tol)
        {
            int newIndex;

            if (!edgeMap.ContainsKey(edgeIndex))
            {
                Edge copy = (Edge)edge.Clone();
                copy.StartPointIndex = aegw(edge.StartPointIndex, vertices, vertexMap, tol);

                if (edge.SplitStatus != SplitEdgeStatus.StartFromVertex)
                    copy.EndPointIndex = aegw(edge.EndPointIndex, vertices, vertexMap, tol);

                // Parents are cleared on the copy. AddOrFindEdge may return the index of an
                // existing equal edge instead, in which case this copy is not stored.
                copy.Parents = null;
                newIndex = AddOrFindEdge(copy, newEdges, tol);
                edgeMap.Add(edgeIndex, newIndex);
            }
            else
            {
                newIndex = edgeMap[edgeIndex];
            }

            return newIndex;
        }

        /// <summary>
        /// Mirror of GetStartSplitEdgeIndex: the end index is always remapped, and the start index
        /// only when the status is not EndToVertex.
        /// </summary>
        private int GetEndSplitEdgeIndex(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, List<Point3D> vertices, Dictionary<int, int> vertexMap, Edge edge, double tol)
        {
            int newIndex;

            if (!edgeMap.ContainsKey(edgeIndex))
            {
                Edge copy = (Edge)edge.Clone();
                copy.EndPointIndex = aegw(edge.EndPointIndex, vertices, vertexMap, tol);

                if (edge.SplitStatus != SplitEdgeStatus.EndToVertex)
                    copy.StartPointIndex = aegw(edge.StartPointIndex, vertices, vertexMap, tol);

                copy.Parents = null;
                newIndex = AddOrFindEdge(copy, newEdges, tol);
                edgeMap.Add(edgeIndex, newIndex);
            }
            else
            {
                newIndex = edgeMap[edgeIndex];
            }

            return newIndex;
        }

        /// <summary>
        /// Returns the index of an edge in edges that has the same two vertex indices, in either
        /// order, and whose curve passes the aoxq test against edge's curve at tol. Otherwise it
        /// appends edge and returns its new index. Example: an existing edge 5→9 matches a new 9→5
        /// when the curves agree, so both sides share one index. The scan is linear in the list
        /// length.
        /// </summary>
        private static int AddOrFindEdge(Edge edge, List<Edge> edges, double tol)
        {
            int index = -1;
            bool found = false;

            for (int f = 0; f < edges.Count; f++)
            {
                bool flag = false;

                if (edges[f].StartPointIndex == edge.StartPointIndex && edges[f].EndPointIndex == edge.EndPointIndex ||
                    edges[f].StartPointIndex == edge.EndPointIndex && edges[f].EndPointIndex == edge.StartPointIndex)
                {
                    if (devDept.Geometry.UtilityEx.aoxq(edges[f].Curve, edge.Curve, tol, ref flag) == 0)
                    {
                        index = f;
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                index = edges.Count;
                edges.Add(edge);
            }

            return index;
        }

        /// <summary>
        /// Flood-fills from faceIndex across edges to neighbouring faces, marking faces and edges
        /// visited. Unassigned edges get the status Included when copy is set, or Excluded
        /// otherwise. With copy set, each face reached is cloned into faces, with its edges
        /// remapped into edges and, when flip is set, its orientation reversed. Returns false when
        /// an edge it reaches was already given a conflicting status.
        /// </summary>
        private bool CollectFacesToSplit(int faceIndex, List<Face> faces, Dictionary<int, List<ICurve>> splitFaces, bool copy, List<Point3D> vertices, Dictionary<int, int> vertexMap, List<Edge> edges, Dictionary<int, int> edgeMap, bool flip)
        {
            // Faces already in splitFaces, already visited, or flagged hasEdgesToSplit end this
            // branch with success. The Visited check also keeps the recursion from cycling.
            if (splitFaces.ContainsKey(faceIndex) || _faces[faceIndex].Visited || _faces[faceIndex].hasEdgesToSplit)
                return true;

            SplitEdgeStatus status = copy ? SplitEdgeStatus.Included : SplitEdgeStatus.Excluded;
            Loop[] loops = new Loop[_faces[faceIndex].Loops.Length];

            for (int p = 0; p < _faces[faceIndex].Loops.Length; p++)
            {
                Loop loop = _faces[faceIndex].Loops[p];
                OrientedEdge[] segments = new OrientedEdge[loop.Segments.Length];

                for (int n = 0; n < loop.Segments.Length; n++)
                {
                    Edge edge = Edges[loop.Segments[n].CurveIndex];

                    // NewEdge and OnBothEdges edges may belong to both regions; any other visited
                    // edge must already carry this call's status.
                    if (edge.Visited && edge.SplitStatus != status && edge.SplitStatus != SplitEdgeStatus.NewEdge && edge.SplitStatus != SplitEdgeStatus.OnBothEdges)
                        return false;

                    // The face is marked before recursing, so neighbours that reach back to it
                    // stop at the Visited check.
                    _faces[faceIndex].Visited = true;

                    if (copy)
                    {
                        int newIndex;

                        if (!edge.Visited)
                        {
                            // The vertex matching tolerance is relative to edge length. Example:
                            // an edge of length 200 gives 200 × 1e-5 = 0.002.
                            double tol = edge.Curve.Length() * 1e-05;
                            int startIndex = aegw(edge.StartPointIndex, vertices, vertexMap, tol);
                            int endIndex = aegw(edge.EndPointIndex, vertices, vertexMap, tol);
                            Edge newEdge = (Edge)edge.Clone();
                            newEdge.StartPointIndex = startIndex;
                            newEdge.EndPointIndex = endIndex;
                            newEdge.Parents = null;
                            newIndex = AddOrFindEdge(newEdge, edges, tol);
                            edgeMap.Add(loop.Segments[n].CurveIndex, newIndex);
                        }
                        else
                        {
                            // A visited edge is expected to be in edgeMap already, so its mapped
                            // index is reused.
                            newIndex = edgeMap[loop.Segments[n].CurveIndex];
                        }

                        // If the stored edge's curve runs opposite to this one, as when
                        // AddOrFindEdge matched a reversed twin, the segment sense is inverted to
                        // keep the loop's direction.
                        bool sameDirection = Vector3D.AreCoincident(edge.Curve.StartTangent, edges[newIndex].Curve.StartTangent);
                        segments[n] = new OrientedEdge(newIndex, sameDirection ? loop.Segments[n].Sense : !loop.Segments[n].Sense);
                    }

                    edge.Visited = true;
                    edge.SplitStatus = edge.SplitStatus == SplitEdgeStatus.NotAssigned ? status : edge.SplitStatus;

                    // The recursion does not cross NewEdge or OnBothEdges edges. Otherwise both
                    // parent faces are visited, and any that was already visited returns at once.
                    if (edge.SplitStatus != SplitEdgeStatus.NewEdge && edge.SplitStatus != SplitEdgeStatus.OnBothEdges)
                    {
                        if (!CollectFacesToSplit(edge.Parents[0], faces, splitFaces, copy, vertices, vertexMap, edges, edgeMap, flip))
                            return false;

                        if (edge.Parents.Length > 1 && !CollectFacesToSplit(edge.Parents[1], faces, splitFaces, copy, vertices, vertexMap, edges, edgeMap, flip))
                            return false;
                    }
                }

                // With flip set, each loop's sense is inverted along with the face sense below.
                loops[p] = new Loop(segments, flip ? !loop.Sense : loop.Sense);
            }

            if (copy)
            {
                // The copy takes the new loops, a cloned plane (flipped when flip is set), and
                // cloned tessellation meshes whose normals are flipped to match. aehb is then
                // called with the old face, the copy and edgeMap.
                Face face = (Face)_faces[faceIndex].Clone();
                face.Sense = flip ? !face.Sense : face.Sense;
                face.Loops = loops;
                face.planeAlreadySet = _faces[faceIndex].planeAlreadySet;

                Plane plane = _faces[faceIndex].plane != null ? (Plane)_faces[faceIndex].plane.Clone() : null;

                if (flip && plane != null)
                    plane.Flip();

                face.plane = plane;
                aehb(_faces[faceIndex], face, flip, edgeMap, _rebuildTol);

                if (face.Tessellation != null)
                {
                    face.Tessellation = new Mesh[_faces[faceIndex].Tessellation.Length];

                    for (int j = 0; j < _faces[faceIndex].Tessellation.Length; j++)
                    {
                        face.Tessellation[j] = (Mesh)_faces[faceIndex].Tessellation[j].Clone();

                        if (flip)
                            face.Tessellation[j].FlipNormal();
                    }
                }

                // The surface index records the copy's position in faces.
                face.Surface.Index = faces.Count;
                faces.Add(face);
            }

            return true;
        }

        /// <summary>
        /// Returns every vertex, edge and face, including inner shells, to the unvisited state,
        /// sets each edge's SplitStatus to NotAssigned, and drops tangent-face data. With
        /// resetParents set, it also clears the parent lists of vertices and edges.
        /// CollectFacesToSplit and AppendTrimmedEdge branch on these flags, so stale values would
        /// change where they stop or what they reject.
        /// </summary>
        internal static void ResetTopologyFlags(Point3D[] vertices, Edge[] edges, Face[] faces, Face[][] inners, bool resetParents)
        {
            for (int k = 0; k < vertices.Length; k++)
            {
                ((Vertex)vertices[k]).Visited = false;

                if (resetParents)
                    ((Vertex)vertices[k]).Parents = null;
            }

            for (int g = 0; g < edges.Length; g++)
            {
                edges[g].Visited = false;
                edges[g].SplitStatus = SplitEdgeStatus.NotAssigned;

                if (resetParents)
                    edges[g].Parents = null;
            }

            for (int h = 0; h < faces.Length; h++)
            {
                faces[h].Visited = false;
                faces[h].tangentFacesIndices = null;
                faces[h].tangentFacesType = null;
            }

            for (int f = 0; f < inners.Length; f++)
            {
                for (int i = 0; i < inners[f].Length; i++)
                {
                    inners[f][i].Visited = false;
                    inners[f][i].tangentFacesIndices = null;
                    inners[f][i].tangentFacesType = null;
                }
            }
        }

        /// <summary>
        /// Splits this <see cref="Brep" /> into two <see cref="Brep" />s cutting with the given <see cref="devDept.Geometry.Plane" />.
        /// </summary>
        /// <param name="pln">The <c>devDept.Geometry.Plane</c> used to split into two parts.</param>
        /// <param name="left">Part of this <see cref="Brep" /> at plane's normal side.</param>
        /// <param name="right">Part of this <see cref="Brep" /> excluding the plane's normal side.</param>
        /// <returns><c>booleanFailureType.Success</c> if split succeeded.</returns>
        public booleanFailureType SplitBy(Plane pln, out Brep[] left, out Brep[] right)
        {
            // Each cut runs on a clone because CutBy changes the Brep it is called on. left holds
            // the unflipped cut followed by its leftovers. If the first cut fails, neither side is
            // filled. If the second cut fails, left is filled, right stays null, and that failure
            // is returned.
            left = null;
            right = null;
            Brep[] leftOvers;

            Brep brep = (Brep)this.Clone();
            booleanFailureType failureType = brep.CutBy(pln, out leftOvers, false);

            if (failureType == booleanFailureType.Success)
            {
                List<Brep> list = new List<Brep>() { brep };
                list.AddRange(leftOvers);
                left = list.ToArray();

                // A fresh clone is needed because the first clone was already cut.
                Brep brep2 = (Brep)this.Clone();
                failureType = brep2.CutBy(pln, out leftOvers, true);

                if (failureType == booleanFailureType.Success)
                {
                    List<Brep> list2 = new List<Brep>() { brep2 };
                    list2.AddRange(leftOvers);
                    right = list2.ToArray();
                }
            }

            return failureType;
        }

        /// <summary>
        /// Splits this <see cref="Brep" /> into two <see cref="Brep" />s cutting with the given <see cref="Surface" />.
        /// </summary>
        /// <param name="G">The <c>Surface</c> used to split into two parts.</param>
        /// <param name="left">Part of this <see cref="Brep" /> at surface's normal side.</param>
        /// <param name="right">Part of this <see cref="Brep" /> excluding the surface's normal side.</param>
        /// <returns><c>booleanFailureType.Success</c> if split succeeded.</returns>
        public booleanFailureType SplitBy(Surface G, out Brep[] left, out Brep[] right)
        {
            // Same flow as the plane overload, with the surface passed to both CutBy calls and
            // flip selecting the second side.
            left = null;
            right = null;
            Brep[] leftOvers;

            Brep brep = (Brep)this.Clone();
            booleanFailureType failureType = brep.CutBy(G, out leftOvers, false);

            if (failureType == booleanFailureType.Success)
            {
                List<Brep> list = new List<Brep>() { brep };
                list.AddRange(leftOvers);
                left = list.ToArray();

                Brep brep2 = (Brep)this.Clone();
                failureType = brep2.CutBy(G, out leftOvers, true);

                if (failureType == booleanFailureType.Success)
                {
                    List<Brep> list2 = new List<Brep>() { brep2 };
                    list2.AddRange(leftOvers);
                    right = list2.ToArray();
                }
            }

            return failureType;
        }

        /// <summary>
        /// Cuts this <see cref="Brep" /> with the given <see cref="devDept.Geometry.Plane" />.
        /// </summary>
        /// <param name="pln">The <c>devDept.Geometry.Plane</c> used to split.</param>
        /// <param name="flip">Whether to cut using the <c>pln</c> normal or it's opposite.</param>
        /// <returns><c>booleanFailureType.Success</c> if cut succeeded.</returns>
        public booleanFailureType CutBy(Plane pln, bool flip = false)
        {
            Brep[] brepArray;
            // The leftover pieces are discarded.
            return CutBy(pln, out brepArray, flip);
        }

        /// <summary>
        /// Cuts this <see cref="Brep" /> with the given <see cref="devDept.Geometry.Plane" />.
        /// </summary>
        /// <param name="pln">The <c>devDept.Geometry.Plane</c> used to split.</param>
        /// <param name="leftOvers">Resulting faces.</param>
        /// <param name="flip">Whether to cut using the <c>pln</c> normal or it's opposite.</param>
        /// <returns><c>booleanFailureType.Success</c> if cut succeeded.</returns>
        public booleanFailureType CutBy(Plane pln, out Brep[] leftOvers, bool flip = false)
        {
            // Works on this instance. The plane is cloned so that flipping it does not alter the
            // caller's plane.
            Brep brep = this;
            Plane plane = (Plane)pln.Clone();
            if (flip)
            {
                plane.Flip();
            }
            // The cut is delegated to aeia with the plane and a null surface; the last argument is
            // always true here.
            booleanFailureType failureType = brep.aeia(plane, null, out leftOvers, true);
            if (failureType == booleanFailureType.Success)
            {
                // Only a successful cut marks the entity for regeneration and recompilation.
                this.RegenMode = regenType.RegenAndCompile;
            }
            return failureType;
        }

        /// <summary>
        /// Cuts this <see cref="Brep" /> with the given <see cref="Surface" />.
        /// </summary>
        /// <param name="surface">The <c>Surface</c> used to split into two parts.</param>
        /// <param name="flip">Whether to cut using the <c>surface</c> normal or it's opposite</param>
        /// <returns><c>booleanFailureType.Success</c> if cut succeeded.</returns>
        public booleanFailureType CutBy(Surface surface, bool flip = false)
        {
            Brep[] brepArray;
            // The leftover pieces are discarded.
            return CutBy(surface, out brepArray, flip);
        }

        /// <summary>
        /// Cuts this <see cref="Brep" /> with the given <see cref="Surface" />.
        /// </summary>
        /// <param name="surface">The <c>Surface</c> used to split into two parts.</param>
        /// <param name="leftOvers">Resulting faces.</param>
        /// <param name="flip">Whether to cut using the <c>surface</c> normal or it's opposite.</param>
        /// <returns><c>booleanFailureType.Success</c> if cut succeeded.</returns>
        public booleanFailureType CutBy(Surface surface, out Brep[] leftOvers, bool flip = false)
        {
            Brep brep = this;
            // The surface is cloned before ReverseU reverses its U direction, so the caller's
            // surface is left unchanged.
            Surface surface2 = (Surface)surface.Clone();
            if (flip)
            {
                surface2.ReverseU();
            }
            // Mirrors the plane case: aeia receives a null plane and the surface copy.
            booleanFailureType failureType = brep.aeia(null, surface2, out leftOvers, true);
            if (failureType == booleanFailureType.Success)
            {
                this.RegenMode = regenType.RegenAndCompile;
            }
            return failureType;
        }
    }
}
