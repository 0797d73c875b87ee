using System;
using System.Collections.Generic;

/// <summary>
/// Axis-aligned 2D box; a new box starts inverted (min at MaxValue, max at MinValue), so the first
/// Extend sets it exactly.
/// </summary>
internal sealed class BoundingBox2D
{
    private double minX;

    private double minY;

    private double maxX;

    private double maxY;

    public BoundingBox2D()
    {
        minX = minY = double.MaxValue;
        maxX = maxY = double.MinValue;
    }

    public BoundingBox2D(BoundingBox2D other)
    {
        minX = other.minX;
        minY = other.minY;
        maxX = other.maxX;
        maxY = other.maxY;
    }

    public BoundingBox2D(double x, double y, double width, double height)
    {
        minX = x;
        minY = y;
        maxX = x + width;
        maxY = y + height;
    }

    public double GetMinX()
    {
        return minX;
    }

    public double GetMaxX()
    {
        return maxX;
    }

    public double GetMinY()
    {
        return minY;
    }

    public double GetMaxY()
    {
        return maxY;
    }

    /// <summary>
    /// On an empty box this is a huge negative number, not zero.
    /// </summary>
    public double GetWidth()
    {
        return maxX - minX;
    }

    public double GetHeight()
    {
        return maxY - minY;
    }

    public void Inflate(double dx, double dy)
    {
        minX -= dx;
        maxX += dx;
        minY -= dy;
        maxY += dy;
    }

    public void Extend(PlanePoint point)
    {
        minX = Math.Min(minX, point.X);
        minY = Math.Min(minY, point.Y);
        maxX = Math.Max(maxX, point.X);
        maxY = Math.Max(maxY, point.Y);
    }

    public void Extend(IEnumerable<PlanePoint> points)
    {
        foreach (PlanePoint point in points)
        {
            Extend(point);
        }
    }

    public void Extend(BoundingBox2D other)
    {
        minX = Math.Min(minX, other.minX);
        minY = Math.Min(minY, other.minY);
        maxX = Math.Max(maxX, other.maxX);
        maxY = Math.Max(maxY, other.maxY);
    }

    public bool Contains(double x, double y)
    {
        return x >= minX && x <= maxX && y >= minY && y <= maxY;
    }

    public bool Contains(PlanePoint point)
    {
        return Contains(point.X, point.Y);
    }

    public bool Contains(BoundingBox2D other)
    {
        return minX <= other.GetMinX() && other.GetMaxX() <= maxX && minY <= other.GetMinY() && other.GetMaxY() <= maxY;
    }

    /// <summary>
    /// Strict comparisons: boxes that only touch at an edge do not count as intersecting, while
    /// Contains includes edges.
    /// </summary>
    public bool Intersects(BoundingBox2D other)
    {
        return other.GetMinX() < maxX && minX < other.GetMaxX() && other.GetMinY() < maxY && minY < other.GetMaxY();
    }
}
