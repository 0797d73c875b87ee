using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

[System.Runtime.InteropServices.GuidAttribute(
        "0c733a82-2a1c-11ce-ade5-00aa0044773d")]
internal sealed class NativeReference : ComObjectBase
{
    public NativeReference(System.IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator NativeReference(System.IntPtr pointer)
    {
        // Zero maps to null rather than a wrapper around an empty pointer.
        return pointer == System.IntPtr.Zero ? null : new NativeReference(pointer);
    }
}
