/*
 * Wraps a raw IntPtr handle as a ContextWrapper, built by constructor or explicit cast.
 */
using System;
using System.Runtime.InteropServices;

[Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
public sealed class ContextWrapper : HandleBase<ContextTypeInfo>
{
    // Constructors.
    public ContextWrapper(IntPtr handle)
        : base(handle)
    {
    }

    // Conversions.

    public static explicit operator ContextWrapper(IntPtr handle)
    {
        // A zero handle casts to null, so callers must null-check.
        if (handle == IntPtr.Zero) return null;
        return new ContextWrapper(handle);
    }
}
