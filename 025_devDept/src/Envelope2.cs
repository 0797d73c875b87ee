using System;

/// <summary>
/// Axis-aligned two-dimensional bounding rectangle of the R-tree in <see cref="ItemList{T}"/>.
/// </summary>
internal sealed class Envelope2
{
    public double MinX;
    public double MinY;
    public double MaxX;
    public double MaxY;

    public Envelope2(double minX, double minY, double maxX, double maxY)
    {
        MinX = minX;
        MinY = minY;
        MaxX = maxX;
        MaxY = maxY;
    }

    /// <summary>
    /// An envelope holding nothing: any <see cref="Extend"/> makes it the extended envelope.
    /// </summary>
    public static Envelope2 Empty()
    {
        return new Envelope2(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);
    }

    /// <summary>
    /// Area; zero for an empty envelope or one that has no overlap left.
    /// </summary>
    public double GetArea()
    {
        return Math.Max(0.0, MaxX - MinX) * Math.Max(0.0, MaxY - MinY);
    }

    /// <summary>
    /// Half the perimeter, the measure the bulk split compares.
    /// </summary>
    public double GetMargin()
    {
        return (MaxX - MinX) + (MaxY - MinY);
    }

    /// <summary>
    /// Widens this envelope to hold the other.
    /// </summary>
    public void Extend(Envelope2 other)
    {
        MinX = Math.Min(MinX, other.MinX);
        MinY = Math.Min(MinY, other.MinY);
        MaxX = Math.Max(MaxX, other.MaxX);
        MaxY = Math.Max(MaxY, other.MaxY);
    }

    /// <summary>
    /// A new envelope holding both.
    /// </summary>
    public Envelope2 Union(Envelope2 other)
    {
        return new Envelope2(Math.Min(MinX, other.MinX), Math.Min(MinY, other.MinY), Math.Max(MaxX, other.MaxX), Math.Max(MaxY, other.MaxY));
    }

    /// <summary>
    /// The overlap of both, whose area is zero when they do not overlap.
    /// </summary>
    public Envelope2 Intersection(Envelope2 other)
    {
        return new Envelope2(Math.Max(MinX, other.MinX), Math.Max(MinY, other.MinY), Math.Min(MaxX, other.MaxX), Math.Min(MaxY, other.MaxY));
    }

    /// <summary>
    /// True when the two share at least a boundary point.
    /// </summary>
    public bool Intersects(Envelope2 other)
    {
        return other.MinX <= MaxX && other.MinY <= MaxY && other.MaxX >= MinX && other.MaxY >= MinY;
    }
}
