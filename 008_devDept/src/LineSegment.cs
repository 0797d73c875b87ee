/*
 * Immutable 2D segment between two Point2D2 values, offering its length, axis-aligned bounds and
 * value equality.
 */
using System;
using System.Diagnostics;

internal struct LineSegment
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Point2D2 start;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Point2D2 end;

    public LineSegment(double startX, double startY, double endX, double endY)
        : this(new Point2D2(startX, startY), new Point2D2(endX, endY))
    {
    }
    public LineSegment(Point2D2 start, Point2D2 end)
    {
        this.start = start;
        this.end = end;
    }

    /// <summary>
    /// Euclidean distance between the endpoints; for (0,0) to (3,4), dx is -3, dy is -4 and the
    /// result is 5.
    /// </summary>
    public double Length()
    {
        double dx = Start().GetX() - End().GetX();
        double dy = Start().GetY() - End().GetY();
        return Math.Sqrt(dx * dx + dy * dy);
    }

    public Point2D2 Start()
    {
        return start;
    }

    public Point2D2 End()
    {
        return end;
    }

    /// <summary>
    /// Passes the smaller X and Y first and the larger second, so the bounds are the same whichever
    /// way the segment points.
    /// </summary>
    public PdfRectangle GetBounds()
    {
        return new PdfRectangle(Math.Min(Start().GetX(), End().GetX()), Math.Min(Start().GetY(), End().GetY()), Math.Max(Start().GetX(), End().GetX()), Math.Max(Start().GetY(), End().GetY()));
    }

    /// <summary>
    /// Equality depends on direction: a segment from A to B does not equal one from B to A, and
    /// GetHashCode hashes the same ordered pair.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is LineSegment))
        {
            return false;
        }

        LineSegment other = (LineSegment)obj;
        return other.Start().Equals(Start()) && other.End().Equals(End());
    }

    public override int GetHashCode()
    {
        return (Start(), End()).GetHashCode();
    }
}
