using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        /// <summary>
        /// The two faces of a blended edge (indS0 and StartVertex are the face indices, in the
        /// order the blend uses them) and the tests on the edges around its end vertices.
        /// </summary>
        private sealed class BlendContext
        {
            public Brep From;
            public int indS0;
            public int StartVertex;

            /// <summary>True for an edge bordering one of the two blended faces.</summary>
            public bool IsSingleAdjacent(int edgeIndex)
            {
                return From.Edges[edgeIndex].Parents.Contains(indS0) || From.Edges[edgeIndex].Parents.Contains(StartVertex);
            }

            /// <inheritdoc cref="IsSingleAdjacent"/>
            public bool HasSingleAdjacent(int edgeIndex)
            {
                return IsSingleAdjacent(edgeIndex);
            }

            /// <summary>The faces of an edge other than the two blended faces.</summary>
            public IEnumerable<int> GetOtherParents(int edgeIndex)
            {
                return From.Edges[edgeIndex].Parents.Where(face => face != indS0 && face != StartVertex);
            }

            /// <inheritdoc cref="GetOtherParents"/>
            public IEnumerable<int> EnumerateOtherParents(int edgeIndex)
            {
                return GetOtherParents(edgeIndex);
            }
        }

        /// <summary>
        /// False unless the edge, longer than tolerance, borders two different faces. forward
        /// tells whether the first of them runs the edge in its own direction.
        /// </summary>
        private bool TryGetEdgeFaceOrientation(Edge edge, double tolerance, out bool forward)
        {
            forward = false;
            if (edge.Parents == null || edge.Parents.Length != 2 || edge.Parents[0] == edge.Parents[1] || edge.Curve.Length() <= tolerance)
                return false;

            int edgeIndex = Array.IndexOf(Edges, edge);
            Face face = (edge.ShellIndex == 0 ? Faces : Inners[edge.ShellIndex - 1])[edge.Parents[0]];
            foreach (Loop loop in face.Loops)
            {
                foreach (OrientedEdge segment in loop.Segments)
                {
                    if (segment.CurveIndex == edgeIndex)
                    {
                        forward = segment.Sense == loop.Sense;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Index of the face's parametric surface whose trimming holds the edge, -1 if none.</summary>
        private int FindTrimSurfaceIndex(int edgeIndex, Face face)
        {
            return FindTrim(edgeIndex, face, out TrimCurve _);
        }

        private static int FindTrim(int edgeIndex, Face face, out TrimCurve trim)
        {
            trim = null;
            if (face.Parametric == null)
                return -1;

            for (int i = 0; i < face.Parametric.Length; i++)
            {
                if (face.Parametric[i]?.Trimming == null)
                    continue;

                foreach (ICurve contour in face.Parametric[i].Trimming.ContourList)
                {
                    foreach (ICurve curve in contour.GetIndividualCurves())
                    {
                        if (curve.EdgeIndex == edgeIndex && curve is TrimCurve found)
                        {
                            trim = found;
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// reversed is true when the first face's trim of the edge runs against the edge curve
        /// (read from the second face, inverted, when the first has no such trim).
        /// </summary>
        private void ResolveEdgeReversal(int edgeIndex, Face first, Face second, int firstTrim, int secondTrim, out bool reversed)
        {
            ICurve edgeCurve = Edges[edgeIndex].Curve;
            reversed = false;

            if (firstTrim != -1 && FindTrim(edgeIndex, first, out TrimCurve trim) != -1)
                reversed = RunsAgainst(trim.Edge, edgeCurve);
            else if (secondTrim != -1 && FindTrim(edgeIndex, second, out TrimCurve other) != -1)
                reversed = !RunsAgainst(other.Edge, edgeCurve);
        }

        /// <summary>True when curve starts nearer the end than the start of reference.</summary>
        private static bool RunsAgainst(ICurve curve, ICurve reference)
        {
            return Point3D.Distance(curve.StartPoint, reference.EndPoint) < Point3D.Distance(curve.StartPoint, reference.StartPoint);
        }

        /// <summary>
        /// The sections of a constant radius blend along the edge, one per step of sixteen even
        /// steps of the guide (the edge run in the blend direction): each holds the nearest
        /// support surfaces on both sides and the two contact points, those of the rolling ball
        /// C = P - r (nA + nB) / (1 + nA nB) for a fillet, or the points at distance r towards
        /// them for a chamfer. The blend patch is bounded by the rail on the first supports
        /// (trim 0, idV), its end, the rail on the second supports (trim 2, idW) and its start.
        /// </summary>
        private List<SurfaceBlendData> ComputeBlendSections(Edge edge, List<Surface> supportsA, List<Surface> supportsB, double tolerance, bool isSeam, bool isReversed, double radius, bool isChamfer, out int idV, out int idW, out Surface.JoinBoundary joinBoundary)
        {
            const int steps = 16;
            idV = 0;
            idW = 2;
            joinBoundary = Surface.JoinBoundary.None;

            Curve guide = (Curve)edge.Curve.GetNurbsForm().Clone();
            if (isReversed)
                guide.Reverse();

            Interval domain = guide.Domain;
            List<SurfaceBlendData> sections = new List<SurfaceBlendData>(steps);
            for (int i = 0; i < steps; i++)
            {
                double t = domain.ParameterAt((double)i / steps);
                double next = domain.ParameterAt((double)(i + 1) / steps);
                Point3D point = guide.PointAt(t);
                Vector3D tangent = guide.TangentAt(t);

                Surface left = NearestSupport(supportsA, point, tolerance, out Vector3D normalA);
                Surface right = NearestSupport(supportsB, point, tolerance, out Vector3D normalB);
                if (left == null || right == null)
                    continue;

                double cos = Vector3D.Dot(normalA, normalB);
                // Faces meeting tangentially (cos near 1) leave no edge to blend.
                if (1 + cos < Utility.alsn || 1 - cos < Utility.alsn)
                    continue;

                Point3D center = point - radius / (1 + cos) * (normalA + normalB);
                Point3D contactA = center + radius * normalA;
                Point3D contactB = center + radius * normalB;

                if (isChamfer)
                {
                    contactA = point + radius * Direction(point, contactA);
                    contactB = point + radius * Direction(point, contactB);
                }

                sections.Add(new SurfaceBlendData
                {
                    StartSurface = left,
                    EndSurface = right,
                    Points = new[]
                    {
                        new PointTangent(contactA.X, contactA.Y, contactA.Z, tangent.X, tangent.Y, tangent.Z),
                        new PointTangent(contactB.X, contactB.Y, contactB.Z, tangent.X, tangent.Y, tangent.Z)
                    },
                    StartParam = t,
                    EndParam = next,
                    LeftSurface = isSeam ? right : left,
                    RightSurface = isSeam ? left : right,
                    Guide = guide,
                    Mode = isChamfer ? Surface.BlendMode.Chamfer : Surface.BlendMode.Fillet
                });
            }

            return sections;
        }

        private static Vector3D Direction(Point3D from, Point3D to)
        {
            Vector3D direction = new Vector3D(from, to);
            direction.Normalize();
            return direction;
        }

        /// <summary>The support surface nearest to the point and its unit normal there (null when there is none).</summary>
        private static Surface NearestSupport(List<Surface> supports, Point3D point, double tolerance, out Vector3D normal)
        {
            Surface nearest = null;
            normal = null;
            double best = double.MaxValue;
            foreach (Surface support in supports)
            {
                support.Project(point, tolerance, false, out double u, out double v);
                double distance = Point3D.Distance(support.PointAt(u, v), point);
                if (distance < best)
                {
                    best = distance;
                    nearest = support;
                    normal = support.NormalAt(u, v);
                }
            }
            return nearest;
        }

        /// <summary>
        /// At the chamfered end (start or end vertex of the edge), the blend's end edge (a new
        /// trim, EdgeIndex -2, the one nearest the corner) splits the corner in two: its ends are
        /// added as vertices, and each planar face holding it is marked for a rebuild of its loops.
        /// </summary>
        private static void SplitVertexWithPlanarFace(Edge edge, bool atStart, List<Point3D> vertices, List<Edge> edges, List<Face> faces, double tolerance, ICurve[] trimCurves, bool isReversed)
        {
            Point3D corner = atStart ? edge.Curve.StartPoint : edge.Curve.EndPoint;

            TrimCurve cap = null;
            double best = double.MaxValue;
            foreach (ICurve curve in trimCurves)
            {
                if (curve.EdgeIndex != -2 || !(curve is TrimCurve trim))
                    continue;

                double distance = Point3D.Distance(corner, trim.Edge.PointAt(trim.Edge.Domain.Mid));
                if (distance < best)
                {
                    best = distance;
                    cap = trim;
                }
            }

            if (cap == null)
                return;

            List<int> freeVertices = new List<int>();
            bool split = false;
            foreach (Face face in faces)
            {
                if (face == null || !(face.Surface is PlanarSurf planar) || !cap.Edge.IsInPlane(planar.Plane, tolerance))
                    continue;

                if (!split)
                {
                    Brep.FindOrAddVertex(new Vertex(cap.Edge.StartPoint.X, cap.Edge.StartPoint.Y, cap.Edge.StartPoint.Z), vertices, tolerance, ref freeVertices);
                    Brep.FindOrAddVertex(new Vertex(cap.Edge.EndPoint.X, cap.Edge.EndPoint.Y, cap.Edge.EndPoint.Z), vertices, tolerance, ref freeVertices);
                    split = true;
                }

                face.parametricDirty = true;
            }
        }
    }
}
