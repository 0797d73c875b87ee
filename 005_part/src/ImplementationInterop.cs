/*
 * Wraps raw native pointers in typed classes, one per native data type, each deriving from
 * HandleBase over that type. Each class has a constructor that hands the pointer to the base and
 * an explicit conversion from IntPtr that turns a zero pointer into null rather than a wrapper.
 * Callers can therefore cast a pointer returned by a native call and then test the result for
 * null.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#region Implementation classes

/// <summary>
/// All five classes carry this same Guid value.
/// </summary>
[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class EntryWrapper : HandleBase<EntryData>
{
    public EntryWrapper(IntPtr a) : base(a)
    {

    }
    public static explicit operator EntryWrapper(IntPtr a)
    {
        // For example, (EntryWrapper)IntPtr.Zero yields null, while any other value builds a new
        // wrapper, so casting the same pointer twice gives two distinct objects.
        return (a == IntPtr.Zero) ? null : new EntryWrapper(a);
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class SurfaceDataWrapper : HandleBase<NativeSurfaceData>
{
    public SurfaceDataWrapper(IntPtr a) : base(a)
    {

    }
    public static explicit operator SurfaceDataWrapper(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new SurfaceDataWrapper(a);
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class BufferDataWrapper : HandleBase<BufferData>
{
    public BufferDataWrapper(IntPtr a) : base(a)
    {

    }
    public static explicit operator BufferDataWrapper(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new BufferDataWrapper(a);
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class NativeShader : HandleBase<ShaderData>
{
    public NativeShader(IntPtr a) : base(a)
    {

    }
    public static explicit operator NativeShader(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new NativeShader(a);
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class TextureDataWrapper : HandleBase<NativeTextureData>
{
    public TextureDataWrapper(IntPtr a) : base(a)
    {

    }
    public static explicit operator TextureDataWrapper(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new TextureDataWrapper(a);
    }
}

#endregion
