/*
 * Thin wrapper over a native object pointer that exposes its count through QueryCount.
 */
using System;
using System.Runtime.InteropServices;

[Guid("4b35d0cd-1e15-4258-9c98-1b1333f6dd3b")]
internal partial class NativeCounter : NativeObject2
{
    public NativeCounter(nint pointer) : base(pointer)
    {
    }

    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper around nothing.
    /// </summary>
    public static explicit operator NativeCounter(nint pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeCounter(pointer);
        }

        return null;
    }

    public int GetCount()
    {
        return QueryCount();
    }
}
