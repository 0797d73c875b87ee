using System;
using System.Runtime.InteropServices;

/// <summary>
/// Sealed resource wrapper; casting a zero pointer gives null.
/// </summary>
[Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
public sealed class NativeResource : NativeWrapper<ResourceTypeInfo>
{
    // Constructors.
    public NativeResource(IntPtr handle)
        : base(handle)
    {
    }

    // Conversions.

    public static explicit operator NativeResource(IntPtr handle)
    {
        if (handle == IntPtr.Zero) return null;
        return new NativeResource(handle);
    }
}
