/*
 * Wraps a raw IntPtr handle as a ResourceTypeWrapper, built by constructor or explicit cast.
 */
using System;
using System.Runtime.InteropServices;

[Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
public sealed class ResourceTypeWrapper : HandleBase<ResourceTypeInfo>
{
    // Constructors.
    public ResourceTypeWrapper(IntPtr handle)
        : base(handle)
    {
    }

    // Conversions.

    public static explicit operator ResourceTypeWrapper(IntPtr handle)
    {
        // A zero handle casts to null rather than constructing a wrapper.
        if (handle == IntPtr.Zero) return null;
        return new ResourceTypeWrapper(handle);
    }
}
