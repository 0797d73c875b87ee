/*
 * Collects curve commands in call order into Commands, wrapping point segments as SeriesWrapper
 * and circular arcs as DistributionAdapter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class CurveData : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public List<ValueSource> Commands = new List<ValueSource>();

    public CurveData()
    {
    }

    public CurveData(CurveData other)
    {
    }

    public void Dispose()
    {
    }

    public void AddAjbItem(PointSegment segment)
    {
        Commands.Add(new SeriesWrapper(segment));
    }

    public void AddBmdItem(CircularArc arc)
    {
        Commands.Add(new DistributionAdapter(arc));
    }
}
