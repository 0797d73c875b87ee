using SharpDX.Mathematics.Interop;
using System;
using System.Runtime.InteropServices;

[Guid("8d536ca1-0cca-4956-a837-786963755584")]
internal sealed partial class NativeRenderObject : SharpDX.ComObject
{
    public NativeRenderObject(IntPtr pUnk)
        : base(pUnk)
    {
    }

    /// <summary>
    /// A zero pointer converts to null instead of a wrapper around nothing.
    /// </summary>
    public static explicit operator NativeRenderObject(IntPtr ptr)
    {
        if (ptr != System.IntPtr.Zero)
            return new NativeRenderObject(ptr);
        else return null;
    }

    public NativeRecord GetDescriptor()
    {
        NativeRecord descriptor;
        QueryDescriptor(out descriptor);
        return descriptor;
    }

    public int GetWidth()
    {
        return QueryWidth();
    }

    public int GetHeight()
    {
        return QueryHeight();
    }

    public int GetStride()
    {
        return QueryStride();
    }

    public int GetFormat()
    {
        return QueryFormat();
    }

    public ByteBuffer GetBuffer()
    {
        return QueryBuffer();
    }

    public RawBool GetSurface()
    {
        return QuerySurface();
    }

    public int GetFlags()
    {
        return QueryFlags();
    }

    public FeatureLevel GetInfo()
    {
        FeatureLevel info;
        QueryInfo(out info);
        return info;
    }

    public HandleWrapper GetHandle()
    {
        return QueryHandle();
    }
}

[Guid("9bb4ab81-ab1a-4d8f-b506-fc04200b6ee7")]
internal partial class NativeRequest : DocumentHandle2
{
    public NativeRequest(IntPtr pUnk)
        : base(pUnk)
    {
    }

    /// <summary>
    /// The native document is created by the session and attached to this wrapper, which starts
    /// with a zero pointer.
    /// </summary>
    public NativeRequest(Session session, Payload clsid)
        : base(IntPtr.Zero)
    {
        session.CreateDocument(ref clsid, this);
    }

    public static explicit operator NativeRequest(IntPtr ptr)
    {
        if (ptr != System.IntPtr.Zero)
            return new NativeRequest(ptr);
        else return null;
    }

    public Payload GetResult()
    {
        Payload result;
        QueryResult(out result);
        return result;
    }
}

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
