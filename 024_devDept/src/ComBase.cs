/*
 * Base for disposable objects that raises notifications around disposal. Handlers are added and
 * removed without locks. DisposeCore is reached from Dispose with true or from the finalizer with
 * false, and the flag stops it from running again once it has finished. It invokes the disposing
 * handlers, then the subclass's ReleaseResources, then suppresses finalization, marks the object
 * disposed and invokes the disposed handlers.
 */
using System;
using System.Diagnostics;
using System.Threading;

internal abstract class ComBase : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler<EventArgs> disposingHandlers;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler<EventArgs> disposedHandlers;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isDisposed;

    protected abstract void ReleaseResources(bool disposing);

    protected ComBase()
    {
    }

    public void AddDisposing(EventHandler<EventArgs> handler)
    {
        // Builds a new delegate list from a snapshot and publishes it with CompareExchange. If
        // another thread changed the field in the meantime, the returned value differs from the
        // snapshot and the loop repeats with it, so no concurrent add or remove is lost. The three
        // methods below use the same loop.
        EventHandler<EventArgs> current = disposingHandlers;
        EventHandler<EventArgs> previous;

        do
        {
            previous = current;
            EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref disposingHandlers, combined, previous);
        }
        while (current != previous);
    }

    public void RemoveDisposing(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> current = disposingHandlers;
        EventHandler<EventArgs> previous;

        do
        {
            previous = current;
            // Delegate.Remove drops the last matching occurrence and returns the list unchanged
            // when the handler is not in it.
            EventHandler<EventArgs> remaining = (EventHandler<EventArgs>)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref disposingHandlers, remaining, previous);
        }
        while (current != previous);
    }

    public void AddDisposed(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> current = disposedHandlers;
        EventHandler<EventArgs> previous;

        do
        {
            previous = current;
            EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref disposedHandlers, combined, previous);
        }
        while (current != previous);
    }

    public void RemoveDisposed(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> current = disposedHandlers;
        EventHandler<EventArgs> previous;

        do
        {
            previous = current;
            EventHandler<EventArgs> remaining = (EventHandler<EventArgs>)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref disposedHandlers, remaining, previous);
        }
        while (current != previous);
    }

    ~ComBase()
    {
        DisposeCore(false);
    }

    public bool IsDisposed()
    {
        return isDisposed;
    }

    private void SetDisposed(bool value)
    {
        isDisposed = value;
    }

    public void Dispose()
    {
        DisposeCore(true);
    }

    private void DisposeCore(bool disposing)
    {
        if (IsDisposed())
            return;
        // Each handler list is read into a local once, so the null test and the call see the same
        // list even if another thread edits the field.
        EventHandler<EventArgs> before = disposingHandlers;
        before?.Invoke(this, EventArgsFactory.eql(disposing));
        // If ReleaseResources throws, the flag stays unset and the disposed handlers do not run,
        // so a later Dispose call starts over.
        ReleaseResources(disposing);
        GC.SuppressFinalize(this);
        SetDisposed(true);
        EventHandler<EventArgs> after = disposedHandlers;
        after?.Invoke(this, EventArgsFactory.eql(disposing));
    }
}
