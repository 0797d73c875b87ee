/*
 * Converts WPF path segments into GDI+ GraphicsPath geometry, plus small WPF-to-GDI+ conversions
 * for points, rectangles and matrices. The internal AppendSegment dispatches on the concrete
 * segment type to a private overload that appends the shape and returns the segment's end point,
 * which the caller passes as the start of the next segment. Quadratic curves are raised to cubic
 * ones because GraphicsPath only adds cubic Béziers, and arcs are resolved through WPF geometry
 * into non-arc segments that go back through the dispatcher.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Media;

internal static partial class PointConverter
{
    internal static System.Drawing.PointF AppendSegment(this System.Windows.Media.PathSegment pathSegment, System.Drawing.PointF startPoint, System.Drawing.Drawing2D.GraphicsPath gp)
    {
        // Unstroked segments are still appended; only a trace message is written.
        if (!pathSegment.IsStroked)
        {
            DrawingHelper.WriteTrace(ResourceStrings.GetString(984668399), Array.Empty<object>());
        }

        System.Windows.Media.ArcSegment arc;
        if ((arc = pathSegment as System.Windows.Media.ArcSegment) != null)
        {
            startPoint = AppendSegment(arc, startPoint, gp);
        }
        else
        {
            System.Windows.Media.BezierSegment bezier;
            if ((bezier = pathSegment as System.Windows.Media.BezierSegment) != null)
            {
                startPoint = AppendSegment(bezier, startPoint, gp);
            }
            else
            {
                System.Windows.Media.LineSegment line;
                if ((line = pathSegment as System.Windows.Media.LineSegment) != null)
                {
                    startPoint = AppendSegment(line, startPoint, gp);
                }
                else
                {
                    System.Windows.Media.PolyBezierSegment polyB;
                    if ((polyB = pathSegment as System.Windows.Media.PolyBezierSegment) != null)
                    {
                        startPoint = AppendSegment(polyB, startPoint, gp);
                    }
                    else
                    {
                        System.Windows.Media.PolyLineSegment polyL;
                        if ((polyL = pathSegment as System.Windows.Media.PolyLineSegment) != null)
                        {
                            startPoint = AppendSegment(polyL, startPoint, gp);
                        }
                        else
                        {
                            System.Windows.Media.PolyQuadraticBezierSegment polyQBezier;
                            if ((polyQBezier = pathSegment as System.Windows.Media.PolyQuadraticBezierSegment) != null)
                            {
                                startPoint = AppendSegment(polyQBezier, startPoint, gp);
                            }
                            else
                            {
                                System.Windows.Media.QuadraticBezierSegment qBezier;
                                if ((qBezier = pathSegment as System.Windows.Media.QuadraticBezierSegment) != null)
                                {
                                    startPoint = AppendSegment(qBezier, startPoint, gp);
                                }
                                else
                                {
                                    // Any other segment type throws ArgumentOutOfRangeException
                                    // carrying the type name.
                                    throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984668328), pathSegment.GetType().ToString());
                                }
                            }
                        }
                    }
                }
            }
        }

        return startPoint;
    }

    private static System.Drawing.PointF AppendSegment(this System.Windows.Media.LineSegment line, System.Drawing.PointF startPoint, System.Drawing.Drawing2D.GraphicsPath gp)
    {
        // The segment's own point becomes the new end point returned to the caller.
        var p = line.Point.ToPointF();
        gp.AddLine(startPoint, p);
        return p;
    }

    private static System.Drawing.PointF AppendSegment(this System.Windows.Media.PolyLineSegment line, System.Drawing.PointF startPoint, System.Drawing.Drawing2D.GraphicsPath gp)
    {
        // The array holds the start point followed by every segment point, so the lines form one
        // connected run; with an empty Points collection only the start is stored and returned.
        var points = new System.Drawing.PointF[line.Points.Count + 1];
        int i = 0;
        points[i++] = startPoint;
        foreach (var point in line.Points)
        {
            points[i++] = point.ToPointF();
        }
        gp.AddLines(points);
        return points[i - 1];
    }

    private static System.Drawing.PointF AppendSegment(this System.Windows.Media.BezierSegment bezier, System.Drawing.PointF startPoint, System.Drawing.Drawing2D.GraphicsPath gp)
    {
        var p3 = bezier.Point3.ToPointF();
        // WPF's Point1 and Point2 are the control points and Point3 the end, matching AddBezier's
        // start, control, control, end order.
        gp.AddBezier(startPoint, bezier.Point1.ToPointF(), bezier.Point2.ToPointF(), p3);
        return p3;
    }

    private static System.Drawing.PointF AppendSegment(this System.Windows.Media.PolyBezierSegment polyBezier, System.Drawing.PointF startPoint, System.Drawing.Drawing2D.GraphicsPath gp)
    {
        // AddBeziers takes a start followed by groups of three points, and WPF stores its points
        // as control, control, end triples, so they are placed directly after the start.
        var points = new System.Drawing.PointF[polyBezier.Points.Count + 1];
        int i = 0;
        points[i++] = startPoint;
        foreach (var point in polyBezier.Points)
        {
            points[i++] = point.ToPointF();
        }
        gp.AddBeziers(points);
        return points[points.Length - 1];
    }

    private static System.Drawing.PointF AppendSegment(this System.Windows.Media.QuadraticBezierSegment qBezier, System.Drawing.PointF startPoint, System.Drawing.Drawing2D.GraphicsPath gp)
    {
        var points = new System.Drawing.PointF[3];
        // The quadratic's control point and end become two cubic control points and the end in
        // points[0] to points[2].
        ToCubicControlPoints(startPoint, qBezier.Point1.ToPointF(), qBezier.Point2.ToPointF(), points, 0);
        gp.AddBezier(startPoint, points[0], points[1], points[2]);
        return points[2];
    }

    private static System.Drawing.PointF AppendSegment(this System.Windows.Media.PolyQuadraticBezierSegment qBezier, System.Drawing.PointF startPoint, System.Drawing.Drawing2D.GraphicsPath gp)
    {
        // Each quadratic uses two WPF points and yields three cubic points, so n points need 3n/2
        // slots plus one for the start. Example: 4 points (two curves) need 7 slots.
        var points = new System.Drawing.PointF[((3 * qBezier.Points.Count) / 2) + 1];
        int i = 0;
        points[i++] = startPoint;
        for (int j = 0; j < qBezier.Points.Count; j += 2)
        {
            // Each curve starts at the previous curve's end, points[i - 1], and writes its three
            // cubic points from index i onward.
            ToCubicControlPoints(points[i - 1], qBezier.Points[j].ToPointF(), qBezier.Points[j + 1].ToPointF(), points, i);
            i += 3;
        }
        gp.AddBeziers(points);
        return points[points.Length - 1];
    }

    /// <summary>
    /// Degree elevation from quadratic to cubic: the first control point lies two thirds of the way
    /// from the start toward the quadratic control point, the second one third of the way from that
    /// control point toward the end. Example: start (0,0), control (3,3), end (6,0) gives (2,2) and
    /// (4,2).
    /// </summary>
    private static void ToCubicControlPoints(System.Drawing.PointF p, System.Drawing.PointF p1, System.Drawing.PointF p2, System.Drawing.PointF[] points, int i)
    {
        points[i].X = p.X + ((2 * (p1.X - p.X)) / 3.0f);
        points[i].Y = p.Y + ((2 * (p1.Y - p.Y)) / 3.0f);
        points[i + 1].X = p1.X + ((p2.X - p1.X) / 3.0f);
        points[i + 1].Y = p1.Y + ((p2.Y - p1.Y) / 3.0f);
        points[i + 2].X = p2.X;
        points[i + 2].Y = p2.Y;
    }

    private static System.Drawing.PointF AppendSegment(this System.Windows.Media.ArcSegment arc, System.Drawing.PointF startPoint, System.Drawing.Drawing2D.GraphicsPath gp)
    {
        // Generate a PathGeometry of just the ArcSegment
        var g = new System.Windows.Media.PathGeometry
        {
            Figures = new System.Windows.Media.PathFigureCollection()
            {
                new System.Windows.Media.PathFigure()
                {
                    // The figure is closed and filled so the arc and its closing chord form a
                    // region that WPF can intersect.
                    IsFilled = true,
                    IsClosed = true,
                    StartPoint = new System.Windows.Point(startPoint.X, startPoint.Y),
                    Segments = new System.Windows.Media.PathSegmentCollection() { arc }
                }
            }
        };

        // The bounds grow by one unit on every side so the clipping rectangle fully contains the
        // arc region.
        var bounds = g.Bounds;
        bounds.Inflate(1.0, 1.0);

        // Remove the "outside" portion of the arc, but leave the rendering inside to get the pie shape
        var intersect = System.Windows.Media.PathGeometry.Combine(new System.Windows.Media.RectangleGeometry(bounds), g, System.Windows.Media.GeometryCombineMode.Intersect, System.Windows.Media.Transform.Identity);

        // The above logic only works when the outside portion is a single figure
        if (intersect.Figures.Count != 1)
        {
            throw new System.InvalidOperationException(ResourceStrings.GetString(984668509));
        }

        var figure = intersect.Figures[0];

        // The first segment of intersect should always be a line
        if (!(figure.Segments[0] is System.Windows.Media.LineSegment))
        {
            throw new System.InvalidOperationException(ResourceStrings.GetString(984668527));
        }

        // The first segment, a line, is skipped and drawing continues from the caller's start
        // point; each later segment goes back through the dispatcher, whose returned end point
        // starts the next one.
        var lastPoint = startPoint;
        for (int segIdx = 1; segIdx < figure.Segments.Count; ++segIdx)
        {
            // An arc here would send the dispatcher back into this method, so it is rejected
            // instead.
            if ((figure.Segments[segIdx] is System.Windows.Media.ArcSegment))
            {
                throw new System.InvalidOperationException(ResourceStrings.GetString(984668479));
            }

            lastPoint = figure.Segments[segIdx].AppendSegment(lastPoint, gp);
        }

        return lastPoint;
    }

    internal static System.Drawing.PointF ToPointF(this System.Windows.Point p)
    {
        // Coordinates are narrowed from double to float.
        return new System.Drawing.PointF((float)p.X, (float)p.Y);
    }

    internal static System.Drawing.RectangleF ToRectangleF(this System.Windows.Rect r)
    {
        return new System.Drawing.RectangleF((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height);
    }

    internal static System.Drawing.Drawing2D.Matrix ToGdiMatrix(this System.Windows.Media.Matrix m)
    {
        // The GDI+ Matrix takes the same six affine elements in M11, M12, M21, M22, dx, dy order.
        return new System.Drawing.Drawing2D.Matrix((float)m.M11, (float)m.M12, (float)m.M21, (float)m.M22, (float)m.OffsetX, (float)m.OffsetY);
    }
}
