using devDept.Eyeshot;
using devDept.Geometry;
using System.Collections.Generic;
/// <summary>
/// Tests a segment chain against a rectangle. TryFindNearest takes the chain points at each piece's
/// parameter bounds, keeps those inside the rectangle and returns the one closest to a reference
/// point. IsSameSegment compares the stored 2D segment by its endpoints.
/// </summary>
internal class EdgeHitTester : SegmentChain
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private devDept.Geometry.Segment2D segment;
    public EdgeHitTester(Vector32 start, Vector32 end, devDept.Geometry.Segment2D segment)
    : base(start, end)
    {
        this.segment = segment;
    }
    public EdgeHitTester(SegmentChain chain)
    : base(chain)
    {
    }
    /// <summary>
    /// Endpoints are matched in order, so the same segment with P0 and P1 swapped is not reported
    /// as equal.
    /// </summary>
    public bool IsSameSegment(devDept.Geometry.Segment2D other)
    {
        if (other.P0 == this.segment.P0 && other.P1 == this.segment.P1)
        {
            return true;
        }
        return false;
    }
    public bool TryFindNearest(double value, double x, double y, double width, double height, devDept.Geometry.Point2D reference, out devDept.Geometry.Point3D nearest)
    {
        global::System.Collections.Generic.List<devDept.Geometry.Point3D> hits = new global::System.Collections.Generic.List<devDept.Geometry.Point3D>();
        // Each piece gives up to two candidates, its points at Min and Max, each tested against
        // the rectangle from (x, y) to (x + width, y + height).
        foreach (Edge2 item in this.Pieces)
        {
            Vector32 start = this.PointAt(item.Min);
            Vector32 end = this.PointAt(item.Max);
            devDept.Geometry.Point3D startPoint = new devDept.Geometry.Point3D(start.X, start.Y, start.Z);
            devDept.Geometry.Point3D endPoint = new devDept.Geometry.Point3D(end.X, end.Y, end.Z);
            if (this.IsInside(startPoint, new devDept.Geometry.Point2D(x, y), new devDept.Geometry.Point2D(x + width, y + height)))
            {
                hits.Add(startPoint);
            }
            if (this.IsInside(endPoint, new devDept.Geometry.Point2D(x, y), new devDept.Geometry.Point2D(x + width, y + height)))
            {
                hits.Add(endPoint);
            }
        }
        nearest = null;
        // With exactly two hits the closer one by squared 2D distance wins, and a tie goes to the
        // second; with no hits, or with three or more, the method returns false and nearest stays
        // null.
        if (hits.Count == 2)
        {
            double firstDistance = devDept.Geometry.Point2D.DistanceSquared(reference, hits[0]);
            double secondDistance = devDept.Geometry.Point2D.DistanceSquared(reference, hits[1]);
            if (firstDistance < secondDistance)
            {
                nearest = hits[0];
            }
            else
            {
                nearest = hits[1];
            }
            return true;
        }
        if (hits.Count == 1)
        {
            nearest = hits[0];
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only X and Y are compared and the bounds are inclusive; a negative width or height gives a
    /// rectangle nothing can fall inside.
    /// </summary>
    private bool IsInside(devDept.Geometry.Point2D point, devDept.Geometry.Point2D min, devDept.Geometry.Point2D max)
    {
        if (point.X >= min.X && point.X <= max.X && point.Y >= min.Y && point.Y <= max.Y)
        {
            return true;
        }
        return false;
    }
}
