/*
 * Wraps a COM interface pointer through SharpDX ComObject. The Guid attribute names the interface.
 * Each public getter calls a matching Core method and returns its result. The ones with out
 * parameters become plain return values.
 */
using System;
using System.Runtime.InteropServices;

[Guid("3ce6cc22-dbf2-44f4-894d-f9c34a337139")]
internal sealed partial class NativeHandle2 : SharpDX.ComObject
{
    public NativeHandle2(IntPtr nativePtr) : base(nativePtr)
    {
    }

    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper around nothing, so callers must
    /// null-check the result.
    /// </summary>
    public static explicit operator NativeHandle2(IntPtr nativePtr)
    {
        return nativePtr == IntPtr.Zero ? null : new NativeHandle2(nativePtr);
    }

    public int GetCount()
    {
        return GetCountCore();
    }

    public int GetStride()
    {
        return GetStrideCore();
    }

    public int GetOffset()
    {
        return GetOffsetCore();
    }

    public int GetFlags()
    {
        return GetFlagsCore();
    }

    public DocumentHandle3 GetLayout()
    {
        DocumentHandle3 _layout;
        GetLayoutCore(out _layout);
        return _layout;
    }

    public NativeDescriptor GetDescriptor()
    {
        NativeDescriptor _descriptor;
        GetDescriptorCore(out _descriptor);
        return _descriptor;
    }

    public NativeBufferHandle GetState()
    {
        NativeBufferHandle _state;
        GetStateCore(out _state);
        return _state;
    }
}
