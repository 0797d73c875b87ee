/// <summary>
/// Segment between two Vector32 points that are set through Assign. Length takes the 2D length of
/// end minus start. PointAt interpolates linearly, so 0 gives start and 1 gives end. ClosestPoint
/// projects onto the unbounded line, so its result can lie beyond either endpoint.
/// </summary>
internal sealed class PointSegment
{
    public Vector32 start = new Vector32();
    public Vector32 end = new Vector32();
    public PointSegment()
    {
    }
    public PointSegment(Vector32 startPoint, Vector32 endPoint)
    {
        start.Assign(startPoint);
        end.Assign(endPoint);
    }
    public PointSegment(PointSegment other)
    {
        start.Assign(other.start);
        end.Assign(other.end);
    }
    public double Length()
    {
        return (end - start).Length2D();
    }
    public Vector32 PointAt(double parameter)
    {
        return (end - start) * parameter + start;
    }
    public Vector32 ClosestPoint(Vector32 point)
    {
        Vector32 direction = end - start;
        direction.Normalize();
        double projection = (point - start).Dot(direction);
        return start + direction * projection;
    }
}
