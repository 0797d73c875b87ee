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
