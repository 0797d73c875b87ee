/*
 * Declares a four-float struct laid out sequentially with 4-byte packing, so it occupies 16 bytes
 * in native memory. It also declares a native-object wrapper identified by its Guid attribute.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

#region Structures
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct PackedVector4
{
    /// <summary>
    /// Each field is hidden from debugger variable windows.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Z;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float W;

    public PackedVector4(float x, float y, float z, float w)
    {
        this.X = x;
        this.Y = y;
        this.Z = z;
        this.W = w;
    }
}
#endregion Structures

#region Native objects

[Guid("193dacdf-0db2-4c05-a55c-ef06cac56fd9")]
internal sealed partial class NativeHandle9 : ComObjectBase
{
    public NativeHandle9(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator NativeHandle9(IntPtr handle)
    {
        // A zero handle converts to null rather than to a wrapper, so the cast result can be
        // tested for null.
        if (handle != IntPtr.Zero)
        {
            return new NativeHandle9(handle);
        }
        return null;
    }

    public void Dispatch(int value)
    {
        // Forwards the value unchanged to DispatchNative.
        DispatchNative(value);
    }
}

#endregion Native objects
