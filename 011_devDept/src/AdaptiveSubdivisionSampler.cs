using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;
internal sealed class AdaptiveSubdivisionSampler : ToolpathCommand
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double _tolerance;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double _curvatureLimit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected CurveData _curve;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double _offset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<IncumbentPoint> _points = new List<IncumbentPoint>();

    public AdaptiveSubdivisionSampler()
    {
        Input = null;
        Output = null;
        _curve = null;
        _offset = 0.0;
        Children.Clear();
        Children.Add(new RegionEntityScanner());
        MaxSegmentLength = 0.1;
        _tolerance = 0.01;
        _curvatureLimit = 0.999;
    }

    public override void Dispose()
    {
        Children.Clear();
        base.Dispose();
    }

    public override void Recompute()
    {
        SampleCurve();
    }

    public void SetTolerance(double tolerance)
    {
        _tolerance = tolerance;
    }

    public void SetCurvatureLimit(double limit)
    {
        _curvatureLimit = limit;
    }

    public void SetOffset(double offset)
    {
        _offset = offset;
    }

    public double GetOffset()
    {
        return _offset;
    }

    public void SetCurve(CurveData curve)
    {
        _curve = curve;
        Children[0].Reset();
    }

    /// <summary>
    /// Returns a copy so callers cannot change the sampler's list.
    /// </summary>
    public List<IncumbentPoint> GetPoints()
    {
        return new List<IncumbentPoint>(_points);
    }

    /// <summary>
    /// Recursively bisects [start,end] until the chord is no longer than MaxSegmentLength and is
    /// either flat or no longer than _tolerance. Only end points are appended, so the caller must
    /// add the segment's start point first. The points come out in parameter order because the left
    /// half recurses before the right.
    /// </summary>
    protected void Subdivide(ValueSource source, double start, double end, IncumbentPoint startPoint, IncumbentPoint endPoint)
    {
        double mid = start + (end - start) / 2.0;
        IncumbentPoint midPoint = new IncumbentPoint(source.Sample(mid));
        Children[0].ScanRegion(midPoint);
        double length = ((Vector32)endPoint - (Vector32)startPoint).Length();
        // A chord shorter than _tolerance ends the recursion even on a sharp bend, which bounds
        // the depth on cusps.
        if (length > MaxSegmentLength || (!IsFlat(startPoint, midPoint, endPoint) && length > _tolerance))
        {
            Subdivide(source, start, mid, new IncumbentPoint(startPoint), new IncumbentPoint(midPoint));
            Subdivide(source, mid, end, new IncumbentPoint(midPoint), new IncumbentPoint(endPoint));
        }
        else
        {
            _points.Add(endPoint);
        }
    }

    /// <summary>
    /// Flat means the two half-chords point almost the same way. With _curvatureLimit 0.999, the
    /// turn must be under about 2.6 degrees. Coincident points normalize to an undefined direction.
    /// </summary>
    protected bool IsFlat(IncumbentPoint first, IncumbentPoint middle, IncumbentPoint last)
    {
        IncumbentPoint p = new IncumbentPoint((Vector32)middle - (Vector32)first);
        IncumbentPoint p2 = new IncumbentPoint((Vector32)last - (Vector32)middle);
        p.Normalize();
        p2.Normalize();
        return p.Dot(p2) > _curvatureLimit;
    }

    /// <summary>
    /// Each segment is sampled over its own parameter range 0..1. When segments join end to start,
    /// the shared point appears twice in _points.
    /// </summary>
    protected void SampleCurve()
    {
        _points.Clear();
        foreach (ValueSource segment in _curve.Segments)
        {
            IncumbentPoint point3D = new IncumbentPoint(segment.Sample(0.0));
            IncumbentPoint point3D2 = new IncumbentPoint(segment.Sample(1.0));
            Children[0].ScanRegion(point3D);
            Children[0].ScanRegion(point3D2);
            _points.Add(point3D);
            Subdivide(segment, 0.0, 1.0, new IncumbentPoint(point3D), new IncumbentPoint(point3D2));
        }
    }
}
