/*
 * Subscribes to a COM connection point and passes the pointer, curve and arc callbacks it receives
 * on to a wrapped IPointerEvents target. The constructor finds the connection point through the
 * looked-up interface id and registers this object there, storing the returned cookie. Dispose
 * gives that cookie back with Unadvise.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;

internal sealed class ComEventSink : IDisposable, IPointerEvents
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IConnectionPoint connectionPoint;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IPointerEvents target;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int cookie = -1;

    public ComEventSink(IConnectionPointContainer container, IPointerEvents events)
    {
        target = events;

        // Obtain the IConnectionPoint interface.
        System.Guid guid = new System.Guid(StringResolver.Lookup(965892613));
        container.FindConnectionPoint(ref guid, out connectionPoint);

        connectionPoint.Advise(this, out cookie);
    }

    public void PointerMoved(float p0, float p1)
    {
        target.PointerMoved(p0, p1);
    }

    public void CubicCurveTo(float p0, float p1, float p2, float p3, float p4, float p5, float p6, float p7, float p8, float p9, float p10, float p11)
    {
        target.CubicCurveTo(p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11);
    }

    public void ArcTo(float p0, float p1, float p2, float p3, float p4, float p5, float p6)
    {
        target.ArcTo(p0, p1, p2, p3, p4, p5, p6);
    }

    /// <summary>
    /// Only the explicit Dispose path passes true and unadvises. The finalizer passes false, so
    /// that path leaves the connection point alone.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (cookie != -1)
            {
                connectionPoint.Unadvise(cookie);
            }

            GC.SuppressFinalize(this);
        }
    }

    ~ComEventSink()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
