using System;
using System.Runtime.InteropServices;

/// <summary>
/// Sealed buffer wrapper; casting a zero pointer gives null.
/// </summary>
[Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
public sealed class NativeBuffer : NativeWrapper<BufferTypeInfo>
{
    // Constructors.
    public NativeBuffer(IntPtr handle)
        : base(handle)
    {
    }

    // Conversions.

    public static explicit operator NativeBuffer(IntPtr handle)
    {
        if (handle == IntPtr.Zero) return null;
        return new NativeBuffer(handle);
    }
}
