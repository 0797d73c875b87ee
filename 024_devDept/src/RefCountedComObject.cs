/*
 * Keeps a reference count that starts at 1 and owns an inner disposable, which is disposed and
 * cleared when the last reference is released. Counts change through compare-and-swap loops, and
 * disposing releases one reference.
 */
using System;
using System.Diagnostics;

internal abstract class RefCountedComObject : ComBase, IDisposableChain, IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IDisposable inner;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int refCount = 1;

    protected RefCountedComObject() { }

    protected override void Dispose2(bool disposing)
    {
        if (disposing) this.Release();
    }

    /// <summary>
    /// Adds a reference and returns the new count, throwing once the count has reached 0. The loop
    /// retries with the fresh value whenever another thread changed the count between the read and
    /// the swap.
    /// </summary>
    public int GetRefCount()
    {
        int c1 = System.Threading.Volatile.Read(ref this.refCount);
        while (true)
        {
            if (c1 == 0) throw new System.ObjectDisposedException("DirectX11Special");
            var c2 = System.Threading.Interlocked.CompareExchange(ref this.refCount, c1 + 1, c1);
            if (c2 == c1) return c1 + 1;
            c1 = c2;
        }
    }

    public int Release()
    {
        int c1 = System.Threading.Volatile.Read(ref this.refCount);
        while (true)
        {
            int c2 = System.Threading.Interlocked.CompareExchange(ref this.refCount, c1 - 1, c1);
            if (c2 == c1)
            {
                // Only the transition from 1 to 0 disposes the inner object.
                if (c1 == 1)
                {
                    ((IDisposableChain)this).GetInner().Dispose();
                    ((IDisposableChain)this).SetInner(null);
                }
                return c1 - 1;
            }
            c1 = c2;
        }
    }

    public ComInterface2 QueryHandle(ref Guid iid, out IntPtr handle)
    {
        var c1 = (ComInterface)((IDisposableChain)this).GetInner();
        handle = c1.mdu(iid);
        if (handle == IntPtr.Zero) return ComInterface2.NoInterface;
        return ComInterface2.Ok;
    }

    IDisposable IDisposableChain.GetInner() => this.inner;

    void IDisposableChain.SetInner(IDisposable p) => this.inner = p;
}
