/*
 * Wraps a native handle. The explicit conversion maps a zero handle to null, and Invoke passes
 * name, options and state to the base's sbw in reverse order.
 */
using System;

[System.Runtime.InteropServices.GuidAttribute("30961379-4609-4a41-998e-54fe567ee0c1")]
internal sealed partial class NativeComObject : NativeComHandle
{
    public NativeComObject(nint handle) : base(handle)
    {
    }
    public nint Invoke(string name, RenderOptions options, InteropState? state)
    {
        return sbw(state, options, name);
    }
    public static explicit operator NativeComObject(nint handle)
    {
        return handle == nint.Zero ? null : new NativeComObject(handle);
    }
}
