using System;

/// <summary>
/// A rectangle on a page, in points, kept as its four corners so that a rotated rectangle keeps its
/// shape. Left, Bottom, Right and Top are the extremes over the corners; Width and Height run along
/// the bottom and left edges; Rotation is the angle of the bottom edge in degrees.
/// </summary>
internal struct PdfRectangle
{
    public Point2 TopLeft { get; }

    public Point2 TopRight { get; }

    public Point2 BottomLeft { get; }

    public Point2 BottomRight { get; }

    /// <summary>
    /// An upright rectangle between two opposite corners, given in either order.
    /// </summary>
    public PdfRectangle(double x1, double y1, double x2, double y2)
    {
        double left = Math.Min(x1, x2), right = Math.Max(x1, x2);
        double bottom = Math.Min(y1, y2), top = Math.Max(y1, y2);
        TopLeft = new Point2(left, top);
        TopRight = new Point2(right, top);
        BottomLeft = new Point2(left, bottom);
        BottomRight = new Point2(right, bottom);
    }

    public PdfRectangle(Point2 topLeft, Point2 topRight, Point2 bottomLeft, Point2 bottomRight)
    {
        TopLeft = topLeft;
        TopRight = topRight;
        BottomLeft = bottomLeft;
        BottomRight = bottomRight;
    }

    public double Left => Math.Min(Math.Min(TopLeft.X, TopRight.X), Math.Min(BottomLeft.X, BottomRight.X));

    public double Right => Math.Max(Math.Max(TopLeft.X, TopRight.X), Math.Max(BottomLeft.X, BottomRight.X));

    public double Bottom => Math.Min(Math.Min(TopLeft.Y, TopRight.Y), Math.Min(BottomLeft.Y, BottomRight.Y));

    public double Top => Math.Max(Math.Max(TopLeft.Y, TopRight.Y), Math.Max(BottomLeft.Y, BottomRight.Y));

    public double Width => Distance(BottomLeft, BottomRight);

    public double Height => Distance(BottomLeft, TopLeft);

    public double Rotation => Math.Atan2(BottomRight.Y - BottomLeft.Y, BottomRight.X - BottomLeft.X) * 180.0 / Math.PI;

    static double Distance(Point2 a, Point2 b)
    {
        double dx = b.X - a.X, dy = b.Y - a.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }

    public override string ToString() => $"[{Left}, {Bottom}, {Right}, {Top}]";
}
