using System;
using System.Runtime.InteropServices;
using System.Security;

#region Implementation classes

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class NativeEntry : NativeWrapper<EntryData>
{
    /// <summary>
    /// The constructor wraps whatever handle it is given, including an empty one. Use the explicit
    /// cast when the handle may be empty.
    /// </summary>
    public NativeEntry(IntPtr a) : base(a)
    {

    }
    /// <summary>
    /// Casting an empty handle yields null rather than a wrapper, so callers can test the result
    /// against null instead of checking the handle first.
    /// </summary>
    public static explicit operator NativeEntry(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new NativeEntry(a);
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class NativeSurface : NativeWrapper<SurfaceData>
{
    public NativeSurface(IntPtr a) : base(a)
    {

    }
    /// <summary>
    /// As with the other wrappers, an empty handle casts to null.
    /// </summary>
    public static explicit operator NativeSurface(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new NativeSurface(a);
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class NativeBuffer : NativeWrapper<BufferData>
{
    public NativeBuffer(IntPtr a) : base(a)
    {

    }
    public static explicit operator NativeBuffer(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new NativeBuffer(a);
    }
}

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class NativeShader : NativeWrapper<ShaderData>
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
public sealed class NativeTexture : NativeWrapper<TextureData>
{
    public NativeTexture(IntPtr a) : base(a)
    {

    }
    public static explicit operator NativeTexture(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new NativeTexture(a);
    }
}

#endregion
