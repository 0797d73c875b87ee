/*
 * Subscribes itself to a COM connection point found on the given container and passes every
 * transform call it receives straight to the target. The subscription is held by the cookie that
 * Advise returns and is ended by Dispose.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// Receives transform events from a COM connection point and forwards them to a target.
/// </summary>
internal sealed class EventSink : IAffineTransform, IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IConnectionPoint connectionPoint;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IAffineTransform target;
    /// <summary>
    /// -1 marks the sink as not subscribed.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int cookie = -1;

    public EventSink(IConnectionPointContainer container, IAffineTransform target)
    {
        this.target = target;
        var interfaceId = new Guid("00000000-0000-0000-0000-000000000000");
        container.FindConnectionPoint(ref interfaceId, out this.connectionPoint);
        // Advise makes the source call this object, so the sink is live as soon as the constructor
        // returns.
        this.connectionPoint.Advise(this, out this.cookie);
    }

    public void SetOffset(float x, float y)
    {
        this.target.SetOffset(x, y);
    }

    public void SetMatrix(float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33, float offsetX, float offsetY, float offsetZ)
    {
        this.target.SetMatrix(m11, m12, m13, m21, m22, m23, m31, m32, m33, offsetX, offsetY, offsetZ);
    }

    public void SetQuaternion(float x, float y, float z, float w, float offsetX, float offsetY, float offsetZ)
    {
        this.target.SetQuaternion(x, y, z, w, offsetX, offsetY, offsetZ);
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Resetting the cookie after Unadvise means a second Dispose does nothing.
            if (this.cookie != -1)
            {
                this.connectionPoint.Unadvise(this.cookie);
                this.cookie = -1;
            }

            GC.SuppressFinalize(this);
        }
    }

    ~EventSink()
    {
        // With disposing false, nothing is released here.
        this.Dispose(false);
    }

    public void Dispose()
    {
        this.Dispose(true);
    }
}
