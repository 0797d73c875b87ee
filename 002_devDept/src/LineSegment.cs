/// <summary>
/// Segment between two Distance points, kept in its own Distance instances filled through CopyFrom
/// rather than by storing the passed objects. PointAt interpolates linearly, giving Start at t=0
/// and End at t=1. Project returns the perpendicular foot on the infinite line, not clamped to the
/// ends.
/// </summary>
internal sealed class DistanceSegment
{
    public Distance Start = new Distance();
    public Distance End = new Distance();

    public DistanceSegment()
    {
    }

    public DistanceSegment(Distance start, Distance end)
    {
        Start.CopyFrom(start);
        End.CopyFrom(end);
    }

    public DistanceSegment(DistanceSegment other)
    {
        Start.CopyFrom(other.Start);
        End.CopyFrom(other.End);
    }

    public double GetLength()
    {
        return (End - Start).GetLength();
    }

    public Distance PointAt(double t)
    {
        return (End - Start) * t + Start;
    }

    public Distance Project(Distance point)
    {
        Distance direction = End - Start;
        direction.ScaleToUnitLength();
        double t = (point - Start).Dot(direction);
        return Start + direction * t;
    }
}
