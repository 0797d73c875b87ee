/*
 * Wraps a native pointer in a DocumentHandle2 subclass, with an explicit cast from IntPtr.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

[System.Runtime.InteropServices.GuidAttribute(
        "ea82e40d-51dc-4f33-93d4-db7c9125ae8c")]
internal sealed class NativeHandle6 : DocumentHandle2
{
    public NativeHandle6(System.IntPtr pointer) : base(pointer)
    {

    }

    public static explicit operator NativeHandle6(System.IntPtr pointer)
    {
        // A zero pointer yields null rather than a wrapper, so callers can null-check the cast.
        return pointer == System.IntPtr.Zero ? null : new NativeHandle6(pointer);
    }
}
