using System;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps a pointer to a native COM object.
/// </summary>
[Guid("D67441C7-672A-476f-9E82-CD55B44949CE")]
internal sealed class ComPointerHandle : SharpDX.ComObject
{
    public ComPointerHandle(IntPtr contextPtr)
        : base(contextPtr)
    {
    }

    /// <summary>
    /// Creates a new native instance.
    /// </summary>
    /// <returns>
    /// Returns the new instance, or <c>null</c> if the native object could not be created.
    /// </returns>
    public static ComPointerHandle Create()
    {
        IntPtr ptr;
        // Returns null instead of throwing when the native object cannot be created, so callers
        // must check for null.
        if (!ComInterop.TryCreateInstance<ComPointerHandle>(out ptr))
        {
            return null;
        }

        return new ComPointerHandle(ptr);
    }

    /// <summary>
    /// Converts an <see cref="IntPtr" /> structure to the <see cref="ComPointerHandle" /> type.
    /// </summary>
    /// <param name="pointer">An <see cref="IntPtr" /> structure.</param>
    /// <returns></returns>
    public static explicit operator ComPointerHandle(IntPtr pointer)
    {
        // A zero pointer maps to null instead of a wrapper around nothing.
        return pointer == IntPtr.Zero ? null : new ComPointerHandle(pointer);
    }
}
