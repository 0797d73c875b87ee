/*
 * Wraps a native node pointer. Each Is…State method passes a node to a base query and is true only
 * when the result equals ComInterface2.True, so any other result counts as false. Parent, next and
 * child count come straight from the base readers, and a zero pointer casts to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("6E6FFA6A-9BAE-4613-A51E-91652D508C21")]
internal sealed partial class NativeNodeHandle : NativeObject
{
    public NativeNodeHandle(IntPtr handle) : base(handle)
    {
    }

    public bool IsValidState(NativeNodeHandle node)
    {
        return QueryValid(node) == ComInterface2.True;
    }

    public bool IsClosedState(NativeNodeHandle node)
    {
        return QueryClosed(node) == ComInterface2.True;
    }

    public bool IsPendingState(NativeNodeHandle node)
    {
        return QueryPending(node) == ComInterface2.True;
    }

    public static explicit operator NativeNodeHandle(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
            return null;

        return new NativeNodeHandle(handle);
    }

    public NodeInfo GetInfo()
    {
        ReadInfo(out NodeInfo info);
        return info;
    }

    public NativeNodeHandle GetParent()
    {
        return ReadParent();
    }

    public NativeNodeHandle GetNext()
    {
        return ReadNext();
    }

    public int GetChildCount()
    {
        return ReadChildCount();
    }
}
