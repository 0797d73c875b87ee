/*
 * Wraps a native interface pointer in a NativeDisposableHandle. The explicit IntPtr cast maps a
 * zero pointer to null and otherwise builds a new wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0000000c-0000-0000-C000-000000000046")]
internal sealed class ComObjectWrapper2 : NativeDisposableHandle, IByteStream, IStreamBuffer, IHandleProvider, IDisposableChain, IDisposable
{
    public ComObjectWrapper2(IntPtr ptr)
        : base(ptr)
    {
    }

    public static explicit operator ComObjectWrapper2(IntPtr ptr)
    {
        return ptr == IntPtr.Zero ? null : new ComObjectWrapper2(ptr);
    }
}
