/// <summary>
/// Provides 2D geometry helpers as extension methods over DoublePoint, RotatedRectangle, Line,
/// VectorPath segments and StyleRunList: hulls and fitted boxes, containment and intersection
/// tests, Bézier splitting, line–curve intersection, and text output for paths. Many public
/// overloads only unpack their operands into a few private point-based cores (IsOnSegment,
/// Intersects, Intersection, IsParallel, IntersectionParameters), so a change to a core reaches
/// every overload that uses it. MinimumAreaBox chains Distinct, ConvexHull and
/// MinimumAreaBoxOfHull, and curve–line intersection chains IntersectionParameters, SolveCubic and
/// IsOnSegment. Rectangle and line clipping go through a fresh Clipper per call, and polygon
/// containment goes through PathConverter, WindingNumber and IsInside. The class has no fields, so
/// no state is shared between calls.
/// </summary>
internal static class GeometryHelpers {
    /// <summary>
    /// Tests the sign of the cross product of p1→p2 and p1→p3; the strict &gt; makes collinear
    /// points count as not counter-clockwise. Example: (0,0), (1,0), (0,1) gives 1·1 &gt; 0·0,
    /// true; swapping the last two gives false.
    /// </summary>
    private static bool IsCounterClockwise(DoublePoint p1, DoublePoint p2, DoublePoint p3) {
        return (p2.GetX() - p1.GetX()) * (p3.GetY() - p1.GetY()) > (p2.GetY() - p1.GetY()) * (p3.GetX() - p1.GetX());
    }
    public static double Dot(this DoublePoint left, DoublePoint right) {
        return left.GetX() * right.GetX() + left.GetY() * right.GetY();
    }
    public static DoublePoint Add(this DoublePoint left, DoublePoint right) {
        return new DoublePoint(left.GetX() + right.GetX(), left.GetY() + right.GetY());
    }
    public static DoublePoint Subtract(this DoublePoint left, DoublePoint right) {
        return new DoublePoint(left.GetX() - right.GetX(), left.GetY() - right.GetY());
    }
    /// <summary>
    /// Finds the smallest box around a convex hull by trying each hull edge as one side of the box.
    /// For each edge every hull point is projected onto the edge's line; the lowest and highest
    /// projections give that side's two ends, and the point farthest from the line sets the
    /// opposite side. Consecutive entries must be neighbouring hull vertices, with the last one
    /// wrapping round to the first.
    /// </summary>
    private static RotatedRectangle MinimumAreaBoxOfHull(System.Collections.Generic.IReadOnlyList<DoublePoint> hull) {
        // Null or empty input throws; one or two points go straight into a box without any edge
        // search.
        if (hull == null || hull.Count == 0) {
            throw new System.ArgumentException("SET_30", nameof(hull));
        }
        if (hull.Count == 1) {
            return new RotatedRectangle(hull[0], hull[0]);
        }
        if (hull.Count == 2) {
            return new RotatedRectangle(hull[0], hull[1]);
        }
        int index;
        // Keeps its zero-filled start if no edge ever has a point off its line (all hull points
        // collinear), in which case all four returned corners are (0, 0).
        double[] corners = new double[8];
        double dx, dy, projection;
        int edgeIndex;
        double minPointX, minPointY, maxPointX, maxPointY, edgeX, edgeY, projectedX, projectedY, maxDistance;
        int farIndex;
        double bestArea = double.PositiveInfinity;
        // The first edge runs from hull[0] to hull[1]; index is reused below as the scan counter
        // and then reset to the next edge's end point.
        index = 1;
        edgeIndex = 0;
        double farProjectedX = double.NaN;
        double farProjectedY = double.NaN;
        minPointX = double.NaN;
        minPointY = double.NaN;
        maxPointX = double.NaN;
        maxPointY = double.NaN;
        do {
            double minProjection, maxProjection, distance, offsetX, offsetY, area;
            DoublePoint point;
            double inverseLengthSquared, farMaxX, farMaxY, farMinX, farMinY;
            DoublePoint edgeStart = hull[edgeIndex];
            point = hull[index];
            edgeX = point.GetX() - edgeStart.GetX();
            edgeY = point.GetY() - edgeStart.GetY();
            // Dividing by the squared edge length makes each projection a parameter along the
            // edge: 0 at edgeStart and 1 at the edge's end point. A repeated hull point would make
            // this length zero; MinimumAreaBox removes repeats with Distinct before the hull is
            // built.
            inverseLengthSquared = 1d / (edgeX * edgeX + edgeY * edgeY);
            // Starting min at 1 and max at 0 ensures the edge's own end points (projections 0 and
            // 1) update both, so the side always spans at least the whole edge.
            minProjection = 1d;
            maxProjection = 0d;
            maxDistance = 0d;
            farIndex = -1;
            index = 0;
            // Every hull point is scanned for every edge, so the search costs a full pass per edge
            // and is quadratic in hull size.
            for (; index < hull.Count; index++) {
                point = hull[index];
                dx = point.GetX() - edgeStart.GetX();
                dy = point.GetY() - edgeStart.GetY();
                // Worked example on the unit-square hull (0,0), (1,0), (1,1), (0,1) with the first
                // edge: projections are 0, 1, 1, 0 and squared distances 0, 0, 1, 1, so min is
                // (0,0), max is (1,0) and the far point is hull[2], projected to (1,0).
                projection = (dx * edgeX + dy * edgeY) * inverseLengthSquared;
                projectedX = projection * edgeX + edgeStart.GetX();
                projectedY = projection * edgeY + edgeStart.GetY();
                dx = projectedX - point.GetX();
                dy = projectedY - point.GetY();
                distance = dx * dx + dy * dy;
                if (projection < minProjection) {
                    minProjection = projection;
                    minPointX = projectedX;
                    minPointY = projectedY;
                }
                if (projection > maxProjection) {
                    maxProjection = projection;
                    maxPointX = projectedX;
                    maxPointY = projectedY;
                }
                // Strict > keeps the first of equally distant points; any of them gives the same
                // opposite side.
                if (distance > maxDistance) {
                    maxDistance = distance;
                    farProjectedX = projectedX;
                    farProjectedY = projectedY;
                    farIndex = index;
                }
            }
            // Skipped when every point lies on this edge's line, since the box would have no
            // height.
            if (farIndex != -1) {
                DoublePoint farPoint = hull[farIndex];
                // The far point's offset from its own projection is the box's height vector;
                // shifting both ends of the near side by it gives the other two corners. In the
                // unit-square example the offset is (0,1), giving (1,1) and (0,1).
                offsetX = farPoint.GetX() - farProjectedX;
                offsetY = farPoint.GetY() - farProjectedY;
                farMaxX = maxPointX + offsetX;
                farMaxY = maxPointY + offsetY;
                farMinX = minPointX + offsetX;
                farMinY = minPointY + offsetY;
                dx = maxPointX - minPointX;
                dy = maxPointY - minPointY;
                // Squared side length times squared height is the square of the true area, which
                // orders candidates the same way; here it is 1·1 = 1.
                area = (dx * dx + dy * dy) * maxDistance;
                if (area < bestArea) {
                    bestArea = area;
                    corners = new double[]{minPointX, minPointY, maxPointX, maxPointY, farMaxX, farMaxY, farMinX, farMinY};
                }
            }
            edgeIndex++;
            // Wraps the last edge's end back to hull[0], so the loop visits exactly hull.Count
            // edges, the closing edge included.
            index = edgeIndex + 1;
            if (index == hull.Count) {
                index = 0;
            }
        } while (edgeIndex != hull.Count);
        // Corners are passed as far-max, far-min, max, min; for the unit square that is (1,1),
        // (0,1), (1,0), (0,0).
        return new RotatedRectangle(new DoublePoint(corners[4], corners[5]), new DoublePoint(corners[6], corners[7]), new DoublePoint(corners[2], corners[3]), new DoublePoint(corners[0], corners[1]));
    }
    /// <summary>
    /// Removes repeated points with Distinct, using DoublePoint's equality, before building the
    /// hull, and materializes the hull as a list for indexed access. Null or empty input throws.
    /// </summary>
    public static RotatedRectangle MinimumAreaBox(System.Collections.Generic.IEnumerable<DoublePoint> points) {
        if (points != null ? !System.Linq.Enumerable.Any<DoublePoint>(points) : true) {
            throw new System.ArgumentException("SET_31", nameof(points));
        }
        return MinimumAreaBoxOfHull(System.Linq.Enumerable.ToList<DoublePoint>(ConvexHull(System.Linq.Enumerable.Distinct<DoublePoint>(points))));
    }
    /// <summary>
    /// Fits a box to the points' least-squares direction instead of to the axes. The angle is atan2
    /// of the x–y covariance sum and the x variance sum, both taken about the mean; the points are
    /// rotated, boxed by their min and max coordinates, and the box is rotated back with the
    /// inverse matrix. At least two points are required.
    /// </summary>
    public static RotatedRectangle AlignedBoundingBox(System.Collections.Generic.IReadOnlyList<DoublePoint> points) {
        int index;
        double cos, sin;
        DoublePoint[] rotated;
        double covariance, variance, dx;
        if (points == null || points.Count < 2) {
            throw new System.ArgumentException("SET_32", nameof(points));
        }
        double meanX = System.Linq.Enumerable.Average<DoublePoint>(points, (DoublePoint p) => p.GetX());
        double meanY = System.Linq.Enumerable.Average<DoublePoint>(points, (DoublePoint p) => p.GetY());
        covariance = 0d;
        variance = 0d;
        double dy;
        DoublePoint point;
        for (index = 0; index < points.Count; index++) {
            point = points[index];
            dx = point.GetX() - meanX;
            dy = point.GetY() - meanY;
            covariance += dx * dy;
            variance += dx * dx;
        }
        // Example: (0,0), (1,1), (2,2) have mean (1,1), covariance sum 2 and variance sum 2, so
        // the angle is atan2(2, 2), 45 degrees. If every x is equal both sums are 0 and atan2(0,
        // 0) is 0, so no rotation takes place.
        double angle = System.Math.Atan2(covariance, variance);
        cos = System.Math.Cos(angle);
        sin = System.Math.Sin(angle);
        TransformMatrix rotation = new TransformMatrix(cos, -sin, 0d, sin, cos, 0d, 0d, 0d, 1d);
        rotated = System.Linq.Enumerable.ToArray<DoublePoint>(System.Linq.Enumerable.Select<DoublePoint, DoublePoint>(points, (DoublePoint p) => rotation.Transform(p)));
        RotatedRectangle box = new RotatedRectangle(System.Linq.Enumerable.Min<DoublePoint>(rotated, (DoublePoint p) => p.GetX()), System.Linq.Enumerable.Min<DoublePoint>(rotated, (DoublePoint p) => p.GetY()), System.Linq.Enumerable.Max<DoublePoint>(rotated, (DoublePoint p) => p.GetX()), System.Linq.Enumerable.Max<DoublePoint>(rotated, (DoublePoint p) => p.GetY()));
        // The sine terms swap sign, giving the transpose of the first rotation, which for a
        // rotation is its inverse; it carries the box back to the original frame.
        TransformMatrix inverse = new TransformMatrix(cos, sin, 0d, -sin, cos, 0d, 0d, 0d, 1d);
        return inverse.Transform(box);
    }
    /// <summary>
    /// Graham scan. Points are sorted by x then y and the first becomes the pivot; the others are
    /// keyed by their angle from the pivot, and points sharing an angle are cut to the farthest.
    /// Candidates are then walked in angle order on a stack, popping while the two top points and
    /// the new one fail to turn counter-clockwise. The input is enumerated several times (Any,
    /// Count, the sort), so it must yield the same sequence each time.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<DoublePoint> ConvexHull(System.Collections.Generic.IEnumerable<DoublePoint> points) {
        if (points != null ? !System.Linq.Enumerable.Any<DoublePoint>(points) : true) {
            throw new System.ArgumentException("SET_35", nameof(points));
        }
        // Fewer than three points come back as the same sequence that was passed in, unsorted.
        if (System.Linq.Enumerable.Count<DoublePoint>(points) < 3) {
            return points;
        }
        System.Collections.Generic.Stack<DoublePoint> hull = new System.Collections.Generic.Stack<DoublePoint>();
        System.Collections.Generic.List<DoublePoint> candidates = System.Linq.Enumerable.ToList<DoublePoint>(System.Linq.Enumerable.ThenBy<DoublePoint, double>(System.Linq.Enumerable.OrderBy<DoublePoint, double>(points, (DoublePoint p) => p.GetX()), (DoublePoint p) => p.GetY()));
        // Lowest x, then lowest y, so every other point lies at or to the right of the pivot and
        // its atan2 angle is above -π/2 and at most π/2; the remainder taken in Angle leaves such
        // values unchanged.
        DoublePoint origin = candidates[0];
        System.Linq.IOrderedEnumerable<System.Linq.IGrouping<double, DoublePoint>> groups = System.Linq.Enumerable.OrderBy<System.Linq.IGrouping<double, DoublePoint>, double>(System.Linq.Enumerable.GroupBy<DoublePoint, double>(System.Linq.Enumerable.Skip<DoublePoint>(candidates, 1), (DoublePoint p) => Angle(origin, p)), (System.Linq.IGrouping<double, DoublePoint> group) => group.Key);
        candidates = new System.Collections.Generic.List<DoublePoint>();
        // Exact floating-point equality of angles decides which points share a ray; within a group
        // only the farthest survives, since nearer points on the same ray cannot be hull vertices.
        foreach (System.Linq.IGrouping<double, DoublePoint> group in groups) {
            if (System.Linq.Enumerable.Count<DoublePoint>(group) == 1) {
                candidates.Add(System.Linq.Enumerable.First<DoublePoint>(group));
            } else {
                candidates.Add(System.Linq.Enumerable.First<DoublePoint>(System.Linq.Enumerable.OrderByDescending<DoublePoint, double>(group, (DoublePoint p) => {
                    double dx = p.GetX() - origin.GetX();
                    double dy = p.GetY() - origin.GetY();
                    return dx * dx + dy * dy;
                })));
            }
        }
        // Every non-pivot point had one angle, so the hull is just the pivot and the farthest
        // point on that ray.
        if (candidates.Count < 2) {
            return new DoublePoint[]{origin, candidates[0]};
        }
        hull.Push(origin);
        hull.Push(candidates[0]);
        hull.Push(candidates[1]);
        for (int index = 2; index < candidates.Count; index++) {
            DoublePoint point = candidates[index];
            // Stack enumeration starts at the top, so ElementAt(hull, 1) is the point just below
            // the top. A zero cross product also pops, dropping points in the middle of a straight
            // run.
            while (hull.Count > 1 && !IsCounterClockwise(System.Linq.Enumerable.ElementAt<DoublePoint>(hull, 1), hull.Peek(), point)) {
                hull.Pop();
            }
            hull.Push(point);
        }
        // The stack is returned as is; enumerating it yields the last pushed point first and the
        // pivot last, and MinimumAreaBoxOfHull accepts this because it only needs neighbours to be
        // adjacent.
        return hull;
    }
    /// <summary>
    /// Decides point-in-rectangle, with inclusive choosing whether points on the boundary count. A
    /// rectangle whose Angle is within 1e-05 of zero uses a direct range test; otherwise the point
    /// is joined to each side, and the four triangle areas add up to the rectangle's area only when
    /// the point is inside or on it.
    /// </summary>
    public static bool Contains(this RotatedRectangle rectangle, DoublePoint point, bool inclusive) {
        if (System.Math.Abs(rectangle.Angle()) < 1e-05) {
            if (inclusive) {
                // The y test takes MaxY as the lower limit and MinY as the upper, the same
                // ordering that the axis-aligned branch of Intersects and the bounds check in
                // IntersectionParameters use.
                return point.GetX() >= rectangle.MinX() && point.GetX() <= rectangle.MaxX() && point.GetY() >= rectangle.MaxY() && point.GetY() <= rectangle.MinY();
            }
            return point.GetX() > rectangle.MinX() && point.GetX() < rectangle.MaxX() && point.GetY() > rectangle.MaxY() && point.GetY() < rectangle.MinY();
        }
        // The sides are taken in the cycle ThirdCorner, FirstCorner, SecondCorner, FourthCorner.
        // Example: for a unit square and its centre each triangle has area 0.25, summing to 1,
        // equal to Area(); a point outside makes the sum larger.
        double area1 = TriangleArea(rectangle.ThirdCorner(), point, rectangle.FirstCorner());
        double area2 = TriangleArea(rectangle.FirstCorner(), point, rectangle.SecondCorner());
        double area3 = TriangleArea(rectangle.SecondCorner(), point, rectangle.FourthCorner());
        double area4 = TriangleArea(rectangle.FourthCorner(), point, rectangle.ThirdCorner());
        if (area1 + area2 + area3 + area4 - rectangle.Area() > 1e-05) {
            return false;
        }
        // A near-zero triangle means the point lies on that side's line, and having passed the
        // area test, on the side itself, which is the boundary case that inclusive decides.
        if (area1 < 1e-05 || area2 < 1e-05 || area3 < 1e-05 || area4 < 1e-05) {
            return inclusive;
        }
        return true;
    }
    /// <summary>
    /// Tests only the four corners of other; since a rectangle is convex, all four corners inside
    /// means all of other is inside.
    /// </summary>
    public static bool Contains(this RotatedRectangle rectangle, RotatedRectangle other, bool inclusive) {
        if (!Contains(rectangle, other.ThirdCorner(), inclusive)) {
            return false;
        }
        if (!Contains(rectangle, other.SecondCorner(), inclusive)) {
            return false;
        }
        if (!Contains(rectangle, other.FourthCorner(), inclusive)) {
            return false;
        }
        if (!Contains(rectangle, other.FirstCorner(), inclusive)) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Decides whether two rectangles overlap. When both are near axis-aligned it uses an interval
    /// separation test; otherwise it tries a quick rejection on their axis-aligned bounds, then any
    /// corner strictly inside the other rectangle, then every pairing of a side of first with a
    /// side of second through the segment Intersects.
    /// </summary>
    public static bool Intersects(this RotatedRectangle first, RotatedRectangle second) {
        if (System.Math.Abs(first.Angle()) < 1e-05 && System.Math.Abs(second.Angle()) < 1e-05) {
            if (first.MinX() > second.MaxX() || second.MinX() > first.MaxX()) {
                return false;
            }
            // Separation along y; as in Contains, MinY is compared as the upper end and MaxY as
            // the lower.
            if (first.MinY() < second.MaxY() || second.MinY() < first.MaxY()) {
                return false;
            }
            return true;
        }
        RotatedRectangle firstBounds = ToAxisAligned(first);
        RotatedRectangle secondBounds = ToAxisAligned(second);
        // The recursive call happens only when both bounds report a near-zero angle, so it goes to
        // the axis-aligned branch above and recurses no further.
        if (System.Math.Abs(firstBounds.Angle()) < 1e-05 && System.Math.Abs(secondBounds.Angle()) < 1e-05 && !Intersects(firstBounds, secondBounds)) {
            return false;
        }
        // Strict containment (false) is used, so a corner lying exactly on the other's side is
        // left to the side-crossing tests below.
        if (Contains(first, second.ThirdCorner(), false)) {
            return true;
        }
        if (Contains(first, second.SecondCorner(), false)) {
            return true;
        }
        if (Contains(first, second.FirstCorner(), false)) {
            return true;
        }
        if (Contains(first, second.FourthCorner(), false)) {
            return true;
        }
        if (Contains(second, first.ThirdCorner(), false)) {
            return true;
        }
        if (Contains(second, first.SecondCorner(), false)) {
            return true;
        }
        if (Contains(second, first.FirstCorner(), false)) {
            return true;
        }
        if (Contains(second, first.FourthCorner(), false)) {
            return true;
        }
        // The sixteen tests pair each of first's four sides with each of second's four sides.
        if (Intersects(first.ThirdCorner(), first.FourthCorner(), second.ThirdCorner(), second.FourthCorner())) {
            return true;
        }
        if (Intersects(first.ThirdCorner(), first.FourthCorner(), second.FourthCorner(), second.SecondCorner())) {
            return true;
        }
        if (Intersects(first.ThirdCorner(), first.FourthCorner(), second.SecondCorner(), second.FirstCorner())) {
            return true;
        }
        if (Intersects(first.ThirdCorner(), first.FourthCorner(), second.FirstCorner(), second.ThirdCorner())) {
            return true;
        }
        if (Intersects(first.FourthCorner(), first.SecondCorner(), second.ThirdCorner(), second.FourthCorner())) {
            return true;
        }
        if (Intersects(first.FourthCorner(), first.SecondCorner(), second.FourthCorner(), second.SecondCorner())) {
            return true;
        }
        if (Intersects(first.FourthCorner(), first.SecondCorner(), second.SecondCorner(), second.FirstCorner())) {
            return true;
        }
        if (Intersects(first.FourthCorner(), first.SecondCorner(), second.FirstCorner(), second.ThirdCorner())) {
            return true;
        }
        if (Intersects(first.SecondCorner(), first.FirstCorner(), second.ThirdCorner(), second.FourthCorner())) {
            return true;
        }
        if (Intersects(first.SecondCorner(), first.FirstCorner(), second.FourthCorner(), second.SecondCorner())) {
            return true;
        }
        if (Intersects(first.SecondCorner(), first.FirstCorner(), second.SecondCorner(), second.FirstCorner())) {
            return true;
        }
        if (Intersects(first.SecondCorner(), first.FirstCorner(), second.FirstCorner(), second.ThirdCorner())) {
            return true;
        }
        if (Intersects(first.FirstCorner(), first.ThirdCorner(), second.ThirdCorner(), second.FourthCorner())) {
            return true;
        }
        if (Intersects(first.FirstCorner(), first.ThirdCorner(), second.FourthCorner(), second.SecondCorner())) {
            return true;
        }
        if (Intersects(first.FirstCorner(), first.ThirdCorner(), second.SecondCorner(), second.FirstCorner())) {
            return true;
        }
        if (Intersects(first.FirstCorner(), first.ThirdCorner(), second.FirstCorner(), second.ThirdCorner())) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns null when the rectangles do not overlap; otherwise builds a box from the per-axis
    /// maxima of the two ThirdCorner points and the minima of the two SecondCorner points. Example:
    /// ThirdCorner (0,0) and (2,1) with SecondCorner (4,4) and (6,5) give the values 2, 1, 4, 4.
    /// </summary>
    public static System.Nullable<RotatedRectangle> Intersection(this RotatedRectangle first, RotatedRectangle second) {
        if (!Intersects(first, second)) {
            return default(System.Nullable<RotatedRectangle>);
        }
        return new System.Nullable<RotatedRectangle>(new RotatedRectangle(System.Math.Max(first.ThirdCorner().GetX(), second.ThirdCorner().GetX()), System.Math.Max(first.ThirdCorner().GetY(), second.ThirdCorner().GetY()), System.Math.Min(first.SecondCorner().GetX(), second.SecondCorner().GetX()), System.Math.Min(first.SecondCorner().GetY(), second.SecondCorner().GetY())));
    }
    /// <summary>
    /// Builds the four-number box from the smallest and largest x and y over all four corners, so
    /// the result encloses the rectangle at any angle.
    /// </summary>
    public static RotatedRectangle ToAxisAligned(this RotatedRectangle rectangle) {
        DoublePoint[] corners = new DoublePoint[]{rectangle.ThirdCorner(), rectangle.FourthCorner(), rectangle.FirstCorner(), rectangle.SecondCorner()};
        return new RotatedRectangle(System.Linq.Enumerable.Min<DoublePoint>(corners, (DoublePoint p) => p.GetX()), System.Linq.Enumerable.Min<DoublePoint>(corners, (DoublePoint p) => p.GetY()), System.Linq.Enumerable.Max<DoublePoint>(corners, (DoublePoint p) => p.GetX()), System.Linq.Enumerable.Max<DoublePoint>(corners, (DoublePoint p) => p.GetY()));
    }
    /// <summary>
    /// rhw() and rhx() become the ends of a two-point open path that Clipper intersects with the
    /// rectangle.
    /// </summary>
    public static bool Intersects(this RotatedRectangle rectangle, Line line) {
        return Intersects(rectangle, line.rhw(), line.rhx());
    }
    /// <summary>
    /// Returns a Line from the first two vertices of the single clipped piece, or null when nothing
    /// remains; the private helper throws if the clip yields more than one piece.
    /// </summary>
    public static System.Nullable<Line> Intersection(this RotatedRectangle rectangle, Line line) {
        DoublePoint[] points = Intersection(rectangle, line.rhw(), line.rhx());
        if (points != null) {
            return new System.Nullable<Line>(new Line(points[0], points[1]));
        }
        return default(System.Nullable<Line>);
    }
    /// <summary>
    /// Clips every line against the rectangle in one Clipper run: the rectangle is added once as
    /// PolyKind.Clip and each line as a PolyKind.Subject path. Each polyline in result.idy becomes
    /// one Line from its first two vertices, with every coordinate divided by 10000. A failed run
    /// and a run with no surviving pieces both give an empty list.
    /// </summary>
    public static System.Collections.Generic.List<Line> Intersection(this RotatedRectangle rectangle, System.Collections.Generic.List<Line> lines) {
        Clipper clipper = new Clipper(0);
        clipper.qwg(System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(rectangle)), PolyKind.Clip, true);
        PolylineTree result;
        System.Collections.Generic.List<Line> clipped;
        foreach (Line line in lines) {
            clipper.qwg(PathConverter.vvf(line), PolyKind.Subject, false);
        }
        result = new PolylineTree();
        if (clipper.ows(ClipOperation.Intersection, result, FillRule.EvenOdd)) {
            clipped = new System.Collections.Generic.List<Line>();
            foreach (Polyline polyline in result.idy) {
                clipped.Add(new Line(new DoublePoint(polyline.ieh()[0].ipu / 10000d, polyline.ieh()[0].ipv / 10000d), new DoublePoint(polyline.ieh()[1].ipu / 10000d, polyline.ieh()[1].ipv / 10000d)));
            }
            return clipped;
        }
        return new System.Collections.Generic.List<Line>();
    }
    /// <summary>
    /// End points count as on the line, within the 1e-05 tolerances of IsOnSegment.
    /// </summary>
    public static bool Contains(this Line line, DoublePoint point) {
        return IsOnSegment(line.rhw(), line.rhx(), point);
    }
    /// <summary>
    /// These overloads pass rhw()/rhx() of a Line and Start()/End() of a LineSegment to the private
    /// point-based cores, so they behave exactly like those cores.
    /// </summary>
    public static bool Intersects(this Line line, Line other) {
        return Intersects(line.rhw(), line.rhx(), other.rhw(), other.rhx());
    }
    public static bool Intersects(this Line line, VectorPath.LineSegment segment) {
        return Intersects(line.rhw(), line.rhx(), segment.Start(), segment.End());
    }
    public static System.Nullable<DoublePoint> Intersection(this Line line, Line other) {
        return Intersection(line.rhw(), line.rhx(), other.rhw(), other.rhx());
    }
    public static System.Nullable<DoublePoint> Intersection(this Line line, VectorPath.LineSegment segment) {
        return Intersection(line.rhw(), line.rhx(), segment.Start(), segment.End());
    }
    public static bool IsParallel(this Line line, Line other) {
        return IsParallel(line.rhw(), line.rhx(), other.rhw(), other.rhx());
    }
    public static bool IsParallel(this Line line, VectorPath.LineSegment segment) {
        return IsParallel(line.rhw(), line.rhx(), segment.Start(), segment.End());
    }
    /// <summary>
    /// Swaps the argument order so both directions share the rectangle-first code.
    /// </summary>
    public static System.Nullable<Line> Intersection(this Line line, RotatedRectangle rectangle) {
        return Intersection(rectangle, line);
    }
    public static bool Intersects(this Line line, RotatedRectangle rectangle) {
        return Intersects(rectangle, line);
    }
    public static bool Contains(this VectorPath.LineSegment segment, DoublePoint point) {
        return IsOnSegment(segment.Start(), segment.End(), point);
    }
    public static bool Intersects(this VectorPath.LineSegment segment, VectorPath.LineSegment other) {
        return Intersects(segment.Start(), segment.End(), other.Start(), other.End());
    }
    public static bool Intersects(this VectorPath.LineSegment segment, Line line) {
        return Intersects(segment.Start(), segment.End(), line.rhw(), line.rhx());
    }
    public static System.Nullable<DoublePoint> Intersection(this VectorPath.LineSegment segment, VectorPath.LineSegment other) {
        return Intersection(segment.Start(), segment.End(), other.Start(), other.End());
    }
    public static System.Nullable<DoublePoint> Intersection(this VectorPath.LineSegment segment, Line line) {
        return Intersection(segment.Start(), segment.End(), line.rhw(), line.rhx());
    }
    public static bool IsParallel(this VectorPath.LineSegment segment, VectorPath.LineSegment other) {
        return IsParallel(segment.Start(), segment.End(), other.Start(), other.End());
    }
    public static bool IsParallel(this VectorPath.LineSegment segment, Line line) {
        return IsParallel(segment.Start(), segment.End(), line.rhw(), line.rhx());
    }
    /// <summary>
    /// Decides whether point lies on the segment from start to end, end points included.
    /// Near-vertical and near-horizontal segments are handled first so the ratio test below never
    /// divides by a tiny difference.
    /// </summary>
    private static bool IsOnSegment(DoublePoint start, DoublePoint end, DoublePoint point) {
        if (System.Math.Abs(end.GetX() - start.GetX()) < 1e-05) {
            // The point must match x within 1e-05, and its y must not be on the same side of both
            // end points: signs -1 and 1 (between) or a 0 (at an end) differ, while two equal
            // signs (beyond an end) give 0 and fail.
            return System.Math.Abs(point.GetX() - end.GetX()) < 1e-05 && System.Math.Abs(System.Math.Sign(point.GetY() - end.GetY()) - System.Math.Sign(point.GetY() - start.GetY())) > 1e-05;
        }
        if (System.Math.Abs(end.GetY() - start.GetY()) < 1e-05) {
            return System.Math.Abs(point.GetY() - end.GetY()) < 1e-05 && System.Math.Abs(System.Math.Sign(point.GetX() - end.GetX()) - System.Math.Sign(point.GetX() - start.GetX())) > 1e-05;
        }
        // Each ratio is the point's position as a fraction of the segment on one axis; they agree
        // only when the point is on the segment's line. Example: start (0,0), end (2,4), point
        // (1,2) gives 0.5 and 0.5, on the segment; (3,6) gives 1.5 for both and fails the range
        // check.
        double ratioX = (point.GetX() - start.GetX()) / (end.GetX() - start.GetX());
        double ratioY = (point.GetY() - start.GetY()) / (end.GetY() - start.GetY());
        if (System.Math.Abs(ratioX - ratioY) > 1e-05) {
            return false;
        }
        // The lower bound is exact while the upper allows 1e-05 past the end.
        return ratioX >= 0d && ratioX - 1d <= 1e-05;
    }
    /// <summary>
    /// Strict straddle test: each segment's end points must lie on opposite sides of the other's
    /// line. A point exactly on a line counts as not counter-clockwise, so collinear overlapping
    /// segments are not reported as intersecting.
    /// </summary>
    public static bool Intersects(DoublePoint start1, DoublePoint end1, DoublePoint start2, DoublePoint end2) {
        return IsCounterClockwise(start1, end1, start2) != IsCounterClockwise(start1, end1, end2) && !(IsCounterClockwise(start2, end2, start1) == IsCounterClockwise(start2, end2, end1));
    }
    /// <summary>
    /// Returns null unless the segments straddle each other, then solves the two lines in
    /// slope-intercept form. A near-vertical segment has a NaN slope and its x as the second item,
    /// so that x is used directly and y is read from the other line.
    /// </summary>
    private static System.Nullable<DoublePoint> Intersection(DoublePoint start1, DoublePoint end1, DoublePoint start2, DoublePoint end2) {
        if (!Intersects(start1, end1, start2, end2)) {
            return default(System.Nullable<DoublePoint>);
        }
        System.ValueTuple<double, double> firstLine = LineCoefficients(start1, end1);
        double firstSlope = firstLine.Item1;
        double firstIntercept = firstLine.Item2;
        System.ValueTuple<double, double> secondLine = LineCoefficients(start2, end2);
        double secondSlope = secondLine.Item1;
        double secondIntercept = secondLine.Item2;
        double firstVerticalX, secondVerticalX, x, firstVerticalY;
        if (double.IsNaN(firstSlope)) {
            firstVerticalX = firstIntercept;
            firstVerticalY = secondSlope * firstVerticalX + secondIntercept;
            return new System.Nullable<DoublePoint>(new DoublePoint(firstVerticalX, firstVerticalY));
        }
        double secondVerticalY;
        if (double.IsNaN(secondSlope)) {
            secondVerticalX = secondIntercept;
            secondVerticalY = firstSlope * secondVerticalX + firstIntercept;
            return new System.Nullable<DoublePoint>(new DoublePoint(secondVerticalX, secondVerticalY));
        }
        // Example: y = 2x + 1 and y = -x + 4 meet at x = (4 - 1) / (2 - (-1)) = 1, y = 3.
        x = (secondIntercept - firstIntercept) / (firstSlope - secondSlope);
        double y = firstSlope * x + firstIntercept;
        return new System.Nullable<DoublePoint>(new DoublePoint(x, y));
    }
    /// <summary>
    /// Clips one open segment against the rectangle. No surviving piece gives null, one piece gives
    /// its first two vertices divided by 10000, and more than one throws; a failed Clipper run also
    /// gives null.
    /// </summary>
    private static DoublePoint[] Intersection(RotatedRectangle rectangle, DoublePoint start, DoublePoint end) {
        Clipper clipper = new Clipper(0);
        clipper.qwg(System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(rectangle)), PolyKind.Clip, true);
        clipper.qwg(new System.Collections.Generic.List<IntPoint>(){PathConverter.vvf(start), PathConverter.vvf(end)}, PolyKind.Subject, false);
        PolylineTree result = new PolylineTree();
        if (clipper.ows(ClipOperation.Intersection, result, FillRule.EvenOdd)) {
            if (result.idy.Count == 0) {
                return null;
            }
            if (result.idy.Count == 1) {
                Polyline polyline = result.idy[0];
                return new DoublePoint[]{new DoublePoint(polyline.ieh()[0].ipu / 10000d, polyline.ieh()[0].ipv / 10000d), new DoublePoint(polyline.ieh()[1].ipu / 10000d, polyline.ieh()[1].ipv / 10000d)};
            }
            throw new System.ArgumentException("TEXT_24");
        }
        return null;
    }
    /// <summary>
    /// True only when the Clipper run succeeds and at least one piece of the segment remains.
    /// </summary>
    public static bool Intersects(RotatedRectangle rectangle, DoublePoint start, DoublePoint end) {
        Clipper clipper = new Clipper(0);
        clipper.qwg(System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(rectangle)), PolyKind.Clip, true);
        clipper.qwg(new System.Collections.Generic.List<IntPoint>(){PathConverter.vvf(start), PathConverter.vvf(end)}, PolyKind.Subject, false);
        PolylineTree result = new PolylineTree();
        return clipper.ows(ClipOperation.Intersection, result, FillRule.EvenOdd) && result.idy.Count > 0;
    }
    /// <summary>
    /// Compares the cross product of the two direction vectors with an absolute 1e-05, so the
    /// tolerance does not scale with segment length and longer segments must be closer in angle to
    /// count as parallel.
    /// </summary>
    private static bool IsParallel(DoublePoint start1, DoublePoint end1, DoublePoint start2, DoublePoint end2) {
        return System.Math.Abs((end1.GetY() - start1.GetY()) * (end2.GetX() - start2.GetX()) - (end2.GetY() - start2.GetY()) * (end1.GetX() - start1.GetX())) < 1e-05;
    }
    /// <summary>
    /// Splits the cubic at parameter t by repeated linear interpolation (de Casteljau). Each level
    /// has one point fewer than the level above; the left half takes the first point of each level
    /// and the right half the last point of each level in reverse. Example: (0,0), (0,2), (2,2),
    /// (2,0) at t = 0.5 gives (0,1),(1,2),(2,1), then (0.5,1.5),(1.5,1.5), then (1,1.5), so the
    /// halves are (0,0),(0,1),(0.5,1.5),(1,1.5) and (1,1.5),(1.5,1.5),(2,1),(2,0).
    /// </summary>
    public static System.ValueTuple<VectorPath.CubicSegment, VectorPath.CubicSegment> SplitBezier(this VectorPath.CubicSegment curve, double t) {
        DoublePoint[][] levels = new DoublePoint[4][];
        levels[0] = new DoublePoint[]{curve.StartPoint(), curve.Control1(), curve.Control2(), curve.EndPoint()};
        levels[1] = new DoublePoint[3];
        levels[2] = new DoublePoint[2];
        levels[3] = new DoublePoint[1];
        for (int level = 1; level <= 3; level++) {
            for (int index = 0; index <= 3 - level; index++) {
                double x = (1d - t) * levels[level - 1][index].GetX() + t * levels[level - 1][index + 1].GetX();
                double y = (1d - t) * levels[level - 1][index].GetY() + t * levels[level - 1][index + 1].GetY();
                levels[level][index] = new DoublePoint(x, y);
            }
        }
        return new System.ValueTuple<VectorPath.CubicSegment, VectorPath.CubicSegment>(new VectorPath.CubicSegment(levels[0][0], levels[1][0], levels[2][0], levels[3][0]), new VectorPath.CubicSegment(levels[3][0], levels[2][1], levels[1][2], levels[0][3]));
    }
    public static bool Intersects(this VectorPath.CubicSegment curve, Line line) {
        return Intersects(curve, line.rhw(), line.rhx());
    }
    public static bool Intersects(this VectorPath.CubicSegment curve, VectorPath.LineSegment segment) {
        return Intersects(curve, segment.Start(), segment.End());
    }
    /// <summary>
    /// Runs the full intersection and checks for any surviving point, so a Line is treated as the
    /// segment between its two points here too.
    /// </summary>
    private static bool Intersects(VectorPath.CubicSegment curve, DoublePoint start, DoublePoint end) {
        return Intersection(curve, start, end).Length != 0;
    }
    public static DoublePoint[] Intersection(this VectorPath.CubicSegment curve, Line line) {
        return Intersection(curve, line.rhw(), line.rhx());
    }
    public static DoublePoint[] Intersection(this VectorPath.CubicSegment curve, VectorPath.LineSegment segment) {
        return Intersection(curve, segment.Start(), segment.End());
    }
    /// <summary>
    /// Turns each root parameter into a curve point with EvaluateCubic on each axis, then keeps
    /// only points that pass IsOnSegment, in the ascending parameter order IntersectionParameters
    /// returns.
    /// </summary>
    private static DoublePoint[] Intersection(VectorPath.CubicSegment curve, DoublePoint start, DoublePoint end) {
        double[] parameters = IntersectionParameters(curve, start, end);
        if (parameters == null || parameters.Length == 0) {
            // A bounds rejection (null) and an empty root list both give an empty array rather
            // than null.
            return EmptyArray<DoublePoint>.Get();
        }
        System.Collections.Generic.List<DoublePoint> points = new System.Collections.Generic.List<DoublePoint>();
        foreach (double parameter in parameters) {
            double x = VectorPath.CubicSegment.EvaluateCubic(curve.StartPoint().GetX(), curve.Control1().GetX(), curve.Control2().GetX(), curve.EndPoint().GetX(), parameter);
            double y = VectorPath.CubicSegment.EvaluateCubic(curve.StartPoint().GetY(), curve.Control1().GetY(), curve.Control2().GetY(), curve.EndPoint().GetY(), parameter);
            DoublePoint point = new DoublePoint(x, y);
            if (IsOnSegment(start, end, point)) {
                points.Add(point);
            }
        }
        return points.ToArray();
    }
    public static double[] IntersectionParameters(this VectorPath.CubicSegment curve, Line line) {
        return IntersectionParameters(curve, line.rhw(), line.rhx());
    }
    public static double[] IntersectionParameters(this VectorPath.CubicSegment curve, VectorPath.LineSegment segment) {
        return IntersectionParameters(curve, segment.Start(), segment.End());
    }
    /// <summary>
    /// Finds curve parameters where the cubic meets the line through start and end. The line is
    /// written as lineA·x + lineB·y + lineC = 0, and substituting the curve's Bernstein form gives
    /// a cubic in t whose roots are filtered and returned. Returns null when
    /// __n1fda5d703c550ba8a24badc2 gives no bounds or those bounds miss the segment's x or y range.
    /// </summary>
    private static double[] IntersectionParameters(VectorPath.CubicSegment curve, DoublePoint start, DoublePoint end) {
        System.Nullable<RotatedRectangle> curveBounds = curve.__n1fda5d703c550ba8a24badc2();
        if (!curveBounds.HasValue) {
            return null;
        }
        RotatedRectangle bounds = curveBounds.Value;
        // Rejects when the curve's bounds lie wholly to one side of the segment in x.
        if (bounds.MinX() > System.Math.Max(start.GetX(), end.GetX()) || System.Math.Min(start.GetX(), end.GetX()) > bounds.MaxX()) {
            return null;
        }
        // The y overlap takes MaxY as the lower end of the curve bounds and MinY as the upper, as
        // Contains does.
        if (bounds.MinY() < System.Math.Min(start.GetY(), end.GetY()) || System.Math.Max(start.GetY(), end.GetY()) < bounds.MaxY()) {
            return null;
        }
        // With lineA = dy and lineB = -dx, lineC is chosen so that both the start and end points
        // give 0 when put into the line equation.
        double lineA = end.GetY() - start.GetY();
        double lineB = start.GetX() - end.GetX();
        double lineC = start.GetX() * (start.GetY() - end.GetY()) + start.GetY() * (end.GetX() - start.GetX());
        // p1 and p2 carry the Bernstein weight 3; expanding (1-t)^3·P0 + 3t(1-t)^2·P1 +
        // 3t^2(1-t)·P2 + t^3·P3 gives the t^3, t^2, t and constant coefficients below, with lineC
        // added to the constant.
        double p0 = curve.StartPoint().GetX() * lineA + curve.StartPoint().GetY() * lineB;
        double p1 = 3d * (curve.Control1().GetX() * lineA + curve.Control1().GetY() * lineB);
        double p2 = 3d * (curve.Control2().GetX() * lineA + curve.Control2().GetY() * lineB);
        double p3 = curve.EndPoint().GetX() * lineA + curve.EndPoint().GetY() * lineB;
        double cubic = -p0 + p1 - p2 + p3;
        double quadratic = 3d * p0 - 2d * p1 + p2;
        double linear = -3d * p0 + p1;
        double constant = p0 + lineC;
        // NaN placeholders from SolveCubic and roots outside [0, 1] by more than 1e-05 are
        // dropped, infinite roots fail the range test too, and the rest are sorted ascending.
        return System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.OrderBy<double, double>(System.Linq.Enumerable.Where<double>(SolveCubic(cubic, quadratic, linear, constant), (double value) => !double.IsNaN(value) && value >= -1e-05 && value - 1d <= 1e-05), (double value) => value));
    }
    /// <summary>
    /// Cross product of p1→p2 and p2→p3; its sign tells which side of the line through p1 and p2
    /// the point p3 lies on.
    /// </summary>
    private static double Cross(IntPoint p1, IntPoint p2, IntPoint p3) {
        return (p2.ipu - p1.ipu) * (p3.ipv - p2.ipv) - (p2.ipv - p1.ipv) * (p3.ipu - p2.ipu);
    }
    /// <summary>
    /// Counts how polygon edges cross the point's horizontal level over all polygons, walking each
    /// polygon's vertices and jumping over runs that stay below or above that level. Polygons with
    /// fewer than 3 vertices, or with every vertex at one y, add nothing. Returns int.MaxValue as a
    /// marker when the point lies on an edge; IsInside maps that to its onBoundary argument.
    /// </summary>
    private static int WindingNumber(IntPoint point, System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons) {
        int index;
        System.Collections.Generic.List<IntPoint> polygon;
        int count;
        IntPoint previous;
        int winding = 0;
        for (int polygonIndex = 0; polygonIndex < polygons.Count; polygonIndex++) {
            index = 0;
            polygon = polygons[polygonIndex];
            count = polygon.Count;
            if (count >= 3) {
                // Starting with the last vertex as previous lets the closing edge, from the last
                // vertex back to the first, take part.
                previous = polygon[count - 1];
                // Vertices level with the last one are skipped so that below, which records
                // whether the last vertex is under the point, starts from a vertex off the point's
                // level.
                while (index < count && polygon[index].ipv == previous.ipv) {
                    index++;
                }
                if (index != count) {
                    bool below = previous.ipv < point.ipv;
                    // The loop step flips below after each crossing, since crossing the point's
                    // level puts the walk on the other side.
                    for (; index < count; index++, below = !below) {
                        if (below) {
                            // Skips vertices still under the point; the first vertex at or above
                            // its level and the vertex before it form the crossing edge.
                            while (index < count && polygon[index].ipv < point.ipv) {
                                index++;
                            }
                            if (index == count) {
                                break;
                            }
                            if (index > 0) {
                                previous = polygon[index - 1];
                            }
                            // A zero cross product with x inside the edge's range puts the point
                            // on this edge; otherwise flipping below here cancels the flip the
                            // loop step makes, so the walk moves on without changing side.
                            double cross = Cross(previous, polygon[index], point);
                            if (cross == 0d) {
                                if (point.ipu >= System.Math.Min(previous.ipu, polygon[index].ipu) && point.ipu <= System.Math.Max(previous.ipu, polygon[index].ipu)) {
                                    return int.MaxValue;
                                }
                                below = !below;
                                continue;
                            }
                            // An upward crossing subtracts one only when the cross product is
                            // negative; the downward case below adds one only when it is positive.
                            if (cross < 0d) {
                                winding--;
                            }
                        } else {
                            while (index < count && polygon[index].ipv > point.ipv) {
                                index++;
                            }
                            if (index == count) {
                                break;
                            }
                            if (index > 0) {
                                previous = polygon[index - 1];
                            }
                            double cross = Cross(previous, polygon[index], point);
                            if (cross == 0d) {
                                if (point.ipu >= System.Math.Min(previous.ipu, polygon[index].ipu) && point.ipu <= System.Math.Max(previous.ipu, polygon[index].ipu)) {
                                    return int.MaxValue;
                                }
                                below = !below;
                                continue;
                            }
                            if (cross > 0d) {
                                winding++;
                            }
                        }
                    }
                }
            }
        }
        return winding;
    }
    /// <summary>
    /// Maps the count to inside or outside. The edge marker returns onBoundary, NonZero counts any
    /// non-zero total, and otherwise an odd total is inside; C# remainder keeps the sign, so -1 % 2
    /// is -1 and negative odd totals count as inside too.
    /// </summary>
    private static bool IsInside(IntPoint point, System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons, FillRule fillRule, bool onBoundary) {
        int winding = WindingNumber(point, polygons);
        if (winding == int.MaxValue) {
            return onBoundary;
        }
        if (fillRule == FillRule.NonZero) {
            return winding != 0;
        }
        return winding % 2 != 0;
    }
    /// <summary>
    /// Tests a single path, always under the even-odd rule, after converting the point with
    /// PathConverter.vvf and the path with PathConverter.vve.
    /// </summary>
    public static bool Contains(this VectorPath path, DoublePoint point, bool inclusive) {
        return IsInside(PathConverter.vvf(point), new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>(){System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(path))}, FillRule.EvenOdd, inclusive);
    }
    /// <summary>
    /// Only the rectangle's vertices from PathConverter.vve are tested, not its edges; the first
    /// vertex outside ends the search.
    /// </summary>
    public static bool Contains(this VectorPath path, RotatedRectangle rectangle, bool inclusive) {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>(){System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(path))};
        foreach (IntPoint vertex in PathConverter.vve(rectangle)) {
            if (!IsInside(vertex, polygons, FillRule.EvenOdd, inclusive)) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Same vertex-only test over every vertex of other, stopping at the first one outside.
    /// </summary>
    public static bool Contains(this VectorPath path, VectorPath other, bool inclusive) {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>(){System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(path))};
        foreach (IntPoint vertex in PathConverter.vve(other)) {
            if (!IsInside(vertex, polygons, FillRule.EvenOdd, inclusive)) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Converts every path with PathConverter.vve, passes the list to Clipper.ozp with the fill
    /// rule matching GetFamily, and sums Clipper.ozn over the polygons that come back.
    /// </summary>
    public static double Area(this StyleRunList shapes) {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> simplified = Clipper.ozp(System.Linq.Enumerable.ToList<System.Collections.Generic.List<IntPoint>>(System.Linq.Enumerable.Select<VectorPath, System.Collections.Generic.List<IntPoint>>(shapes, (VectorPath path) => System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(path)))), shapes.GetFamily() == BooleanFormat.NonZero ? FillRule.NonZero : FillRule.EvenOdd);
        double area = 0d;
        foreach (System.Collections.Generic.List<IntPoint> polygon in simplified) {
            area += Clipper.ozn(polygon);
        }
        return area;
    }
    /// <summary>
    /// All paths are tested together as one polygon set, so the fill rule (NonZero when GetFamily
    /// is BooleanFormat.NonZero, even-odd otherwise) decides how overlapping paths and holes
    /// combine.
    /// </summary>
    public static bool Contains(this StyleRunList shapes, DoublePoint point, bool inclusive) {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons = System.Linq.Enumerable.ToList<System.Collections.Generic.List<IntPoint>>(System.Linq.Enumerable.Select<VectorPath, System.Collections.Generic.List<IntPoint>>(shapes, (VectorPath path) => System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(path))));
        return IsInside(PathConverter.vvf(point), polygons, shapes.GetFamily() == BooleanFormat.NonZero ? FillRule.NonZero : FillRule.EvenOdd, inclusive);
    }
    /// <summary>
    /// The polygon list and fill rule are built once and reused for every rectangle vertex; the
    /// first vertex outside returns false.
    /// </summary>
    public static bool Contains(this StyleRunList shapes, RotatedRectangle rectangle, bool inclusive) {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons = System.Linq.Enumerable.ToList<System.Collections.Generic.List<IntPoint>>(System.Linq.Enumerable.Select<VectorPath, System.Collections.Generic.List<IntPoint>>(shapes, (VectorPath path) => System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(path))));
        FillRule fillRule = shapes.GetFamily() == BooleanFormat.NonZero ? FillRule.NonZero : FillRule.EvenOdd;
        foreach (IntPoint vertex in PathConverter.vve(rectangle)) {
            if (!IsInside(vertex, polygons, fillRule, inclusive)) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Same vertex-by-vertex test as the rectangle form, over the vertices of one path.
    /// </summary>
    public static bool Contains(this StyleRunList shapes, VectorPath path, bool inclusive) {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons = System.Linq.Enumerable.ToList<System.Collections.Generic.List<IntPoint>>(System.Linq.Enumerable.Select<VectorPath, System.Collections.Generic.List<IntPoint>>(shapes, (VectorPath shape) => System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(shape))));
        FillRule fillRule = shapes.GetFamily() == BooleanFormat.NonZero ? FillRule.NonZero : FillRule.EvenOdd;
        foreach (IntPoint vertex in PathConverter.vve(path)) {
            if (!IsInside(vertex, polygons, fillRule, inclusive)) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Every vertex of every path in other must be inside; the first one outside ends the search,
    /// and an other with no paths returns true.
    /// </summary>
    public static bool Contains(this StyleRunList shapes, StyleRunList other, bool inclusive) {
        System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>> polygons = System.Linq.Enumerable.ToList<System.Collections.Generic.List<IntPoint>>(System.Linq.Enumerable.Select<VectorPath, System.Collections.Generic.List<IntPoint>>(shapes, (VectorPath path) => System.Linq.Enumerable.ToList<IntPoint>(PathConverter.vve(path))));
        FillRule fillRule = shapes.GetFamily() == BooleanFormat.NonZero ? FillRule.NonZero : FillRule.EvenOdd;
        foreach (VectorPath path in other) {
            foreach (IntPoint vertex in PathConverter.vve(path)) {
                if (!IsInside(vertex, polygons, fillRule, inclusive)) {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Returns slope and intercept, or, when the x values differ by at most 1e-05, NaN as slope and
    /// start's x in place of the intercept. Example: (0,1) to (2,5) gives slope 2 and intercept 5 -
    /// 2·2 = 1.
    /// </summary>
    private static System.ValueTuple<double, double> LineCoefficients(DoublePoint start, DoublePoint end) {
        if (System.Math.Abs(start.GetX() - end.GetX()) > 1e-05) {
            double slope = (end.GetY() - start.GetY()) / (end.GetX() - start.GetX());
            double intercept = end.GetY() - slope * end.GetX();
            return new System.ValueTuple<double, double>(slope, intercept);
        }
        return new System.ValueTuple<double, double>(double.NaN, start.GetX());
    }
    /// <summary>
    /// Math.Pow returns NaN for a negative base with a fractional exponent, so the sign is taken
    /// out and put back: CubeRoot(-8) is -2.
    /// </summary>
    private static double CubeRoot(double value) {
        if (value < 0d) {
            return -System.Math.Pow(-value, 0.3333333333333333);
        }
        return System.Math.Pow(value, 0.3333333333333333);
    }
    /// <summary>
    /// Returns candidate real roots of cubic·t^3 + quadratic·t^2 + linear·t + constant. With a real
    /// cubic term it shifts to a depressed cubic and uses Cardano's formula for a non-negative
    /// discriminant or the trigonometric form for a negative one; that branch always returns three
    /// entries, with NaN for each missing root.
    /// </summary>
    private static double[] SolveCubic(double cubic, double quadratic, double linear, double constant) {
        double shift, r, q, cubicSquared, root1, root2, minusTwoR, quadraticDiscriminant, sqrtQuadratic, inverseDenominator, discriminant, root3, sqrtDiscriminant, cubeRoot1, cubeRoot2, sum, quadraticRoot1, quadraticRoot2;
        // A near-zero cubic coefficient degrades to a quadratic. If the quadratic term is also
        // near zero, it degrades further to the single linear root.
        if (System.Math.Abs(cubic) <= 1e-05) {
            if (System.Math.Abs(quadratic) <= 1e-05) {
                // A zero linear term gives an infinite or NaN value, which the range filter in
                // IntersectionParameters drops.
                return new double[]{-constant / linear};
            }
            // Example: t^2 - 3t + 2 has discriminant 9 - 8 = 1, giving (3 + 1) / 2 = 2 and (3 - 1)
            // / 2 = 1.
            quadraticDiscriminant = linear * linear - 4d * quadratic * constant;
            if (quadraticDiscriminant >= 0d) {
                sqrtQuadratic = System.Math.Sqrt(quadraticDiscriminant);
                inverseDenominator = 1d / (2d * quadratic);
                quadraticRoot1 = (-linear + sqrtQuadratic) * inverseDenominator;
                quadraticRoot2 = (-linear - sqrtQuadratic) * inverseDenominator;
                return new double[]{quadraticRoot1, quadraticRoot2};
            }
            return EmptyArray<double>.Get();
        }
        cubicSquared = cubic * cubic;
        double cubicCubed = cubicSquared * cubic;
        double quadraticCubed = quadratic * quadratic * quadratic;
        double product = cubic * quadratic * linear;
        // Substituting t = u - shift removes the square term; discriminant = q^3 + r^2 is positive
        // for one real root, zero for a repeated root and negative for three distinct real roots.
        shift = quadratic / (3d * cubic);
        q = (3d * cubic * linear - quadratic * quadratic) / (9d * cubicSquared);
        r = (9d * product - 27d * cubicSquared * constant - 2d * quadraticCubed) / (54d * cubicCubed);
        discriminant = q * q * q + r * r;
        root1 = double.NaN;
        root2 = double.NaN;
        root3 = double.NaN;
        if (discriminant >= 0d) {
            sqrtDiscriminant = System.Math.Sqrt(discriminant);
            cubeRoot1 = CubeRoot(r + sqrtDiscriminant);
            cubeRoot2 = CubeRoot(r - sqrtDiscriminant);
            sum = cubeRoot1 + cubeRoot2;
            root1 = sum - shift;
            // When the two cube roots nearly match, the complex pair collapses into the real
            // double root -sum/2 - shift; otherwise root2 stays NaN.
            if (System.Math.Abs(0.86602540378444 * (cubeRoot1 - cubeRoot2)) <= 1e-05) {
                root2 = -sum / 2d - shift;
            }
        } else {
            double threeQ = q * 3d;
            minusTwoR = -r * 2d;
            // A negative discriminant forces q below zero, so the square roots inside
            // CubicRootTrigonometric are of positive numbers; the three calls differ only in root
            // index 0, 1 and 2.
            root1 = CubicRootTrigonometric(threeQ, minusTwoR, 0d) - shift;
            root2 = CubicRootTrigonometric(threeQ, minusTwoR, 1d) - shift;
            root3 = CubicRootTrigonometric(threeQ, minusTwoR, 2d) - shift;
        }
        return new double[]{root1, root2, root3};
    }
    /// <summary>
    /// Concatenates each segment's AppendSvgData output at the given precision and removes one
    /// trailing space; a path with no output gives string.Empty.
    /// </summary>
    internal static string ToPathData(this VectorPath path, double precision) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        foreach (VectorPath.IPathSegment segment in path.Segments()) {
            segment.AppendSvgData(builder, precision);
        }
        if (builder.Length == 0) {
            return string.Empty;
        }
        if (builder[builder.Length - 1] == ' ') {
            builder.Remove(builder.Length - 1, 1);
        }
        return builder.ToString();
    }
    /// <summary>
    /// Builds a brace-wrapped text holding the path data, the whole path's box and each segment's
    /// box, each box formatted by FormatBox. Segments whose __n1fda5d703c550ba8a24badc2 has no
    /// value are left out of the list.
    /// </summary>
    internal static string ToDebugString(this VectorPath path, double precision) {
        System.Collections.Generic.List<RotatedRectangle> segmentBounds;
        string pathData = ToPathData(path, precision);
        string outline, boundingBox, segments;
        System.Nullable<RotatedRectangle> bounds = path.GetBounds();
        segmentBounds = new System.Collections.Generic.List<RotatedRectangle>();
        foreach (VectorPath.IPathSegment segment in path.Segments()) {
            System.Nullable<RotatedRectangle> box = segment.__n1fda5d703c550ba8a24badc2();
            if (box.HasValue) {
                segmentBounds.Add(box.Value);
            }
        }
        outline = "\"outline\":" + pathData + ",";
        boundingBox = bounds.HasValue ? FormatBox(bounds.Value, "boundingBox") : string.Empty;
        segments = string.Join(",", System.Linq.Enumerable.Select<RotatedRectangle, string>(segmentBounds, (RotatedRectangle box) => FormatBox(box, "boundingBox")));
        return "{" + outline + "," + boundingBox + "," + segments + "}";
    }
    /// <summary>
    /// atan2 of the offset from from to to, then a floating-point remainder by the constant shown,
    /// which keeps the sign of the angle. ConvexHull uses the result as a grouping key, so points
    /// on one ray from the pivot must give exactly equal values.
    /// </summary>
    internal static double Angle(DoublePoint from, DoublePoint to) {
        return System.Math.Atan2(to.GetY() - from.GetY(), to.GetX() - from.GetX()) % 3.141592653589793;
    }
    /// <summary>
    /// Shoelace formula for three points, absolute value halved. Example: (0,0), (1,0), (0,1) gives
    /// terms 0, -1 and 0, so the area is 0.5.
    /// </summary>
    internal static double TriangleArea(DoublePoint p1, DoublePoint p2, DoublePoint p3) {
        return System.Math.Abs(p2.GetX() * p1.GetY() - p1.GetX() * p2.GetY() + (p3.GetX() * p2.GetY() - p2.GetX() * p3.GetY()) + (p1.GetX() * p3.GetY() - p3.GetX() * p1.GetY())) / 2d;
    }
    /// <summary>
    /// Returns one root of u^3 + linearCoefficient·u + constantCoefficient = 0 in trigonometric
    /// form, picked by rootIndex 0, 1 or 2; it needs a negative linearCoefficient, which SolveCubic
    /// ensures by calling it only for a negative discriminant.
    /// </summary>
    internal static double CubicRootTrigonometric(double linearCoefficient, double constantCoefficient, double rootIndex) {
        return 2d * System.Math.Sqrt(-linearCoefficient / 3d) * System.Math.Cos(0.3333333333333333 * System.Math.Acos(3d * constantCoefficient / (2d * linearCoefficient) * System.Math.Sqrt(-3d / linearCoefficient)) - 6.283185307179586 * rootIndex / 3d);
    }
    /// <summary>
    /// Writes name as a quoted key followed by an object whose xmin, ymin, xmax and ymax slots
    /// receive MinX, MaxY, Width and Height in that order; doubled braces in the format string are
    /// literal braces.
    /// </summary>
    internal static string FormatBox(RotatedRectangle box, string name) {
        return string.Format("\"{4}\":{{\"xmin\":{0},\"ymin\":{1},\"xmax\":{2},\"ymax\":{3}}}", new object[]{box.MinX(), box.MaxY(), box.Width(), box.Height(), name});
    }
}
