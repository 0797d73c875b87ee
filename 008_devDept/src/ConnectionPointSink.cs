/*
 * Registers itself as a sink on a COM connection point and passes each MoveTo, AddCurve and AddArc
 * call unchanged to the wrapped IPathBuilder. The constructor finds the connection point by an
 * interface id read from ResourceStrings, then calls Advise and keeps the returned cookie. Dispose
 * later hands that cookie to Unadvise.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

internal sealed class ConnectionPointSink : IPathBuilder, IDisposable
{
    private readonly IConnectionPoint connectionPoint;
    private readonly IPathBuilder target;
    /// <summary>
    /// -1 means no Advise cookie is held; Dispose calls Unadvise only when the value differs.
    /// </summary>
    private int cookie = -1;
    public ConnectionPointSink(IConnectionPointContainer cpc, IPathBuilder signal)
    {
        target = signal;
        var interfaceId = new Guid(ResourceStrings.GetString(984765803));
        cpc.FindConnectionPoint(ref interfaceId, out connectionPoint);
        connectionPoint.Advise(this, out cookie);
    }
    public void MoveTo(float x, float y)
    {
        target.MoveTo(x, y);
    }
    public void AddCurve(float a, float b, float c, float d, float e, float f, float g, float h, float i, float j, float k, float l)
    {
        target.AddCurve(a, b, c, d, e, f, g, h, i, j, k, l);
    }
    public void AddArc(float a, float b, float c, float d, float e, float f, float g)
    {
        target.AddArc(a, b, c, d, e, f, g);
    }
    /// <summary>
    /// Only the explicit Dispose path unadvises; from the finalizer, disposing is false and nothing
    /// is done.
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
    ~ConnectionPointSink()
    {
        Dispose(disposing: false);
    }
    public void Dispose()
    {
        Dispose(disposing: true);
    }
}
