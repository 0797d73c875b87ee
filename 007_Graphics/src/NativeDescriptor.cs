/*
 * Wraps a raw IntPtr handle as a DescriptorWrapper, built by constructor or explicit cast.
 */
using System;
using System.Runtime.InteropServices;

[Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
public sealed class DescriptorWrapper : HandleBase<DescriptorTypeInfo>
{
    // Constructors.
    public DescriptorWrapper(IntPtr handle)
        : base(handle)
    {
    }

    // Conversions.

    public static explicit operator DescriptorWrapper(IntPtr handle)
    {
        // A zero handle casts to null, so callers must null-check.
        if (handle == IntPtr.Zero) return null;
        return new DescriptorWrapper(handle);
    }
}
