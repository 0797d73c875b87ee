/*
 * Appends WPF path segments to a GDI+ GraphicsPath. AppendSegment picks a converter by segment
 * type, and each converter adds its segment from the given start point and returns the segment's
 * end point. The caller passes that end point in as the start of the next segment. Quadratic
 * curves are raised to cubic ones, and arcs are flattened by WPF geometry before their pieces go
 * back through AppendSegment. Small extensions turn WPF points, rectangles and matrices into float
 * System.Drawing types.
 */
using System;
using System.Drawing.Drawing2D;
using Drawing = System.Drawing;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// Converts WPF path segments into a GDI+ GraphicsPath.
/// </summary>
internal static class WpfPathConverter
{
	internal static Drawing.PointF AppendSegment(this System.Windows.Media.PathSegment pathSegment, Drawing.PointF ptStart, Drawing.Drawing2D.GraphicsPath path)
	{
		// A non-stroked segment only triggers the DrawingExport.jrg call; it is still appended.
		if (!pathSegment.IsStroked)
			DrawingExport.jrg(StringResolver.Lookup(966226524));

		if (pathSegment is ArcSegment)
			ptStart = ConvertArcSegmentToPath(pathSegment as ArcSegment, ptStart, path);
		else if (pathSegment is BezierSegment)
			ptStart = ConvertBezierSegmentToPath(pathSegment as BezierSegment, ptStart, path);
		else if (pathSegment is LineSegment)
			ptStart = ConvertLineSegmentToPath(pathSegment as LineSegment, ptStart, path);
		else if (pathSegment is PolyBezierSegment)
			ptStart = ConvertPolyBezierSegmentToPath(pathSegment as PolyBezierSegment, ptStart, path);
		else if (pathSegment is PolyLineSegment)
			ptStart = ConvertPolyLineSegmentToPath(pathSegment as PolyLineSegment, ptStart, path);
		else if (pathSegment is PolyQuadraticBezierSegment)
			ptStart = ConvertPolyQuadraticBezierSegmentToPath(pathSegment as PolyQuadraticBezierSegment, ptStart, path);
		else if (pathSegment is QuadraticBezierSegment)
			ptStart = ConvertQuadraticBezierSegmentToPath(pathSegment as QuadraticBezierSegment, ptStart, path);
		else
			throw new ArgumentOutOfRangeException(StringResolver.Lookup(966226463), pathSegment.GetType().ToString());

		return ptStart;
	}

	private static Drawing.PointF ConvertLineSegmentToPath(this LineSegment seg, Drawing.PointF ptStart, Drawing.Drawing2D.GraphicsPath path)
	{
		Drawing.PointF ptTo = seg.Point.ToPointF();
		path.AddLine(ptStart, ptTo);

		return ptTo;
	}

	private static Drawing.PointF ConvertPolyLineSegmentToPath(this PolyLineSegment seg, Drawing.PointF ptStart, Drawing.Drawing2D.GraphicsPath path)
	{
		// One slot more than the segment's points lets the current start point lead the list.
		Drawing.PointF[] pts = new Drawing.PointF[seg.Points.Count + 1];
		int index = 0;

		pts[index++] = ptStart;

		foreach (Point pt in seg.Points)
			pts[index++] = pt.ToPointF();

		path.AddLines(pts);

		return pts[index - 1];
	}

	private static Drawing.PointF ConvertBezierSegmentToPath(this BezierSegment seg, Drawing.PointF ptStart, Drawing.Drawing2D.GraphicsPath path)
	{
		Drawing.PointF ptTo = seg.Point3.ToPointF();
		path.AddBezier(ptStart,
					   seg.Point1.ToPointF(),
					   seg.Point2.ToPointF(),
					   ptTo);
		return ptTo;
	}

	private static Drawing.PointF ConvertPolyBezierSegmentToPath(this PolyBezierSegment seg, Drawing.PointF ptStart, Drawing.Drawing2D.GraphicsPath path)
	{
		// AddBeziers needs 3n+1 points: the start point plus three per cubic curve.
		Drawing.PointF[] pts = new Drawing.PointF[seg.Points.Count + 1];
		int index = 0;

		pts[index++] = ptStart;

		foreach (Point pt in seg.Points)
			pts[index++] = pt.ToPointF();

		path.AddBeziers(pts);

		return pts[pts.Length - 1];
	}

	private static Drawing.PointF ConvertQuadraticBezierSegmentToPath(QuadraticBezierSegment seg, Drawing.PointF ptStart, Drawing.Drawing2D.GraphicsPath path)
	{
		Drawing.PointF[] pts = new Drawing.PointF[3];

		Convert(ptStart, seg.Point1.ToPointF(), seg.Point2.ToPointF(), pts, 0);
		path.AddBezier(ptStart, pts[0], pts[1], pts[2]);

		return pts[2];
	}

	private static Drawing.PointF ConvertPolyQuadraticBezierSegmentToPath(
		PolyQuadraticBezierSegment seg, Drawing.PointF ptStart, Drawing.Drawing2D.GraphicsPath path)
	{
		// Each quadratic uses two points and becomes three cubic points, so 4 points give 3*4/2+1
		// = 7 entries. Each conversion starts from the previous end at pts[index - 1].
		Drawing.PointF[] pts = new Drawing.PointF[3 * seg.Points.Count / 2 + 1];
		int index = 0;

		pts[index++] = ptStart;

		for (int i = 0; i < seg.Points.Count; i += 2)
		{
			Convert(pts[index - 1], seg.Points[i].ToPointF(),
					seg.Points[i + 1].ToPointF(), pts, index);

			index += 3;
		}

		path.AddBeziers(pts);

		return pts[pts.Length - 1];
	}

	private static void Convert(Drawing.PointF pt0, Drawing.PointF pt1, Drawing.PointF pt2, Drawing.PointF[] pts, int index)
	{
		// Degree elevation: the first control point is P0 + 2/3(P1-P0), the second is P1 +
		// (P2-P1)/3, and the end stays P2. For example, P0 (0,0), P1 (3,3), P2 (6,0) give (2,2),
		// (4,2), (6,0).
		pts[index + 0].X = pt0.X + 2f * (pt1.X - pt0.X) / 3f;
		pts[index + 0].Y = pt0.Y + 2f * (pt1.Y - pt0.Y) / 3f;

		pts[index + 1].X = pt1.X + (pt2.X - pt1.X) / 3;
		pts[index + 1].Y = pt1.Y + (pt2.Y - pt1.Y) / 3;

		pts[index + 2].X = pt2.X;
		pts[index + 2].Y = pt2.Y;
	}

	private static Drawing.PointF ConvertArcSegmentToPath(ArcSegment seg, Drawing.PointF ptStart, Drawing.Drawing2D.GraphicsPath path)
	{
		PathGeometry pg = new PathGeometry
		{
			Figures = new PathFigureCollection
					{
						new PathFigure
						{
							IsFilled = true,
							IsClosed = true,
							StartPoint = new Point(ptStart.X, ptStart.Y),
							Segments = new PathSegmentCollection { seg }
						}
					}
		};
		// flatten it to line segments and arcs
		Rect rect = pg.Bounds;
		// Intersecting the figure with its own bounds, grown by one unit, makes WPF return a
		// figure built from other segment types in place of the arc.
		rect.Inflate(1, 1);
		PathGeometry flattened =
			Geometry.Combine(
				new RectangleGeometry(rect),
				pg,
				GeometryCombineMode.Intersect,
				Transform.Identity);

		if (flattened.Figures.Count != 1)
			throw new InvalidOperationException(StringResolver.Lookup(966233578));

		PathFigure pf = flattened.Figures[0];

		// first one must be line
		if (!(pf.Segments[0] is LineSegment))
			throw new InvalidOperationException(StringResolver.Lookup(966233564));

		Drawing.PointF ptLast = ptStart;

		// Segment 0 is skipped and drawing continues from ptStart. A remaining arc would recurse
		// back into this method, so it throws instead.
		for (int i = 1; i < pf.Segments.Count; i++)
		{
			if (pf.Segments[i] is ArcSegment)
				throw new InvalidOperationException(StringResolver.Lookup(966233484));

			ptLast = AppendSegment(pf.Segments[i], ptLast, path);
		}

		return ptLast;
	}

	internal static Drawing.PointF ToPointF(this System.Windows.Point wpfPoint)
	{
		// Narrows the doubles to float, so precision beyond float is lost.
		return new Drawing.PointF((float)wpfPoint.X, (float)wpfPoint.Y);
	}

	internal static Drawing.RectangleF ToRectangleF(this System.Windows.Rect wpfRect)
	{
		return new Drawing.RectangleF((float)wpfRect.X, (float)wpfRect.Y, (float)wpfRect.Width,
									  (float)wpfRect.Height);
	}

	internal static Drawing.Drawing2D.Matrix ToMatrix(this System.Windows.Media.Matrix wpfMatrix)
	{
		// The argument order matches both types: M11, M12, M21, M22, then the X and Y offsets.
		return new Drawing.Drawing2D.Matrix((float)wpfMatrix.M11, (float)wpfMatrix.M12,
											(float)wpfMatrix.M21, (float)wpfMatrix.M22,
											(float)wpfMatrix.OffsetX, (float)wpfMatrix.OffsetY);
	}
}
