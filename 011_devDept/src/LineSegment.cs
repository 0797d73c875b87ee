internal sealed class PointSegment
{
    public Vector32 start = new Vector32();
    public Vector32 end = new Vector32();
    public PointSegment()
    {
    }
    public PointSegment(Vector32 startPoint, Vector32 endPoint)
    {
        start.xfd(startPoint);
        end.xfd(endPoint);
    }
    public PointSegment(PointSegment other)
    {
        start.xfd(other.start);
        end.xfd(other.end);
    }
    public double Length()
    {
        return (end - start).xem();
    }
    public Vector32 PointAt(double parameter)
    {
        // A parameter of 0 gives start and 1 gives end. Values outside [0, 1] extrapolate.
        return (end - start) * parameter + start;
    }
    /// <summary>
    /// Projects onto the infinite line through the segment, so the result can lie beyond start or
    /// end. A zero-length segment makes normalizing the direction meaningless.
    /// </summary>
    public Vector32 ClosestPoint(Vector32 point)
    {
        Vector32 direction = end - start;
        direction.xek();
        double projection = (point - start).xeh(direction);
        return start + direction * projection;
    }
}
