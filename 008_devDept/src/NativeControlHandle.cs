/*
 * Typed wrapper over a native pointer, derived from ue. Casting IntPtr.Zero yields null rather
 * than a wrapper around a zero pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("6007896c-3244-4afd-bf18-a6d3beda5023")]
internal sealed class NativeControlHandle : ue
{
    public NativeControlHandle(IntPtr a) : base(a) { }

    public static explicit operator NativeControlHandle(IntPtr a)
    {
        if (a == IntPtr.Zero) return null;
        return new NativeControlHandle(a);
    }
}
