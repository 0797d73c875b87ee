using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    // Matching of trim curves against the pieces of split edges, as 014's copy of the solid does it
    // (FindSubEdge and SplitTrimCurve there).
    public partial class Brep
    {
        /// <summary>
        /// Scans every candidate edge without stopping, so the last one whose curve matches the trim's edge
        /// wins. edge and edgeIndex are updated on any match; the result is the index the matching piece
        /// gets in newEdges (-1 when no piece of a split edge matches).
        /// </summary>
        internal int FindMatchingEdge(TrimCurve trim, List<int> edgeIndices, Dictionary<int, int> edgeMap, List<Edge> oldEdges, List<Edge> newEdges,
            List<Point3D> newVertices, Dictionary<int, int> vertexMap, double tolerance, ref int edgeIndex, ref Edge edge)
        {
            int result = -1;
            if (edgeIndices == null)
                return result;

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

        // Keeps the original vertex indices and curve; edgeMap caches the result.
        private static int AddMiddleSubEdge(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, Edge edge, double tolerance)
        {
            if (!edgeMap.TryGetValue(edgeIndex, out int result))
            {
                result = AddEdge(new Edge(edge.Curve, edge.StartPointIndex, edge.EndPointIndex), newEdges, tolerance);
                edgeMap.Add(edgeIndex, result);
            }
            return result;
        }

        // The start vertex is always remapped, the end vertex too unless the piece starts from a vertex.
        private int AddStartSubEdge(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, List<Point3D> newVertices, Dictionary<int, int> vertexMap, Edge edge, double tolerance)
        {
            if (!edgeMap.TryGetValue(edgeIndex, out int result))
            {
                Edge copy = (Edge)edge.Clone();
                copy.StartPointIndex = RemapVertex(edge.StartPointIndex, newVertices, vertexMap, tolerance);
                if (edge.SplitStatus != SplitEdgeStatus.StartFromVertex)
                    copy.EndPointIndex = RemapVertex(edge.EndPointIndex, newVertices, vertexMap, tolerance);
                copy.Parents = null;
                result = AddEdge(copy, newEdges, tolerance);
                edgeMap.Add(edgeIndex, result);
            }
            return result;
        }

        // The end vertex is always remapped, the start vertex too unless the piece ends at a vertex.
        private int AddEndSubEdge(int edgeIndex, List<Edge> newEdges, Dictionary<int, int> edgeMap, List<Point3D> newVertices, Dictionary<int, int> vertexMap, Edge edge, double tolerance)
        {
            if (!edgeMap.TryGetValue(edgeIndex, out int result))
            {
                Edge copy = (Edge)edge.Clone();
                copy.EndPointIndex = RemapVertex(edge.EndPointIndex, newVertices, vertexMap, tolerance);
                if (edge.SplitStatus != SplitEdgeStatus.EndToVertex)
                    copy.StartPointIndex = RemapVertex(edge.StartPointIndex, newVertices, vertexMap, tolerance);
                copy.Parents = null;
                result = AddEdge(copy, newEdges, tolerance);
                edgeMap.Add(edgeIndex, result);
            }
            return result;
        }

        // Index of the edge of the list joining the same vertices along the same curve; else the edge is appended.
        private static int AddEdge(Edge edge, List<Edge> edges, double tolerance)
        {
            for (int index = 0; index < edges.Count; index++)
            {
                bool sameEnds = edges[index].StartPointIndex == edge.StartPointIndex && edges[index].EndPointIndex == edge.EndPointIndex ||
                                edges[index].StartPointIndex == edge.EndPointIndex && edges[index].EndPointIndex == edge.StartPointIndex;
                if (sameEnds && Utility.CompareCurves(edges[index].Curve, edge.Curve, out _, tolerance) == 0)
                    return index;
            }
            edges.Add(edge);
            return edges.Count - 1;
        }

        // Index in newVertices of this solid's vertex oldIndex: the one vertexMap gives, else a vertex
        // within tolerance of it, else a copy appended; the mapping is remembered.
        private int RemapVertex(int oldIndex, List<Point3D> newVertices, Dictionary<int, int> vertexMap, double tolerance)
        {
            if (vertexMap.TryGetValue(oldIndex, out int index))
                return index;

            Point3D vertex = Vertices[oldIndex];
            index = newVertices.FindIndex(p => p != null && Point3D.Distance(p, vertex) <= tolerance);
            if (index == -1)
            {
                index = newVertices.Count;
                newVertices.Add((Point3D)vertex.Clone());
            }
            vertexMap.Add(oldIndex, index);
            return index;
        }

        /// <summary>
        /// Splits trim where end points of the listed edges project strictly inside its edge's domain. Returns
        /// false and leaves curves untouched if edgeIndices is null, curveIndex is -1, no interior point is found,
        /// or the piece counts differ. On success the pieces replace curves[curveIndex] in order and trim becomes
        /// the first piece.
        /// </summary>
        private static bool SplitTrimCurve(List<Edge> edges, List<int> edgeIndices, int curveIndex, List<ICurve> curves, bool useEdgeIndices, ref TrimCurve trim, ref bool split)
        {
            if (edgeIndices == null || curveIndex == -1)
                return false;

            List<double> edgeParams = new List<double>();
            List<double> trimParams = new List<double>();
            bool reversed = false;
            // Parameters are collected in the order the edges are listed. Once one falls below the
            // first collected, the edges run against the trim and later values are prepended, so
            // both lists stay ascending.
            foreach (int vertexEdge in edgeIndices)
            {
                trim.Edge.Project(edges[vertexEdge].Curve.EndPoint, out double param);
                if (!reversed && edgeParams.Count > 0 && param < edgeParams[0])
                    reversed = true;

                // Points at either end are rejected within a millionth of the domain length: a split
                // there would give a piece of zero length.
                Interval domain = trim.Edge.Domain;
                double endTolerance = domain.Length * Utility.TOL6;
                if (!domain.Includes(param, true) || Utility.AreEqual(param, domain.Low, endTolerance) || Utility.AreEqual(param, domain.High, endTolerance))
                    continue;

                // The edge parameter is mapped linearly into the trim's own domain.
                double trimParam = (param - domain.Low) / domain.Length * trim.Domain.Length + trim.Domain.Low;
                Interval trimDomain = trim.Domain;
                double trimEndTolerance = trimDomain.Length * Utility.TOL6;
                if (!trimDomain.Includes(trimParam, true) || Utility.AreEqual(trimParam, trimDomain.Low, trimEndTolerance) || Utility.AreEqual(trimParam, trimDomain.High, trimEndTolerance))
                    continue;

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

            if (!split)
                return false;

            List<ICurve> edgePieces = SplitAtParameters(trim.Edge, edgeParams);
            List<ICurve> trimPieces = SplitAtParameters(trim, trimParams);
            // Edge pieces and trim pieces are paired by position.
            if (edgePieces == null || trimPieces == null || trimPieces.Count != edgePieces.Count)
                return false;

            for (int index = 0; index < trimPieces.Count; index++)
            {
                // With useEdgeIndices each piece takes the index of the matching listed edge (from the end
                // of the list when reversed); otherwise every piece keeps trim.EdgeIndex.
                edgePieces[index].EdgeIndex = useEdgeIndices ? reversed ? edgeIndices[edgeIndices.Count - index - 1] : edgeIndices[index] : trim.EdgeIndex;
                trimPieces[index] = ((Curve)trimPieces[index]).CreateTrimCurve(edgePieces[index]);
                if (index == 0)
                    curves[curveIndex] = trimPieces[index];
                else
                    curves.Insert(curveIndex + index, trimPieces[index]);
            }

            trim = (TrimCurve)curves[curveIndex];
            return true;
        }

        // The parts of the curve between consecutive parameters (ascending, inside its domain); null when a part
        // cannot be made.
        private static List<ICurve> SplitAtParameters(ICurve curve, List<double> parameters)
        {
            List<ICurve> pieces = new List<ICurve>(parameters.Count + 1);
            double start = curve.Domain.Low;
            foreach (double t in parameters)
            {
                if (!curve.SubCurve(start, t, out ICurve piece))
                    return null;
                pieces.Add(piece);
                start = t;
            }
            if (!curve.SubCurve(start, curve.Domain.High, out ICurve last))
                return null;
            pieces.Add(last);
            return pieces;
        }
    }
}
