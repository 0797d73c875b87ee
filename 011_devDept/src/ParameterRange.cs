/*
 * Axis-aligned rectangle held as min and max X and Y, with area, half-perimeter margin, union,
 * intersection and containment tests. Centers snap to the minimum when the span is under 0.1, and
 * the Y center is cached after its first computation.
 */
using System;
using devDept.Geometry;

internal sealed class ParameterRange
{
    public double MinX;

    public double MinY;

    public double MaxX;

    public double MaxY;

    /// <summary>
    /// Clone and Union copy only the four bounds, never the cached centers.
    /// </summary>
    private double? cachedCenterX = null;

    private double? cachedCenterY = null;

    public ParameterRange() { }

    public ParameterRange(double minX, double minY, double maxX, double maxY)
    {
        MinX = minX;
        MinY = minY;
        MaxX = maxX;
        MaxY = maxY;
    }

    public ParameterRange(float x, float y)
    {
        MinX = x;
        MaxX = x;
        MinY = y;
        MaxY = y;
    }

    /// <summary>
    /// Recomputed on every call; a span under 0.1 returns MinX itself. Example: 2 to 2.05 gives 2,
    /// while 0 to 4 gives 2 as the midpoint.
    /// </summary>
    public double CenterX()
    {
        if (Math.Abs(MinX - MaxX) < 0.1)
            cachedCenterX = MinX;
        else
            cachedCenterX = (MinX + MaxX) * 0.5;
        return cachedCenterX.Value;
    }

    /// <summary>
    /// Computed on the first call, then returned from the cache until SetCenterY replaces it; later
    /// changes to MinY or MaxY, as by Expand, leave the cached value unchanged.
    /// </summary>
    public double CenterY()
    {
        if (!cachedCenterY.HasValue)
        {
            if (Math.Abs(MinY - MaxY) < 0.1)
                cachedCenterY = MinY;
            else
                cachedCenterY = (MinY + MaxY) * 0.5;
        }
        return cachedCenterY.Value;
    }

    public void SetCenterY(double value)
    {
        cachedCenterY = value;
    }

    /// <summary>
    /// Negative spans count as 0, so Empty() and the intersection of disjoint ranges both give area
    /// 0.
    /// </summary>
    public double Area()
    {
        return Math.Max(MaxX - MinX, 0.0) * Math.Max(MaxY - MinY, 0.0);
    }

    /// <summary>
    /// Width plus height, half the perimeter, with negative spans counted as 0.
    /// </summary>
    public double Margin()
    {
        return Math.Max(MaxX - MinX, 0.0) + Math.Max(MaxY - MinY, 0.0);
    }

    public void Expand(ParameterRange other)
    {
        MinX = Math.Min(MinX, other.MinX);
        MinY = Math.Min(MinY, other.MinY);
        MaxX = Math.Max(MaxX, other.MaxX);
        MaxY = Math.Max(MaxY, other.MaxY);
    }

    public ParameterRange Clone()
    {
        return new ParameterRange() { MinX = MinX, MinY = MinY, MaxX = MaxX, MaxY = MaxY };
    }

    /// <summary>
    /// Disjoint inputs leave Min greater than Max on some axis; Area and Margin treat that span as
    /// 0.
    /// </summary>
    public ParameterRange Intersection(ParameterRange other)
    {
        return new ParameterRange()
        {
            MinX = Math.Max(MinX, other.MinX),
            MinY = Math.Max(MinY, other.MinY),
            MaxX = Math.Min(MaxX, other.MaxX),
            MaxY = Math.Min(MaxY, other.MaxY),
        };
    }

    public ParameterRange Union(ParameterRange other)
    {
        ParameterRange r = Clone();
        r.Expand(other);
        return r;
    }

    public bool Contains(ParameterRange other)
    {
        return MinX <= other.MinX && MinY <= other.MinY && MaxX >= other.MaxX && MaxY >= other.MaxY;
    }

    /// <summary>
    /// Bounds are inclusive, so ranges that only touch at an edge or corner count as intersecting.
    /// </summary>
    public bool Intersects(ParameterRange other)
    {
        return MinX <= other.MaxX && MinY <= other.MaxY && MaxX >= other.MinX && MaxY >= other.MinY;
    }

    public static ParameterRange Infinite()
    {
        return new ParameterRange()
        {
            MinX = double.NegativeInfinity,
            MinY = double.NegativeInfinity,
            MaxX = double.PositiveInfinity,
            MaxY = double.PositiveInfinity,
        };
    }

    /// <summary>
    /// Inverted infinite bounds, so the first Expand with any range yields exactly that range.
    /// </summary>
    public static ParameterRange Empty()
    {
        return new ParameterRange()
        {
            MinX = double.PositiveInfinity,
            MinY = double.PositiveInfinity,
            MaxX = double.NegativeInfinity,
            MaxY = double.NegativeInfinity,
        };
    }

    /// <summary>
    /// Difference between the distances of the two range centers from the origin.
    /// </summary>
    public static double CenterDistance(ParameterRange first, ParameterRange second)
    {
        // Goes through CenterX and CenterY, so the tolerance and cache apply; centers (3,4) and
        // (0,5) both lie 5 from the origin and give 0.
        double d1 = Math.Sqrt(Math.Pow(first.CenterX(), 2) + Math.Pow(first.CenterY(), 2));
        double d2 = Math.Sqrt(Math.Pow(second.CenterX(), 2) + Math.Pow(second.CenterY(), 2));
        return Math.Abs(d1 - d2);
    }

    public override string ToString()
    {
        return string.Format("{0};{1};{2};{3}", MinX, MinY, MaxX, MaxY);
    }
}
