using System;

/// <summary>
/// A rectangle on a PDF page, in page units with y growing upwards. It keeps its four corners, so
/// a rotated rectangle (from a transformed quad) keeps its rotation; Left, Right, Top and Bottom
/// are the extremes of the corners.
/// </summary>
internal struct PdfRectangle
{
	public Point2D2 TopLeft { get; }

	public Point2D2 TopRight { get; }

	public Point2D2 BottomRight { get; }

	public Point2D2 BottomLeft { get; }

	public PdfRectangle(double left, double bottom, double right, double top)
		: this(new Point2D2(left, top), new Point2D2(right, top), new Point2D2(left, bottom), new Point2D2(right, bottom))
	{
	}

	public PdfRectangle(Point2D2 bottomLeft, Point2D2 topRight)
		: this(bottomLeft.GetX(), bottomLeft.GetY(), topRight.GetX(), topRight.GetY())
	{
	}

	public PdfRectangle(Point2D2 topLeft, Point2D2 topRight, Point2D2 bottomLeft, Point2D2 bottomRight)
	{
		TopLeft = topLeft;
		TopRight = topRight;
		BottomLeft = bottomLeft;
		BottomRight = bottomRight;
	}

	public double Width => Distance(BottomLeft, BottomRight);

	public double Height => Distance(BottomLeft, TopLeft);

	/// <summary>
	/// Angle of the bottom edge in degrees, counter-clockwise from the x axis.
	/// </summary>
	public double Rotation => Math.Atan2(BottomRight.GetY() - BottomLeft.GetY(), BottomRight.GetX() - BottomLeft.GetX()) * 180.0 / Math.PI;

	public double Left => Math.Min(Math.Min(TopLeft.GetX(), TopRight.GetX()), Math.Min(BottomLeft.GetX(), BottomRight.GetX()));

	public double Right => Math.Max(Math.Max(TopLeft.GetX(), TopRight.GetX()), Math.Max(BottomLeft.GetX(), BottomRight.GetX()));

	public double Bottom => Math.Min(Math.Min(TopLeft.GetY(), TopRight.GetY()), Math.Min(BottomLeft.GetY(), BottomRight.GetY()));

	public double Top => Math.Max(Math.Max(TopLeft.GetY(), TopRight.GetY()), Math.Max(BottomLeft.GetY(), BottomRight.GetY()));

	private static double Distance(Point2D2 a, Point2D2 b)
	{
		double dx = b.GetX() - a.GetX();
		double dy = b.GetY() - a.GetY();
		return Math.Sqrt(dx * dx + dy * dy);
	}

	public override string ToString()
	{
		return $"[{TopLeft}, {Width}, {Height}]";
	}
}
