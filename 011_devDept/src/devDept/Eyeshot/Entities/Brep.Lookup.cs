using System.Collections.Generic;
using System.Text;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        /// <summary>
        /// Index of the vertex of the list that lies within tolerance of vertex; when there is none, vertex is
        /// put in the first free slot (taken off freeVertices) or appended.
        /// </summary>
        internal static int FindOrAddVertex(Vertex vertex, List<Point3D> vertices, double tolerance, ref List<int> freeVertices)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                if (vertices[i] != null && (freeVertices == null || !freeVertices.Contains(i)) && Point3D.Distance(vertices[i], vertex) <= tolerance)
                    return i;
            }

            if (freeVertices != null && freeVertices.Count > 0)
            {
                int slot = freeVertices[0];
                freeVertices.RemoveAt(0);
                vertices[slot] = vertex;
                return slot;
            }

            vertices.Add(vertex);
            return vertices.Count - 1;
        }

        /// <summary>
        /// Index of the edge of the list that joins the same two vertices (either way round) along the same
        /// path as edge; when there is none, edge is put in the first free slot (taken off freeEdges) or appended.
        /// </summary>
        internal static int FindOrAddEdge(Edge edge, List<Edge> edges, StringBuilder log, List<int> freeEdges)
        {
            Point3D mid = edge.Curve.PointAt(edge.Curve.Domain.Mid);
            double tolerance = edge.Curve.Length() * Utility.TOL3;

            for (int i = 0; i < edges.Count; i++)
            {
                Edge other = edges[i];
                if (other == null || other.Curve == null || (freeEdges != null && freeEdges.Contains(i)))
                    continue;

                bool sameEnds = (other.StartPointIndex == edge.StartPointIndex && other.EndPointIndex == edge.EndPointIndex) ||
                                (other.StartPointIndex == edge.EndPointIndex && other.EndPointIndex == edge.StartPointIndex);
                if (!sameEnds)
                    continue;

                other.Curve.ClosestPointTo(mid, out double t);
                if (Point3D.Distance(other.Curve.PointAt(t), mid) <= tolerance)
                {
                    if (log != null) log.AppendLine($"run   : found edge {i}");
                    return i;
                }
            }

            int index;
            if (freeEdges != null && freeEdges.Count > 0)
            {
                index = freeEdges[0];
                freeEdges.RemoveAt(0);
                edges[index] = edge;
            }
            else
            {
                index = edges.Count;
                edges.Add(edge);
            }

            if (log != null) log.AppendLine($"run   : added edge {index}");
            return index;
        }

        /// <summary>
        /// A new edge on the part of edges[curveIndex] that runs from vertex startIndex to vertex endIndex, with
        /// the parents and shell of the old edge; null when the two vertices do not bound a part of the curve in
        /// its direction.
        /// </summary>
        internal static Edge TrimEdge(List<Edge> edges, List<Point3D> vertices, int curveIndex, int startIndex, int endIndex)
        {
            Edge old = edges[curveIndex];
            ICurve curve = old.Curve;

            curve.ClosestPointTo(vertices[startIndex], out double t0);
            curve.ClosestPointTo(vertices[endIndex], out double t1);

            // The end vertex of a closed curve projects on its start parameter: it stands for the end.
            if (startIndex != endIndex && t1 <= t0 && Point3D.Distance(curve.StartPoint, curve.EndPoint) <= Utility.TOL6 * curve.Length())
                t1 = curve.Domain.High;

            if (t1 <= t0 || !curve.SubCurve(t0, t1, out ICurve sub) || sub == null)
                return null;

            sub.EdgeIndex = curve.EdgeIndex;
            Edge trimmed = new Edge(sub, startIndex, endIndex);
            trimmed.ShellIndex = old.ShellIndex;
            if (old.Parents != null)
                trimmed.Parents = (int[])old.Parents.Clone();
            return trimmed;
        }
    }
}
