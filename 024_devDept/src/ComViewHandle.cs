using System;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps a pointer to a native view object.
/// </summary>
[Guid("3b301d64-d678-4289-8897-22f8928b72f3")]
internal sealed class ComViewHandle : NativeObject2
{
    public ComViewHandle(IntPtr pointer)
        : base(pointer)
    {
    }

    /// <summary>
    /// Converts an <see cref="IntPtr" /> instance to a <see cref="ComViewHandle" /> instance.
    /// </summary>
    /// <param name="pointer">The owned pointer from some other code.</param>
    /// <returns>Returns a <see cref="ComViewHandle" /> instance, or <c>null</c> for a zero pointer.</returns>
    public static explicit operator ComViewHandle(IntPtr pointer)
    {
        // A zero pointer maps to null instead of a wrapper around nothing.
        return pointer == IntPtr.Zero ? null : new ComViewHandle(pointer);
    }
}
