using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    // The edge and face copying of a split or boolean result, as 014's Brep.Split.cs has it
    // (AddSplitSegment, FindSubEdge, CopyFace there), under the names 011's callers use.
    public partial class Brep
    {
        /// <summary>
        /// Maps one loop segment onto the edge list being built. Returns -1 when no edge could be
        /// found or created, 0 when the trim was used whole, and 1 when it was split and the
        /// contour was rebuilt. On success, exactly one OrientedEdge is appended to newSegments.
        /// </summary>
        private int AppendTrimmedEdge(
            OrientedEdge segment, int edgeIndex, List<Edge> oldEdges, List<Edge> newEdges,
            List<int> edgesToTrim, Dictionary<int, int> edgeMap, List<Point3D> newVertices, Dictionary<int, int> vertexMap, Surface surface, List<OrientedEdge> newSegments, int contourIndex,
            int curveIndex)
        {
            int newIndex = -1;
            bool split = false;
            Edge edge = oldEdges[edgeIndex];
            SplitEdgeStatus status = edge.SplitStatus;
            TrimCurve trim = (TrimCurve)(surface.Trimming.ContourList[contourIndex] is CompositeCurve ? ((CompositeCurve)surface.Trimming.ContourList[contourIndex]).CurveList[curveIndex] : surface.Trimming.ContourList[contourIndex]);
            TrimCurve trimCopy = (TrimCurve)trim.Clone();
            // The tolerance is capped at a hundredth of the edge length. For example, an edge 0.5
            // long with RebuildTolerance 0.01 gives 0.005.
            double tolerance = Math.Min(RebuildTolerance, trimCopy.Edge.Length() / 100);
            // This is a separate list. SplitTrimCurve inserts pieces into it, and it becomes the
            // contour only when split is set.
            List<ICurve> curves = surface.Trimming.ContourList[contourIndex].GetIndividualCurves().ToList();
            switch (status)
            {
                case SplitEdgeStatus.NeedToTrim:
                    // Looks first for an existing sub-edge that matches the whole trim. Only if
                    // none matches is the trim split at the sub-edge end points, after which the
                    // search is repeated with the first piece.
                    newIndex = FindMatchingEdge(trimCopy, edgesToTrim, edgeMap, oldEdges, newEdges, newVertices, vertexMap, tolerance, ref edgeIndex, ref edge);
                    if (newIndex == -1)
                    {
                        if (SplitTrimCurve(oldEdges, edgesToTrim, curveIndex, curves, false, ref trimCopy, ref split))
                            newIndex = FindMatchingEdge(trimCopy, edgesToTrim, edgeMap, oldEdges, newEdges, newVertices, vertexMap, tolerance, ref edgeIndex, ref edge);
                        else
                            return -1;
                    }
                    break;
                case SplitEdgeStatus.NotAssigned:
                case SplitEdgeStatus.Included:
                case SplitEdgeStatus.OnBothEdges:
                    // An edge still at the enum's zero value becomes Included, while any other
                    // status is kept.
                    edge.SplitStatus = edge.SplitStatus == 0 ? SplitEdgeStatus.Included : edge.SplitStatus;
                    newIndex = segment.Sense
                        ? AddEndSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance)
                        : AddStartSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    break;
                case SplitEdgeStatus.EndToVertex:
                    newIndex = AddEndSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    break;
                case SplitEdgeStatus.StartFromVertex:
                    newIndex = AddStartSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    break;
                case SplitEdgeStatus.MiddleSubEdge:
                    newIndex = AddMiddleSubEdge(edgeIndex, newEdges, edgeMap, edge, tolerance);
                    break;
                case SplitEdgeStatus.NewEdge:
                    // Assumes edgeMap already holds edgeIndex; otherwise the indexer throws.
                    newIndex = edgeMap[edgeIndex];
                    break;
            }
            if (newIndex == -1)
                return -1;

            // edgeIndex may have been changed by FindMatchingEdge, so the edge actually used is the one
            // marked.
            oldEdges[edgeIndex].Visited = true;
            // The segment is forward only if the new edge starts within tolerance of the trim's
            // start and both start tangents coincide. Otherwise it is recorded reversed.
            bool sameSense = Point3D.Distance(trim.Edge.StartPoint, newVertices[newEdges[newIndex].StartPointIndex]) < tolerance && Vector3D.AreCoincident(trim.Edge.StartTangent, newEdges[newIndex].Curve.StartTangent);
            newSegments.Add(new OrientedEdge(newIndex, sameSense));
            trim.EdgeIndex = newIndex;
            trimCopy.EdgeIndex = newIndex;
            if (!split)
                return 0;

            // The rebuilt contour is made of clones. EntityData, EdgeIndex and
            // FromBooleanIntersection are copied onto each clone explicitly.
            List<ICurve> newCurves = new List<ICurve>(curves.Count);
            foreach (ICurve curve in curves)
            {
                Entity copy = (Entity)((Entity)curve).Clone();
                copy.EntityData = ((Entity)curve).EntityData;
                ((ICurve)copy).EdgeIndex = curve.EdgeIndex;
                if (curve is Curve source)
                    ((Curve)copy).FromBooleanIntersection = source.FromBooleanIntersection;
                newCurves.Add((ICurve)copy);
            }
            surface.Trimming.ContourList[contourIndex] = new CompositeCurve(newCurves, false);
            return 1;
        }

        /// <summary>
        /// Splits trim where end points of the listed edges project strictly inside its edge's
        /// domain. Returns false and leaves curves untouched if edgeIndices is null, curveIndex is
        /// -1, no interior point is found, or the piece counts differ. On success, the pieces
        /// replace curves[curveIndex] in order and trim becomes the first piece.
        /// </summary>
        private static bool SplitTrimCurve(List<Edge> edges, List<int> edgeIndices, int curveIndex, List<ICurve> curves, bool useEdgeIndices, ref TrimCurve trim, ref bool split)
        {
            if (edgeIndices == null || curveIndex == -1)
                return false;

            List<double> edgeParams = new List<double>();
            List<double> trimParams = new List<double>();
            bool reversed = false;
            // Parameters are collected in the order the edges are listed. Once a parameter falls
            // below the first one collected, the edges are taken to run against the trim, and
            // later values are prepended. For example, 0.6 followed by 0.3 yields [0.3, 0.6], so
            // both lists stay ascending for the split.
            foreach (int vertexEdge in edgeIndices)
            {
                Point3D endPoint = edges[vertexEdge].Curve.EndPoint;
                trim.Edge.Project(endPoint, out double param);
                if (!reversed && edgeParams.Count > 0 && param < edgeParams[0])
                    reversed = true;

                Interval domain = trim.Edge.Domain;
                // Points at either end of the domain are rejected, using a tolerance relative to
                // the domain length. A split there would produce a piece of zero length.
                if (domain.Includes(param, true) && !Utility.AreEqual(param, domain.Low, domain.Length) && !Utility.AreEqual(param, domain.High, domain.Length))
                {
                    // Maps the edge parameter linearly into the trim's own domain. For example, an
                    // edge domain of [0, 10], a trim domain of [0, 1] and param 4 give trimParam 0.4.
                    Interval trimDomain = trim.Domain;
                    double trimParam = (param - domain.Low) / domain.Length * trimDomain.Length + trimDomain.Low;
                    if (trimDomain.Includes(trimParam, true) && !Utility.AreEqual(trimParam, trimDomain.Low, trimDomain.Length) && !Utility.AreEqual(trimParam, trimDomain.High, trimDomain.Length))
                    {
                        if (reversed)
                        {
                            edgeParams.Insert(0, param);
                            trimParams.Insert(0, trimParam);
                        }
                        else
                        {
                            edgeParams.Add(param);
                            trimParams.Add(trimParam);
                        }
                        split = true;
                    }
                }
            }
            if (!split)
                return false;

            List<ICurve> edgePieces = SplitAtParameters(trim.Edge, edgeParams);
            List<ICurve> trimPieces = SplitAtParameters(trim, trimParams);
            // Edge pieces and trim pieces are paired by position, so the two splits must give the
            // same number of pieces.
            if (trimPieces.Count != edgePieces.Count)
                return false;

            ICurve first = null;
            for (int index = 0; index < trimPieces.Count; index++)
            {
                // With useEdgeIndices set, each piece takes the index of the matching listed edge,
                // taken from the end of the list when reversed. Otherwise every piece keeps
                // trim.EdgeIndex.
                int pieceEdgeIndex = useEdgeIndices ? reversed ? edgeIndices[edgeIndices.Count - index - 1] : edgeIndices[index] : trim.EdgeIndex;
                edgePieces[index].EdgeIndex = pieceEdgeIndex;
                trimPieces[index] = ((Curve)trimPieces[index]).CreateTrimCurve(edgePieces[index]);
                if (index == 0)
                {
                    curves[curveIndex] = trimPieces[index];
                    first = curves[curveIndex];
                }
                else
                {
                    curves.Insert(curveIndex + index, trimPieces[index]);
                }
            }
            if (first == null)
                return false;

            trim = (TrimCurve)first;
            return true;
        }

        /// <summary>
        /// The pieces of a curve between its domain ends and the increasing parameters (a piece that cannot be made is left out).
        /// </summary>
        private static List<ICurve> SplitAtParameters(ICurve curve, List<double> parameters)
        {
            List<ICurve> pieces = new List<ICurve>(parameters.Count + 1);
            double start = curve.Domain.Low;
            foreach (double t in parameters.Concat(new[] { curve.Domain.High }))
            {
                if (curve.SubCurve(start, t, out ICurve piece))
                    pieces.Add(piece);
                start = t;
            }
            return pieces;
        }

        /// <summary>
        /// Scans every candidate without stopping, so the last one whose curve matches the trim wins.
        /// edge and edgeIndex are updated on any match, even when the candidate's status leaves the
        /// result at -1.
        /// </summary>
        internal int FindMatchingEdge(
            TrimCurve trim, List<int> edgeIndices, Dictionary<int, int> edgeMap, List<Edge> oldEdges, List<Edge> newEdges,
            List<Point3D> newVertices, Dictionary<int, int> vertexMap, double tolerance,
            ref int edgeIndex, ref Edge edge)
        {
            int result = -1;
            foreach (int index in edgeIndices)
            {
                Edge candidate = oldEdges[index];
                if (Utility.CompareCurves(candidate.Curve, trim.Edge, out _, tolerance) == 0)
                {
                    edge = candidate;
                    edgeIndex = index;
                    if (candidate.SplitStatus == SplitEdgeStatus.StartFromVertex)
                        result = AddStartSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    if (candidate.SplitStatus == SplitEdgeStatus.EndToVertex)
                        result = AddEndSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    if (candidate.SplitStatus == SplitEdgeStatus.MiddleSubEdge)
                        result = AddMiddleSubEdge(edgeIndex, newEdges, edgeMap, edge, tolerance);
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the original vertex indices and curve, unlike the start and end variants. edgeMap
        /// caches the result, so repeated calls return the same index.
        /// </summary>
        private int AddMiddleSubEdge(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, Edge edge, double tolerance)
        {
            if (edgeMap.TryGetValue(edgeIndex, out int result))
                return result;

            result = AddEdge(new Edge(edge.Curve, edge.StartPointIndex, edge.EndPointIndex), newEdges, tolerance);
            edgeMap.Add(edgeIndex, result);
            return result;
        }

        /// <summary>
        /// The start vertex is always remapped. The end vertex is remapped too, unless the edge
        /// starts from a vertex. Parents is cleared so the copy carries no adjacency from the old body.
        /// </summary>
        private int AddStartSubEdge(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, List<Point3D> newVertices, Dictionary<int, int> vertexMap, Edge edge, double tolerance)
        {
            if (edgeMap.TryGetValue(edgeIndex, out int result))
                return result;

            Edge copy = (Edge)edge.Clone();
            copy.StartPointIndex = AddVertex(edge.StartPointIndex, newVertices, vertexMap, tolerance);
            if (edge.SplitStatus != SplitEdgeStatus.StartFromVertex)
                copy.EndPointIndex = AddVertex(edge.EndPointIndex, newVertices, vertexMap, tolerance);
            copy.Parents = null;
            result = AddEdge(copy, newEdges, tolerance);
            edgeMap.Add(edgeIndex, result);
            return result;
        }

        /// <summary>
        /// The end vertex is always remapped. The start vertex stays unmapped only for EndToVertex.
        /// </summary>
        private int AddEndSubEdge(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, List<Point3D> newVertices, Dictionary<int, int> vertexMap, Edge edge, double tolerance)
        {
            if (edgeMap.TryGetValue(edgeIndex, out int result))
                return result;

            Edge copy = (Edge)edge.Clone();
            copy.EndPointIndex = AddVertex(edge.EndPointIndex, newVertices, vertexMap, tolerance);
            if (edge.SplitStatus != SplitEdgeStatus.EndToVertex)
                copy.StartPointIndex = AddVertex(edge.StartPointIndex, newVertices, vertexMap, tolerance);
            copy.Parents = null;
            result = AddEdge(copy, newEdges, tolerance);
            edgeMap.Add(edgeIndex, result);
            return result;
        }

        /// <summary>
        /// Reuses an existing edge whose end vertices match in either order and whose curve matches.
        /// For example, a stored 7→3 edge is returned for a new 3→7 edge. Otherwise the edge is
        /// appended. The scan is linear in the edge count.
        /// </summary>
        private static int AddEdge(Edge edge, List<Edge> edges, double tolerance)
        {
            for (int index = 0; index < edges.Count; index++)
            {
                if ((edges[index].StartPointIndex == edge.StartPointIndex && edges[index].EndPointIndex == edge.EndPointIndex ||
                     edges[index].StartPointIndex == edge.EndPointIndex && edges[index].EndPointIndex == edge.StartPointIndex) &&
                    Utility.CompareCurves(edges[index].Curve, edge.Curve, out _, tolerance) == 0)
                {
                    return index;
                }
            }
            edges.Add(edge);
            return edges.Count - 1;
        }

        /// <summary>
        /// Recursively floods from faceIndex across shared edges. It stops, returning true, at
        /// faces that are being split, are already visited, or have edges to split. With keep set, each reached face is
        /// cloned into newFaces with remapped edges; otherwise faces and edges are only marked.
        /// Returns false if a face would fall on both sides of the cut.
        /// </summary>
        internal bool AddOrientedFace(
            int faceIndex, List<Face> newFaces, Dictionary<int, List<ICurve>> facesToSplit, bool keep, List<Point3D> newVertices, Dictionary<int, int> vertexMap,
            List<Edge> newEdges, Dictionary<int, int> edgeMap, bool flip)
        {
            // Faces flagged because one of their edges was split are rebuilt by the split, not copied.
            if (facesToSplit.ContainsKey(faceIndex) || faceArray[faceIndex].Visited || faceArray[faceIndex].isFlagged)
                return true;

            SplitEdgeStatus status = keep ? SplitEdgeStatus.Included : SplitEdgeStatus.Discarded;
            Loop[] loops = new Loop[faceArray[faceIndex].Loops.Length];
            for (int loopIndex = 0; loopIndex < faceArray[faceIndex].Loops.Length; loopIndex++)
            {
                Loop loop = faceArray[faceIndex].Loops[loopIndex];
                OrientedEdge[] segments = new OrientedEdge[loop.Segments.Length];
                for (int segmentIndex = 0; segmentIndex < loop.Segments.Length; segmentIndex++)
                {
                    Edge edge = Edges[loop.Segments[segmentIndex].CurveIndex];
                    // A visited edge carrying the opposite side's status means two regions meet
                    // without a cut between them.
                    if (edge.Visited && edge.SplitStatus != status && edge.SplitStatus != SplitEdgeStatus.NewEdge && edge.SplitStatus != SplitEdgeStatus.OnBothEdges)
                        return false;

                    // The face is marked before recursing, so cycles through shared edges
                    // terminate.
                    faceArray[faceIndex].Visited = true;
                    if (keep)
                    {
                        int newEdgeIndex;
                        if (!edge.Visited)
                        {
                            // For example, an edge 20 long gives a tolerance of 2e-4.
                            double tolerance = edge.Curve.Length() * 1e-5;
                            Edge edgeCopy = (Edge)edge.Clone();
                            edgeCopy.StartPointIndex = AddVertex(edge.StartPointIndex, newVertices, vertexMap, tolerance);
                            edgeCopy.EndPointIndex = AddVertex(edge.EndPointIndex, newVertices, vertexMap, tolerance);
                            edgeCopy.Parents = null;
                            newEdgeIndex = AddEdge(edgeCopy, newEdges, tolerance);
                            edgeMap.Add(loop.Segments[segmentIndex].CurveIndex, newEdgeIndex);
                        }
                        else
                        {
                            newEdgeIndex = edgeMap[loop.Segments[segmentIndex].CurveIndex];
                        }
                        // AddEdge may return an existing edge stored in the opposite direction. In
                        // that case the segment sense is inverted.
                        bool sameDirection = Vector3D.AreCoincident(edge.Curve.StartTangent, newEdges[newEdgeIndex].Curve.StartTangent);
                        segments[segmentIndex] = new OrientedEdge(newEdgeIndex, sameDirection ? loop.Segments[segmentIndex].Sense : !loop.Segments[segmentIndex].Sense);
                    }
                    edge.Visited = true;
                    // The first status assigned to an edge is kept on later visits.
                    edge.SplitStatus = edge.SplitStatus == 0 ? status : edge.SplitStatus;
                    // Recursion never crosses edges lying on the cut. Parents[0] must exist, and a
                    // second parent is followed only when present.
                    if (edge.SplitStatus != SplitEdgeStatus.NewEdge && edge.SplitStatus != SplitEdgeStatus.OnBothEdges)
                    {
                        if (!AddOrientedFace(edge.Parents[0], newFaces, facesToSplit, keep, newVertices, vertexMap, newEdges, edgeMap, flip))
                            return false;
                        if (edge.Parents.Length > 1 && !AddOrientedFace(edge.Parents[1], newFaces, facesToSplit, keep, newVertices, vertexMap, newEdges, edgeMap, flip))
                            return false;
                    }
                }
                loops[loopIndex] = new Loop(segments, flip ? !loop.Sense : loop.Sense);
            }
            if (keep)
            {
                Face source = faceArray[faceIndex];
                Face face = (Face)source.Clone();
                // Sense and plane are flipped together, so the copy stays consistent.
                face.Sense = flip ? !face.Sense : face.Sense;
                face.Loops = loops;
                face.HasBooleanPlane = source.HasBooleanPlane;
                face.BooleanPlane = source.BooleanPlane != null ? (Plane)source.BooleanPlane.Clone() : null;
                if (flip && face.BooleanPlane != null)
                    face.BooleanPlane.Flip();
                // The parametric surfaces follow, with their trims renumbered through edgeMap.
                CopyParametricSurfaces(source, face, flip, edgeMap, RebuildTolerance);
                // A flipped copy is tessellated again with its own normals.
                if (flip)
                    face.Tessellation = null;
                // The surface index must equal the face's position in newFaces.
                face.Surface.Index = newFaces.Count;
                newFaces.Add(face);
            }
            return true;
        }
    }
}
