/// <summary>
/// Subscribes itself as a sink on a COM connection point and forwards each SetPoint, SetMatrix and
/// SetPlacement callback unchanged to the host. The constructor finds the connection point by a
/// GUID read from ResourceStrings, and Advise returns a cookie. Dispose passes that cookie to
/// Unadvise. The finalizer calls Dispose(false), which does nothing, so the subscription ends only
/// through an explicit Dispose.
/// </summary>
internal sealed class ConnectionSink : IComMatrixSetter, System.IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IComMatrixSetter host;

    /// <summary>
    /// -1 means "not advised", and Dispose checks for it. A successful Advise overwrites it with
    /// the real cookie.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int cookie = -1;

    public ConnectionSink(System.Runtime.InteropServices.ComTypes.IConnectionPointContainer connectionPointContainer, IComMatrixSetter host)
    {
        this.host = host;
        System.Guid guid = new System.Guid(ResourceStrings.GetString(-587812));
        // If FindConnectionPoint or Advise throws, construction fails and no sink is left
        // registered by this object.
        connectionPointContainer.FindConnectionPoint(ref guid, out this.connectionPoint);
        // Passing this as the sink makes the connection point call this object's setter methods,
        // which relay to host.
        this.connectionPoint.Advise(this, out this.cookie);
    }

    public void SetPoint(float zoom, float scroll)
    {
        this.host.SetPoint(zoom, scroll);
    }

    public void SetMatrix(float frontViewVirtualTableValue, float frontViewZoom, float frontViewScroll, float frontViewRotationX, float frontViewRotationY, float frontViewRotationZ, float frontViewRotationW, float isometricViewVirtualTableValue, float isometricViewZoom, float isometricViewScroll, float isometricViewRotationZ, float isometricViewRotationW)
    {
        this.host.SetMatrix(frontViewVirtualTableValue, frontViewZoom, frontViewScroll, frontViewRotationX, frontViewRotationY, frontViewRotationZ, frontViewRotationW, isometricViewVirtualTableValue, isometricViewZoom, isometricViewScroll, isometricViewRotationZ, isometricViewRotationW);
    }

    public void SetPlacement(float virtualTableValue, float zoom, float scroll, float translationX, float translationY, float translationZ, float targetSize)
    {
        this.host.SetPlacement(virtualTableValue, zoom, scroll, translationX, translationY, translationZ, targetSize);
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unadvise is skipped when no cookie was ever obtained.
            if (this.cookie != -1)
            {
                this.connectionPoint.Unadvise(this.cookie);
            }
            // Suppressing finalization only on the disposing path matches the finalizer's
            // Dispose(false) call, which releases nothing.
            System.GC.SuppressFinalize(this);
        }
    }

    ~ConnectionSink()
    {
        this.Dispose(false);
    }

    public void Dispose()
    {
        this.Dispose(true);
    }
}
