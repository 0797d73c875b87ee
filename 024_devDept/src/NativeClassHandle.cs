/*
 * Extends SharpDX.DXGI.SwapChain with constructors that hand the new instance to a NativeResource
 * call, and with getters and setters that wrap the calls nxs through nyc. The first three
 * constructors build the base from IntPtr.Zero and pass this as the last argument to resource.mwi,
 * mwj or mwr. The SessionState goes by reference, so changes made by the callee reach the caller's
 * variable. The IntPtr constructor and explicit cast wrap an existing pointer, with the cast
 * returning null for a zero pointer, and most getters turn an out-parameter call into a return
 * value.
 */
using System;
using System.Runtime.InteropServices;

[Guid("790a45f7-0d42-4876-983a-0a55cfe6f4aa")]
internal partial class NativeClassHandle : SharpDX.DXGI.SwapChain
{
    public NativeClassHandle(NativeResource resource,
               ComObjectBase source,
               IntPtr handle,
               ref SessionState state,
               SubresourceInfo? options = null, NativeHandleBase2 owner = null)
        : base(IntPtr.Zero)
    {
        resource.mwi(source,
                     handle, ref state,
                     options,
                     owner,
                     this);
    }

    public NativeClassHandle(NativeResource resource,
               ComObjectBase source,
               ComObjectBase target,
               ref SessionState state,
               NativeHandleBase2 owner = null)
        : base(IntPtr.Zero)
    {
        resource.mwj(source, target, ref state,
                     owner,
                     this);
    }

    public NativeClassHandle(NativeResource resource,
               ComObjectBase source,
               ref SessionState state,
               NativeHandleBase2 owner = null)
        : base(IntPtr.Zero)
    {
        resource.mwr(source, ref state,
                     owner,
                     this);
    }

    public NativeClassHandle(IntPtr handle)
        : base(handle) { }

    public static explicit operator NativeClassHandle(IntPtr handle)
    {
        return handle == IntPtr.Zero ? null : new NativeClassHandle(handle);
    }

    public SessionState GetToken()
    {
        SessionState token;
        nxs(out token);
        return token;
    }

    public SubresourceInfo GetOptions()
    {
        SubresourceInfo options;
        nxt(out options);
        return options;
    }

    public IntPtr GetHandle2()
    {
        IntPtr handle;
        nxu(out handle);
        return handle;
    }

    /// <summary>
    /// Unlike the other getters, this returns the result of nxx directly rather than through an out
    /// parameter.
    /// </summary>
    public NativeBool GetSource()
    {
        return nxx();
    }

    public NativeHandleBase2 GetOwner()
    {
        NativeHandleBase2 owner;
        nxy(out owner);
        return owner;
    }

    public Block2 GetExtra()
    {
        Block2 extra;
        nya(out extra);
        return extra;
    }

    public void SetExtra(Block2 extra)
    {
        nxz(extra);
    }

    public Metrics GetBinding()
    {
        Metrics binding;
        nyc(out binding);
        return binding;
    }

    public void SetBinding(Metrics binding)
    {
        nyb(binding);
    }
}
