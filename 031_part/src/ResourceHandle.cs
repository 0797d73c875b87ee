/*
 * Wraps a native pointer in a NativeDocumentKind handle; the explicit conversion maps a zero
 * pointer to null, so callers must test for null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class DocumentNativeHandle : HandleBase<NativeDocumentKind>
{
    public DocumentNativeHandle(IntPtr pUnknwn) : base(pUnknwn) { }

    public static explicit operator DocumentNativeHandle(IntPtr ptr)
    {
        return ptr == IntPtr.Zero ? null : new DocumentNativeHandle(ptr);
    }
}
