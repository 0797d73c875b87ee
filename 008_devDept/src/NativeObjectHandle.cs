/*
 * Wraps a native pointer as a SharpDX.ComObject and exposes typed setters that pass each argument
 * to the matching pwq, pwx, pwy, pwz or pxd call.
 */
using System;
using System.Runtime.InteropServices;

[Guid("79aab587-6dbc-4fa7-82de-37fa1781c5ce")]
internal sealed partial class NativeObjectHandle : SharpDX.ComObject
{

    public NativeObjectHandle(IntPtr pointer) : base(pointer)
    {
    }

    /// <summary>
    /// A zero pointer converts to null instead of a wrapper around nothing.
    /// </summary>
    static public explicit operator NativeObjectHandle(IntPtr pointer)
    {
        return pointer != IntPtr.Zero ? new NativeObjectHandle(pointer) : null;
    }

    /// <summary>
    /// The fill is passed by reference to pwq.
    /// </summary>
    public void SetRect(GradientFill fill)
    {
        pwq(ref fill);
    }

    public void SetOpacity(float opacity)
    {
        pwx(opacity);
    }

    public void SetTransform(bjm transform)
    {
        pwy(transform);
    }

    public void SetColor(ComObjectWrapper2 color)
    {
        pwz(color);
    }

    public void SetFont(ayw font)
    {
        pxd(font);
    }
}
