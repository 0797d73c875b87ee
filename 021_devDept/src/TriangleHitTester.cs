/*
 * Tests triangles either against a single tracked point or along a straight path, and reports
 * contacts by offering candidate heights and points. The point tests (TestHit, HitsAny) pass
 * candidates to TrackedPoint through methods such as TryRaiseMax and TryUpdateFromCandidate. The
 * path tests (RenderTriangle and the Draw methods) turn each contact into a path parameter and
 * pass it to a Boundary. The shared numeric settings live in protected fields. Several
 * shape-dependent pieces are virtual hooks whose base versions return fixed defaults: -1 for
 * GetHeightOffset and GetEdgeHalfWidth, (0,0) for ComputeClipRange, false for CheckShaft and null
 * for CreateVariant.
 */
using System;
using devDept.Eyeshot;

internal class TriangleHitTester : IDisposable {
    /// <summary>
    /// Slope and Intercept place an offset point relative to a facet. The offset is Slope times the
    /// unit horizontal part of the facet normal plus Intercept times the normal, in ComputeFacetHit
    /// and in ProjectFacePlane.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Slope;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Intercept;
    /// <summary>
    /// Subtracted from facet heights in ComputeFacetHit, and added to the path's start Z as the
    /// face and shaft floor in the Draw methods.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Clearance;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double MinBound;
    /// <summary>
    /// Horizontal reach used by the point-versus-box, vertex and edge tests, and the side offset
    /// used by DrawShaftEdge.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Tolerance2;
    /// <summary>
    /// Top of the Z window that DrawVertex accepts above the path start. It is set through
    /// SetRadius.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Radius3;
    /// <summary>
    /// Margin added to both sides of the owner box before RenderTriangle checks the path's start
    /// coordinate.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Span;
    public TriangleHitTester() {
    }
    public virtual void Dispose() {
        
    }
    public double GetMinBound() {
        return MinBound;
    }
    public double GetTolerance() {
        return Tolerance2;
    }
    public double GetRadius() {
        return Radius3;
    }
    /// <summary>
    /// The base version returns null.
    /// </summary>
    public virtual TriangleHitTester CreateVariant(double value) {
        return null;
    }
    /// <summary>
    /// Rejects the triangle when the point, widened by Tolerance2 on each side, misses the owner's
    /// XY box. Z is never tested.
    /// </summary>
    public bool TouchesBounds(Coord3 point, Triangle2 triangle) {
        if (triangle.Owner.Max.X < point.X - Tolerance2) {
            return false;
        }
        if (triangle.Owner.Min.X > point.X + Tolerance2) {
            return false;
        }
        if (triangle.Owner.Max.Y < point.Y - Tolerance2) {
            return false;
        }
        return triangle.Owner.Min.Y <= point.Y + Tolerance2;
    }
    /// <summary>
    /// Same XY test as the Triangle2 overload, but against an explicit box. Z is ignored here too.
    /// </summary>
    public bool TouchesBounds(Coord3 point, Coord3 min, Coord3 max) {
        if (max.X < point.X - Tolerance2) {
            return false;
        }
        if (min.X > point.X + Tolerance2) {
            return false;
        }
        if (max.Y < point.Y - Tolerance2) {
            return false;
        }
        return min.Y <= point.Y + Tolerance2;
    }
    /// <summary>
    /// Plain window overlap, with no Tolerance2 widening. The window bounds are inclusive.
    /// </summary>
    public bool TouchesBounds(Coord3 min, Coord3 max, double minX, double maxX, double minY, double maxY) {
        if (max.X < minX) {
            return false;
        }
        if (min.X > maxX) {
            return false;
        }
        if (max.Y < minY) {
            return false;
        }
        return min.Y <= maxY;
    }
    /// <summary>
    /// Every vertex is tried, so later vertices can still raise the point after an earlier hit. The
    /// result is true if any TryRaiseMax call accepted.
    /// </summary>
    public bool HitsVertices(TrackedPoint point, Triangle2 triangle) {
        var hit = false;
        var e = triangle.Vertices.GetEnumerator();
        while (e.MoveNext()) {
            var vertex = (Coord3)e.Current;
            var distance = point.DistanceTo(vertex);
            if (distance <= Tolerance2) {
                var candidate = new ColoredPoint3D(vertex, TopologyKind.VERTEX);
                // With the base GetHeightOffset of -1, the candidate height is vertex.Z + 1. For
                // example, a vertex at Z 5 offers 6.
                if (point.TryRaiseMax(vertex.Z - GetHeightOffset(distance), candidate)) {
                    hit = true;
                }
            }
        }
        return hit;
    }
    /// <summary>
    /// Only the plane of the triangle is used here. Whether the contact lies inside the triangle is
    /// left to TryUpdateFromCandidate, which also receives the triangle.
    /// </summary>
    public virtual bool ComputeFacetHit(TrackedPoint point, Triangle2 triangle) {
        Coord3 normal;
        // A normal with near-zero Z means a vertical facet. That gives no height under the point,
        // so the result is false.
        if (!NumericHelpers.IsNearZero((normal = triangle.GetAbsoluteNormal()).Z)) {
            // For a level facet, the height is simply vertex 0's Z at the point's XY. Slope,
            // Intercept and Clearance are not applied.
            if (NumericHelpers.IsNearZero(normal.X) && NumericHelpers.IsNearZero(normal.Y)) {
                var item = new ColoredPoint3D(point.X, point.Y, triangle.Vertices[0].Z, TopologyKind.FACET);
                return point.TryUpdateFromCandidate(item.Z, item, triangle);
            }
            // The facet plane is normal·p + offset = 0, with offset taken from vertex 0.
            var offset = -normal.Dot(triangle.Vertices[0]);
            var direction = new Coord3(normal.X, normal.Y, 0.0);
            direction.Normalize2D();
            var center = new Coord3(Slope * direction + Intercept * normal);
            var contact = new ColoredPoint3D((Coord3)point - center);
            // Solves the plane equation for Z at the shifted XY. With normal (1,0,1), vertex 0 at
            // the origin and all three settings at 0, a point at X 2 gives Z = -2, and the
            // candidate height is -2.
            contact.Z = 1.0 / normal.Z * (0.0 - offset - normal.X * contact.X - normal.Y * contact.Y);
            contact.Style = TopologyKind.FACET;
            var height = contact.Z + center.Z - Clearance;
            return point.TryUpdateFromCandidate(height, contact, triangle);
        }
        return false;
    }
    /// <summary>
    /// The edges are (0,1), (1,2) and (2,0). ClipEdge runs only for an edge within Tolerance2,
    /// because the &amp;&amp; stops early.
    /// </summary>
    public virtual bool EdgeHitTest(TrackedPoint point, Triangle2 triangle) {
        var hit = false;
        var index = 0;
        while (index < 3) {
            var first = index;
            var second = (index + 1) % 3;
            var start = triangle.Vertices[first];
            var end = triangle.Vertices[second];
            // Edges whose ends share the same XY, meaning vertical edges, have no 2D direction and
            // are skipped.
            if (!NumericHelpers.IsNearZero(start.X - end.X) || !NumericHelpers.IsNearZero(start.Y - end.Y)) {
                var distance = point.DistanceToLine(start, end);
                if (distance <= Tolerance2 && ClipEdge(point, start, end, distance)) {
                    hit = true;
                }
            }
            index += 1;
        }
        return hit;
    }
    /// <summary>
    /// Vertices and edges are tried only when the facet test did not accept. The edge test also
    /// requires IsBelowMinimum to still hold after the vertex test, which may have raised the
    /// point.
    /// </summary>
    public bool TestHit(TrackedPoint point, Triangle2 triangle) {
        var facetHit = ComputeFacetHit(point, triangle);
        var vertexHit = false;
        var edgeHit = false;
        if (!facetHit) {
            vertexHit = HitsVertices(point, triangle);
            if (point.IsBelowMinimum(triangle)) {
                edgeHit = EdgeHitTest(point, triangle);
            }
        }
        return facetHit | vertexHit | edgeHit;
    }
    public bool HitsAny(TrackedPoint point, EntityCollection collection) {
        var hit = false;
        var e = collection.Entities.GetEnumerator();
        while (e.MoveNext()) {
            // Every entity in the collection is cast to Triangle2. Any other type throws an
            // InvalidCastException.
            var triangle = (Triangle2)e.Current;
            if (!point.IsBelowMinimum(triangle)) {
                continue;
            }
            if (TestHit(point, triangle)) {
                hit = true;
            }
        }
        return hit;
    }
    /// <summary>
    /// Triangles whose owner box lies wholly below the path start are skipped. All three Draw calls
    /// use the non-short-circuit path, so each one adds its contacts to the boundary.
    /// </summary>
    public bool RenderTriangle(SegmentSet segments, Boundary boundary, Triangle2 triangle) {
        var owner = triangle.Owner;
        var min = owner.Min;
        var max = owner.Max;
        var verticesHit = false;
        var faceHit = false;
        var edgesHit = false;
        if (max.Z >= segments.Start.Z) {
            // Only a direction with X near 1 takes the Y window. Any other direction, including
            // -X, is checked with the X window instead.
            if (NumericHelpers.IsNearZero(Math.Abs(segments.Direction.X - 1.0))) {
                var low = min.Y - Span;
                var high = max.Y + Span;
                var start = segments.Start;
                if (start.Y > low && start.Y < high) {
                    verticesHit = DrawVertices(segments, boundary, triangle);
                    faceHit = DrawFace(segments, boundary, triangle);
                    edgesHit = DrawEdges(segments, boundary, triangle);
                }
            } else {
                var low = min.X - Span;
                var high = max.X + Span;
                var start = segments.Start;
                if (start.X > low && start.X < high) {
                    verticesHit = DrawVertices(segments, boundary, triangle);
                    faceHit = DrawFace(segments, boundary, triangle);
                    edgesHit = DrawEdges(segments, boundary, triangle);
                }
            }
        }
        return verticesHit | faceHit | edgesHit;
    }
    public virtual String GetDescription() {
        return StringResolver.Lookup(965905119);
    }
    public virtual bool DrawVertices(SegmentSet segments, Boundary boundary, Triangle2 triangle) {
        var drawn = false;
        var e = triangle.Vertices.GetEnumerator();
        while (e.MoveNext()) {
            if (DrawVertex(segments, boundary, (Coord3)e.Current, TopologyKind.VERTEX)) {
                drawn = true;
            }
        }
        return drawn;
    }
    /// <summary>
    /// Both range bounds are inclusive, and DrawVertex runs only for vertices inside the range.
    /// </summary>
    public virtual bool DrawVerticesInYRange(SegmentSet segments, Boundary boundary, Triangle2 triangle, double minY, double maxY) {
        var drawn = false;
        var vertices = triangle.Vertices;
        var e = vertices.GetEnumerator();
        while (e.MoveNext()) {
            var vertex = (Coord3)e.Current;
            if (vertex.Y >= minY && vertex.Y <= maxY && DrawVertex(segments, boundary, vertex, TopologyKind.VERTEX)) {
                drawn = true;
            }
        }
        return drawn;
    }
    public virtual bool DrawVerticesInXRange(SegmentSet segments, Boundary boundary, Triangle2 triangle, double minX, double maxX) {
        var drawn = false;
        var e = triangle.Vertices.GetEnumerator();
        while (e.MoveNext()) {
            var vertex = (Coord3)e.Current;
            if (vertex.X >= minX && vertex.X <= maxX && DrawVertex(segments, boundary, vertex, TopologyKind.VERTEX)) {
                drawn = true;
            }
        }
        return drawn;
    }
    /// <summary>
    /// The vertex must lie within GetRadius() above the path start. Its horizontal distance from
    /// the path line must not exceed the half-width returned for its height. With the base
    /// half-width of -1, no vertex passes.
    /// </summary>
    protected bool DrawVertex(SegmentSet segments, Boundary boundary, Coord3 vertex, TopologyKind kind) {
        var drawn = false;
        if (vertex.Z >= segments.Start.Z && vertex.Z <= segments.Start.Z + GetRadius()) {
            var foot = vertex.ClosestPointOn2DLine(segments.Start, segments.End - segments.Start);
            var distance = (vertex - foot).Length2D();
            var height = vertex.Z - segments.Start.Z;
            var halfWidth = GetEdgeHalfWidth(height);
            if (distance <= halfWidth) {
                // The path runs through a circle of radius halfWidth around the vertex. With
                // halfWidth 5 and distance 3, reach is 4, so the entry and exit points lie 4 units
                // before and after the foot.
                var reach = Math.Sqrt(NumericHelpers.Square(halfWidth) - NumericHelpers.Square(distance));
                var offset = reach * segments.Direction;
                var before = foot - offset;
                var after = foot + offset;
                var item = new ColoredPoint3D(vertex, kind);
                // The after point goes to ExtendUpper and the before point to ExtendLower. Swapping these would
                // swap the path parameters recorded for the vertex.
                boundary.ExtendUpper(segments.ComputeParameter(after), item);
                boundary.ExtendLower(segments.ComputeParameter(before), item);
                drawn = true;
            }
        }
        return drawn;
    }
    public virtual bool DrawFace(SegmentSet segments, Boundary boundary, Triangle2 triangle) {
        return ProjectFacePlane(Intercept, Clearance, Slope, segments, boundary, triangle);
    }
    /// <summary>
    /// Finds the point on the facet plane whose offset point reaches the path's line at Start.Z +
    /// clearance. That point is kept only if it lies inside the triangle. Only paths that are
    /// exactly parallel to X or to Y are handled; for any other path the result is false.
    /// </summary>
    protected bool ProjectFacePlane(double intercept, double clearance, double slope, SegmentSet segments, Boundary boundary, Triangle2 triangle) {
        var drawn = false;
        var normal = triangle.GetAbsoluteNormal();
        if (normal.IsZero()) {
            return drawn;
        }
        normal.Normalize();
        var direction = new Coord3(normal);
        direction.Z = 0.0;
        direction.Normalize2D();
        var edge1 = triangle.Vertices[1] - triangle.Vertices[0];
        var edge2 = triangle.Vertices[2] - triangle.Vertices[0];
        var dz1 = edge1.Z;
        var dz2 = edge2.Z;
        // Right-hand side of the Z equation u·dz1 + v·dz2 = right. It makes vertex 0 + u·edge1 +
        // v·edge2 + intercept·normal sit at Start.Z + clearance. The Z part of direction is 0, so
        // slope does not appear.
        var right = 0.0 - triangle.Vertices[0].Z - intercept * normal.Z + segments.Start.Z + clearance;
        var u = 0.0;
        var v = 0.0;
        if (segments.Start.Y == segments.End.Y) {
            var dy1 = edge1.Y;
            var dy2 = edge2.Y;
            // Right-hand side of the matching Y equation. It keeps the offset point, which also
            // includes slope·direction, on the path's Y.
            var left = 0.0 - triangle.Vertices[0].Y - intercept * normal.Y - slope * direction.Y + segments.Start.Y;
            if (!NumericHelpers.SolveLineIntersection(dy1, dy2, dz1, dz2, left, right, ref u, ref v)) {
                return drawn;
            }
            var contact = new ColoredPoint3D(triangle.Vertices[0] + u * edge1 + v * edge2);
            contact.Style = TopologyKind.FACET;
            if (!contact.IsInsideTriangle(triangle)) {
                return drawn;
            }
            // The offset point's X, measured from Start.X and divided by the path's X length. With
            // Start.X 0, End.X 10 and an offset X of 4, the parameter is 0.4.
            var parameter = 1.0 / (segments.End.X - segments.Start.X) * (triangle.Vertices[0].X + intercept * normal.X + slope * direction.X - segments.Start.X + u * (triangle.Vertices[1].X - triangle.Vertices[0].X) + v * (triangle.Vertices[2].X - triangle.Vertices[0].X));
            boundary.Extend(parameter, contact);
            drawn = true;
        } else if (segments.Start.X == segments.End.X) {
            var dx1 = edge1.X;
            var dx2 = edge2.X;
            var left = 0.0 - triangle.Vertices[0].X - intercept * normal.X - slope * direction.X + segments.Start.X;
            if (!NumericHelpers.SolveLineIntersection(dx1, dx2, dz1, dz2, left, right, ref u, ref v)) {
                return drawn;
            }
            var contact = new ColoredPoint3D(triangle.Vertices[0] + u * edge1 + v * edge2);
            contact.Style = TopologyKind.FACET;
            if (!contact.IsInsideTriangle(triangle)) {
                return drawn;
            }
            var parameter = 1.0 / (segments.End.Y - segments.Start.Y) * (triangle.Vertices[0].Y + intercept * normal.Y + slope * direction.Y - segments.Start.Y + u * (triangle.Vertices[1].Y - triangle.Vertices[0].Y) + v * (triangle.Vertices[2].Y - triangle.Vertices[0].Y));
            boundary.Extend(parameter, contact);
            drawn = true;
        }
        return drawn;
    }
    public virtual bool DrawEdges(SegmentSet segments, Boundary boundary, Triangle2 triangle) {
        var drawn = false;
        var index = 0;
        while (index < 3) {
            var first = index;
            var second = (index + 1) % 3;
            var from = triangle.Vertices[first];
            var to = triangle.Vertices[second];
            if (DrawEdge(segments, boundary, from, to)) {
                drawn = true;
            }
            index += 1;
        }
        return drawn;
    }
    /// <summary>
    /// The level-edge test runs first. The two shaft tests are tried only when it reports nothing.
    /// An edge that spans the Start.Z + Clearance height can satisfy both shaft conditions.
    /// </summary>
    protected bool DrawEdge(SegmentSet segments, Boundary boundary, Coord3 from, Coord3 to) {
        var drawn = false;
        var start = segments.Start;
        var top = Math.Max(from.Z, to.Z);
        if (top >= start.Z) {
            if (DrawEdgeHorizontal(segments, boundary, from, to)) {
                drawn = true;
            } else {
                if (segments.Start.Z + Clearance <= Math.Max(from.Z, to.Z) && DrawShaftEdge(segments, boundary, from, to)) {
                    drawn = true;
                }
                if (segments.Start.Z + Clearance > Math.Min(from.Z, to.Z) && CheckShaft(segments, boundary, from, to)) {
                    drawn = true;
                }
            }
        }
        return drawn;
    }
    /// <summary>
    /// Applies only to an edge that is level and lies above the path start. The edge is crossed
    /// with the path, then crossed again after being shifted sideways by the half-width for its
    /// height.
    /// </summary>
    protected bool DrawEdgeHorizontal(SegmentSet segments, Boundary boundary, Coord3 from, Coord3 to) {
        var drawn = false;
        var height = from.Z - segments.Start.Z;
        if (height > 0.0 && NumericHelpers.IsNearZero(to.Z - from.Z)) {
            var halfWidth = GetEdgeHalfWidth(height);
            var pathParameter = 0.0;
            var edgeParameter = 0.0;
            if (NumericHelpers.IntersectSegments(from, to, ref edgeParameter, segments.Start, segments.End, ref pathParameter)) {
                var edge = to - from;
                var crossing = from + edgeParameter * edge;
                var offsetEdgeParameter = 0.0;
                var offsetPathParameter = 0.0;
                var flat = new Coord3(edge);
                flat.Z = 0.0;
                flat.Normalize2D();
                var side = flat.Perpendicular();
                // The shifted copy starts at the crossing rather than at from, so
                // offsetEdgeParameter is measured from the crossing, as EmitPoint expects.
                var offsetStart = crossing + halfWidth * side;
                var offsetEnd = offsetStart + edge;
                if (NumericHelpers.IntersectSegments(offsetStart, offsetEnd, ref offsetEdgeParameter, segments.Start, segments.End, ref offsetPathParameter)) {
                    var entry = offsetPathParameter;
                    // The exit is the entry mirrored about the centre crossing. With pathParameter
                    // 0.5 and offsetPathParameter 0.3, the exit is 0.7. The negated edge offset
                    // mirrors the point along the edge in the same way.
                    var exit = pathParameter + (pathParameter - offsetPathParameter);
                    if (EmitPoint(entry, offsetEdgeParameter, crossing, from, edge, segments, boundary, segments.Start.Z, TopologyKind.EDGE_HORIZ)) {
                        drawn = true;
                    }
                    if (EmitPoint(exit, 0.0 - offsetEdgeParameter, crossing, from, edge, segments, boundary, segments.Start.Z, TopologyKind.EDGE_HORIZ)) {
                        drawn = true;
                    }
                }
            }
        }
        return drawn;
    }
    /// <summary>
    /// Same construction as DrawEdgeHorizontal, but it uses Tolerance2 as the side offset, requires
    /// no level edge, and sets the floor at Start.Z + Clearance.
    /// </summary>
    protected bool DrawShaftEdge(SegmentSet segments, Boundary boundary, Coord3 from, Coord3 to) {
        var drawn = false;
        var edgeParameter = 0.0;
        var pathParameter = 0.0;
        if (NumericHelpers.IntersectSegments(from, to, ref edgeParameter, segments.Start, segments.End, ref pathParameter)) {
            var edge = to - from;
            var crossing = from + edgeParameter * edge;
            var flat = new Coord3(edge);
            flat.Z = 0.0;
            flat.Normalize2D();
            var side = flat.Perpendicular();
            var offsetStart = crossing + Tolerance2 * side;
            var offsetEnd = offsetStart + edge;
            var offsetEdgeParameter = 0.0;
            var offsetPathParameter = 0.0;
            if (NumericHelpers.IntersectSegments(offsetStart, offsetEnd, ref offsetEdgeParameter, segments.Start, segments.End, ref offsetPathParameter)) {
                var entry = offsetPathParameter;
                var exit = pathParameter + (pathParameter - offsetPathParameter);
                if (EmitPoint(entry, offsetEdgeParameter, crossing, from, edge, segments, boundary, segments.Start.Z + Clearance, TopologyKind.EDGE_SHAFT)) {
                    drawn = true;
                }
                if (EmitPoint(exit, 0.0 - offsetEdgeParameter, crossing, from, edge, segments, boundary, segments.Start.Z + Clearance, TopologyKind.EDGE_SHAFT)) {
                    drawn = true;
                }
            }
        }
        return drawn;
    }
    protected virtual bool CheckShaft(SegmentSet segments, Boundary boundary, Coord3 from, Coord3 to) {
        return false;
    }
    /// <summary>
    /// The point lies along the edge from the crossing. The final flag tells TryExtendOnEdge whether that point
    /// is at or above the given floor.
    /// </summary>
    protected bool EmitPoint(double parameter, double offset, Coord3 crossing, Coord3 origin, Coord3 edge, SegmentSet segments, Boundary boundary, double floor, TopologyKind kind) {
        var item = new ColoredPoint3D(crossing + offset * edge);
        item.Style = kind;
        return boundary.TryExtendOnEdge(parameter, item, origin, edge, item.Z >= floor);
    }
    /// <summary>
    /// Builds a local frame at the foot of the perpendicular. Its X runs along the edge direction,
    /// its Y is the perpendicular distance, and its Z keeps each endpoint's height.
    /// ComputeClipRange's Item1 is then used as a shift along the edge, and Item2 as the height
    /// offered to the point.
    /// </summary>
    protected bool ClipEdge(TrackedPoint point, Coord3 start, Coord3 end, double distance) {
        var edge = end - start;
        var direction = new Coord3(edge.X, edge.Y, 0.0);
        direction.Normalize2D();
        var foot = point.ClosestPointOn2DLine(start, edge);
        var near = new Coord3((start - foot).Dot(direction), distance, start.Z);
        var far = new Coord3((end - foot).Dot(direction), distance, end.Z);
        var range = ComputeClipRange(near, far);
        var item = new ColoredPoint3D(foot + range.Item1 * direction, TopologyKind.EDGE);
        item.AdjustZAlong(start, edge);
        return point.TryUpdateFromPair(range.Item2, item, start, edge);
    }
    /// <summary>
    /// The base version returns (0,0). The candidate then sits at the foot and offers height 0.
    /// </summary>
    protected virtual Tuple<double, double> ComputeClipRange(Coord3 near, Coord3 far) {
        return new Tuple<double, double>(0.0, 0.0);
    }
    /// <summary>
    /// The base version returns -1.
    /// </summary>
    public virtual double GetHeightOffset(double distance) {
        return -1.0;
    }
    /// <summary>
    /// The base version returns -1. That makes DrawVertex reject every vertex, and shifts
    /// DrawEdgeHorizontal's offset line to the opposite side.
    /// </summary>
    public virtual double GetEdgeHalfWidth(double height) {
        return -1.0;
    }
    public void SetRadius(double radius) {
        Radius3 = radius;
    }
}
