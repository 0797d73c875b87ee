using System.Collections.Generic;

/// <summary>
/// A horizontal path segment from Start to End with the stretches (Boundary) along it that the
/// cutter must avoid. Positions along it are parameters: 0 at Start, 1 at End. Stretches that
/// overlap are merged, and the rest are kept in order of their lower parameter.
/// </summary>
internal sealed class SegmentSet
{
    public Coord3 Start;
    public Coord3 End;

    /// <summary>Unit direction from Start to End in the XY plane (Z is 0).</summary>
    public Coord3 Direction;

    private readonly List<Boundary> boundaries = new List<Boundary>();

    public SegmentSet(Coord3 start, Coord3 end)
    {
        Start = new Coord3(start);
        End = new Coord3(end);
        Direction = End - Start;
        Direction.Z = 0.0;
        Direction.Normalize2D();
    }

    /// <summary>Copies the end points and the stretches found so far.</summary>
    public SegmentSet(SegmentSet other)
    {
        Start = new Coord3(other.Start);
        End = new Coord3(other.End);
        Direction = new Coord3(other.Direction);
        boundaries.AddRange(other.boundaries);
    }

    /// <summary>Parameter of the point's projection on the line through Start and End.</summary>
    public double ComputeParameter(Coord3 point)
    {
        Coord3 span = End - Start;
        return (point - Start).Dot(span) / span.Dot(span);
    }

    public Coord3 PointAt(double t)
    {
        return Start + t * (End - Start);
    }

    /// <summary>
    /// Adds a stretch; an empty one is ignored, and every kept stretch it overlaps is merged into it.
    /// </summary>
    public void AddSegment(Boundary boundary)
    {
        if (boundary.IsEmpty())
            return;

        Boundary merged = new Boundary();
        merged.Merge(boundary);
        for (int i = boundaries.Count - 1; i >= 0; i--)
        {
            if (boundaries[i].Overlaps(merged))
            {
                merged.Merge(boundaries[i]);
                boundaries.RemoveAt(i);
            }
        }

        int index = 0;
        while (index < boundaries.Count && boundaries[index].Lower < merged.Lower)
            index++;
        boundaries.Insert(index, merged);
    }

    public bool IsEmpty()
    {
        return boundaries.Count == 0;
    }

    public int GetCount()
    {
        return boundaries.Count;
    }

    /// <summary>Point at the lower parameter of stretch i.</summary>
    public Coord3 GetStartPoint(int i)
    {
        return PointAt(boundaries[i].Lower);
    }

    /// <summary>Point at the upper parameter of stretch i.</summary>
    public Coord3 GetEndPoint(int i)
    {
        return PointAt(boundaries[i].Upper);
    }
}
