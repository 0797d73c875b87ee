/*
 * Pairs a disposable resource with the ResourceOwner it belongs to and an optional name. Disposing
 * with disposing set to true disposes the resource once and drops the reference, so later calls do
 * nothing. The finalizer path leaves the resource alone.
 */
using System;
using System.Diagnostics;

internal abstract class ManagedResource<T> : CallbackBase where T : class, IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private T resource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ResourceOwner context;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name;

    protected ManagedResource(T resource, ResourceOwner context, string name = null)
    {
        SetResource(resource);
        SetContext(context);
        SetName(name);
    }

    public T Resource()
    {
        return resource;
    }

    private void SetResource(T value)
    {
        resource = value;
    }

    public ResourceOwner Context()
    {
        return context;
    }

    private void SetContext(ResourceOwner value)
    {
        context = value;
    }

    /// <summary>
    /// Delegates to the context's adpf, so a null context throws NullReferenceException here.
    /// </summary>
    public bool IsAvailable()
    {
        return Context().adpf();
    }

    public string Name()
    {
        return name;
    }

    private void SetName(string value)
    {
        name = value;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && Resource() != null)
        {
            Resource().Dispose();
            SetResource(null);
        }
    }
}
