/*
 * Wraps a native pointer as a DocumentHandle2 and converts IntPtr.Zero to null. It returns a
 * DecoderState and a LayerIndices read through the kia and kib out parameters.
 */
using System;
using System.Runtime.InteropServices;

[Guid("1D7B0652-185F-41c6-85CE-0C5BE3D4AE6C")]
internal sealed unsafe partial class NativeResultHandle : DocumentHandle2
{
    public NativeResultHandle(IntPtr ptr) : base(ptr) { }

    public static explicit operator NativeResultHandle(IntPtr from)
    {
        return from == IntPtr.Zero ? null : new NativeResultHandle(from);
    }

    public DecoderState GetPrimaryResult()
    {
        DecoderState value;
        this.kia(out value);
        return value;
    }

    public LayerIndices GetSecondaryResult()
    {
        LayerIndices value;
        this.kib(out value);
        return value;
    }
}
