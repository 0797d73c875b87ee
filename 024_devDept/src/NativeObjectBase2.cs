/*
 * Gives a managed object a native block of two pointer slots. The first slot holds the callback
 * table from GetVTable and the second holds a GCHandle to the object. Initialize must build the
 * block before FromNativePointer can read the second slot back to recover the managed object.
 */
using System;
using System.Runtime.InteropServices;

internal abstract class NativeObjectBase2 : NativeObject
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    IDisposableChain owner;
    protected NativeObjectBase2()
    {
    }
    public IDisposableChain GetOwner()
    {
        return owner;
    }
    void SetOwner(IDisposableChain value)
    {
        owner = value;
    }
    public unsafe virtual void Initialize(IDisposableChain chain)
    {
        SetOwner(chain);
        SetHandle(Marshal.AllocHGlobal(IntPtr.Size * 2));
        GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(this);
        Marshal.WriteIntPtr(GetHandle(), GetVTable().GetTablePointer());
        *(nint*)((nint)GetHandle() + sizeof(nint)) = System.Runtime.InteropServices.GCHandle.ToIntPtr(handle);
    }
    protected abstract CallbackTable GetVTable();
    internal static unsafe T FromNativePointer<T>(nint ptr) where T : NativeObjectBase2
    {
        GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(*(nint*)(ptr + sizeof(nint)));
        return (T)handle.Target;
    }
}
