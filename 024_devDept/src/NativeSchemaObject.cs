/*
 * Wraps a native handle, mapping a zero handle to null on explicit conversion. GetHandle4 returns
 * the base's sey result.
 */
using System;

[System.Runtime.InteropServices.GuidAttribute("b2daad8b-03d4-4dbf-95eb-32ab4b63d0ab")]
internal sealed partial class NativeSchemaObject : ComObjectBase
{
    public NativeSchemaObject(nint handle) : base(handle)
    {
    }
    public static explicit operator NativeSchemaObject(nint handle)
    {
        return handle == nint.Zero ? null : new NativeSchemaObject(handle);
    }
    public NativeBool GetHandle4()
    {
        return sey();
    }
}
