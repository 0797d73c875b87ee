using SharpDX.Mathematics.Interop;
using System;
using System.Runtime.InteropServices;

[Guid("ba0b762d-7d28-43ec-b9dc-2f84443b0614")]
internal sealed partial class NativeSurface : SharpDX.ComObject
{
    public NativeSurface(IntPtr pUnk)
        : base(pUnk)
    {
    }

    /// <summary>
    /// The native side attaches itself to this wrapper through the document.
    /// </summary>
    public NativeSurface(DocumentHandle3 doc)
    {
        NativeBridge.AttachSurface(doc, this);
    }

    public static explicit operator NativeSurface(IntPtr ptr)
    {
        if (ptr != System.IntPtr.Zero)
            return new NativeSurface(ptr);
        else return null;
    }

    public DocumentHandle3 GetPlacement()
    {
        DocumentHandle3 placement;
        QueryPlacement(out placement);
        return placement;
    }

    public Matrix4Data GetTransform()
    {
        Matrix4Data transform;
        QueryTransform(out transform);
        return transform;
    }

    public void SetTransform(Matrix4Data transform)
    {
        ApplyTransform(ref transform);
    }

    public void Draw(ImageSurface surface, SharpDX.Mathematics.Interop.RawColorBGRA result)
    {
        // Zero pointers mean no rectangle and no colours.
        Draw(surface, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, result);
    }

    /// <summary>
    /// Copies of the nullable values are made on the stack, and their addresses are valid only for
    /// the duration of the native call. A missing value is passed as a zero pointer.
    /// </summary>
    public unsafe void Draw(ImageSurface surface, SharpDX.Mathematics.Interop.RawColorBGRA result, System.Nullable<NativeRect2> rect, System.Nullable<SharpDX.Mathematics.Interop.RawVector3> firstColor, System.Nullable<SharpDX.Mathematics.Interop.RawVector3> secondColor)
    {
        NativeRect2 pRect = default(NativeRect2);
        if (rect.HasValue)
            pRect = rect.Value;
        SharpDX.Mathematics.Interop.RawVector3 pFirst = default(SharpDX.Mathematics.Interop.RawVector3);
        if (firstColor.HasValue)
            pFirst = firstColor.Value;
        SharpDX.Mathematics.Interop.RawVector3 pSecond = default(SharpDX.Mathematics.Interop.RawVector3);
        if (secondColor.HasValue)
            pSecond = secondColor.Value;
        Draw(surface, rect.HasValue ? (IntPtr)(&pRect) : System.IntPtr.Zero, firstColor.HasValue ? (IntPtr)(&pFirst) : System.IntPtr.Zero, secondColor.HasValue ? (IntPtr)(&pSecond) : System.IntPtr.Zero, result);
    }
}
