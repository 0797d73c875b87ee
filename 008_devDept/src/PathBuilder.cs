using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal sealed class PathBuilder
{
    private double? _tolerance;
    private readonly Dictionary<int, double> _parameters = new Dictionary<int, double>();
    private readonly BufferQueue _pathCommands = new BufferQueue();
    private readonly List<ContentElement> _segments = new List<ContentElement>();
    private Point2D2 _currentPoint = new Point2D2(0, 0);

    #region Property Methods

    public BufferQueue GetPathCommands()
    {
        return _pathCommands;
    }

    public List<ContentElement> GetSegments()
    {
        return _segments;
    }

    public Point2D2 GetCurrentPoint()
    {
        return _currentPoint;
    }

    public void SetCurrentPoint(Point2D2 point)
    {
        _currentPoint = point;
    }

    public double? GetTolerance()
    {
        return _tolerance;
    }

    public void SetTolerance(double? tolerance)
    {
        _tolerance = tolerance;
    }

    #endregion

    #region Methods

    public void AddRelativeLineX(double dx)
    {
        AddRelativeLine(dx: dx, dy: 0);
    }

    public void AddRelativeLineY(double dy)
    {
        AddRelativeLine(dx: 0, dy: dy);
    }

    /// <summary>
    /// Starts a new segment at the point reached by applying the offset, and that point becomes the
    /// current point.
    /// </summary>
    public void AddRelativeSegment(double dx, double dy)
    {
        StartSegment();
        var point = new Point2D2(
                        GetCurrentPoint().aaqg() + dx, 
                        GetCurrentPoint().aaqh() + dy);

        GetSegments()[GetSegments().Count - 1].xns(
                                     point.aaqg(), 
                                     point.aaqh());

        SetCurrentPoint(point: point);
    }

    public void AddHorizontalLine(double dx)
    {
        StartSegment();
        GetSegments()[GetSegments().Count - 1].xns(
                                     GetCurrentPoint().aaqg() + dx, 
                                     GetCurrentPoint().aaqh());

        SetCurrentPoint(point: GetCurrentPoint().aaqi(dx));
    }

    public void AddVerticalLine(double dy)
    {
        StartSegment();
        GetSegments()[GetSegments().Count - 1].xns(
                                     GetCurrentPoint().aaqg(), 
                                     GetCurrentPoint().aaqh() + dy);

        SetCurrentPoint(point: GetCurrentPoint().aaqj(dy));
    }

    /// <summary>
    /// Each control offset is relative to the previous control point rather than to the start.
    /// Example: starting at (0,0) with offsets (1,0), (1,0) and (1,0), the curve ends at (3,0).
    /// Like AddRelativeLine, this needs an existing segment.
    /// </summary>
    public void AddRelativeCurve(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
    {
        double x1 = GetCurrentPoint().aaqg() + dx1;
        double y1 = GetCurrentPoint().aaqh() + dy1;
        var x2 = x1 + dx2;
        var y2 = y1 + dy2;
        var x3 = x2 + dx3;
        var y3 = y2 + dy3;
        GetSegments()[GetSegments().Count - 1].xnv(
                                     x1, 
                                     y1, 
                                     x2, 
                                     y2, 
                                     x3, 
                                     y3);

        SetCurrentPoint(point: new Point2D2(x3, y3));
    }

    /// <summary>
    /// Requires at least one segment already started; with an empty list the index -1 throws.
    /// </summary>
    public void AddRelativeLine(double dx, double dy)
    {
        var point = new Point2D2(
                        GetCurrentPoint().aaqg() + dx, 
                        GetCurrentPoint().aaqh() + dy);

        GetSegments()[GetSegments().Count - 1].xnt(
                                     point.aaqg(), 
                                     point.aaqh());

        SetCurrentPoint(point: point);
    }

    public void AddPoints(IReadOnlyList<(double X, double Y)> points)
    {
    }

    public void AddPointPairs(IReadOnlyList<(double X, double Y)> points)
    {
    }

    public void SetParameter(double value, int key)
    {
        _parameters[key: key] = value;
    }

    /// <summary>
    /// Closes the last open segment, if there is one, before adding a new one, so only the newest
    /// segment is ever open.
    /// </summary>
    private void StartSegment()
    {
        if (GetSegments().Count > 0)
        {
            GetSegments()[GetSegments().Count - 1].xnw();
        }

        GetSegments().Add(item: new ContentElement());
    }

    /// <summary>
    /// Removes the value once it is read; a key that is missing or already taken throws
    /// KeyNotFoundException.
    /// </summary>
    public double TakeParameter(int key)
    {
        var value = _parameters[key: key];
        _parameters.Remove(key: key);
        return value;
    }

    /// <summary>
    /// Thresholds: fewer than 1240 gives 107, fewer than 33900 gives 1131, anything else gives
    /// 32768. Example: a count of 5000 gives 1131.
    /// </summary>
    public static int GetCurveSteps(int count) => count < 1240
        ? 107
        : count < 33900
            ? 1131
            : 32768;

    #endregion
}
