using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[Guid("8e5c6061-628a-4c8e-8264-bbe45cb3d5dd")]
internal sealed class ResourceHandle2 : NativeObject2
{
    public ResourceHandle2(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// A zero handle converts to null instead of a wrapper.
    /// </summary>
    public static explicit operator ResourceHandle2(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ResourceHandle2(handle);
        }
        return null;
    }
}
