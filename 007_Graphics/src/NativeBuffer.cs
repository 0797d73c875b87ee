/*
 * Wraps a raw IntPtr handle as a BufferWrapper, built by constructor or explicit cast.
 */
using System;
using System.Runtime.InteropServices;

[Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
public sealed class BufferWrapper : HandleBase<BufferTypeInfo>
{
    // Constructors.
    public BufferWrapper(IntPtr handle)
        : base(handle)
    {
    }

    // Conversions.

    public static explicit operator BufferWrapper(IntPtr handle)
    {
        // A zero handle casts to null, never a wrapper.
        if (handle == IntPtr.Zero) return null;
        return new BufferWrapper(handle);
    }
}
