using System;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps a pointer to a native COM object, optionally attached to an owner.
/// </summary>
[Guid("aba496dd-b617-4cb8-a866-bc44d7eb1fa2")]
internal sealed class ComObjectHandle3 : ComObjectBase3
{
    /// <summary>
    /// This starts with a zero pointer; the owner attaches this wrapper, with the given length,
    /// through Attach.
    /// </summary>
    public ComObjectHandle3(NativeComObject owner, int bytesLength)
        : base(IntPtr.Zero)
    {
        owner.Attach(bytesLength, this);
    }

    public ComObjectHandle3(IntPtr pointer)
        : base(pointer)
    {
    }

    /// <summary>
    /// Converts an <see cref="IntPtr" /> instance to a <see cref="ComObjectHandle3" /> instance.
    /// </summary>
    /// <param name="pointer">The owned pointer from some other code.</param>
    /// <returns>Returns a <see cref="ComObjectHandle3" /> instance, or <c>null</c> for a zero pointer.</returns>
    public static explicit operator ComObjectHandle3(IntPtr pointer)
    {
        // A zero pointer maps to null instead of a wrapper around nothing.
        return pointer == IntPtr.Zero ? null : new ComObjectHandle3(pointer);
    }
}
