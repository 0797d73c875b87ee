/*
 * Wraps a native ImageBuffer pointer; the explicit cast returns null for IntPtr.Zero and a new
 * handle otherwise.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class ReferenceHandle : HandleBase<ImageBuffer>
{
    public ReferenceHandle(IntPtr a)
        : base(a)
    {
    }

    public static explicit operator ReferenceHandle(IntPtr a)
    {
        return a != IntPtr.Zero ? new ReferenceHandle(a) : null;
    }
}
