using System;

/// <summary>
/// Base of the objects that hold native or shared resources: Dispose releases them once, through
/// Dispose(bool), which calls the OnDispose hook.
/// </summary>
internal abstract class CallbackBase : IDisposable
{
    private bool disposed;

    private object proxy;

    /// <summary>
    /// The proxy registered for this callback, or null before one is made.
    /// </summary>
    public object GetProxy()
    {
        return proxy;
    }

    public void SetProxy(object value)
    {
        proxy = value;
    }

    /// <summary>
    /// Releases the resources; a second call does nothing.
    /// </summary>
    public void Dispose()
    {
        if (disposed)
            return;

        Dispose(true);
        disposed = true;
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases the resources; disposing is false on the finalizer path, where managed objects
    /// are not touched.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        OnDispose(disposing);
    }

    /// <summary>
    /// Called from Dispose(bool), for a derived class that only adds to the release.
    /// </summary>
    protected virtual void OnDispose(bool disposing)
    {
    }
}
