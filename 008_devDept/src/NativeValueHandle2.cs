/*
 * Wraps a COM pointer and exposes its value as a string, double or int through the native fetch
 * calls of this partial class. Casting from a zero IntPtr gives null rather than a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("698cfb3f-9289-4d95-9a57-33a94b5a65f9")]
internal partial class NativeValueHandle2 : SharpDX.ComObject
{
    public NativeValueHandle2(IntPtr pointer) : base(pointer)
    {
    }
    public static explicit operator NativeValueHandle2(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeValueHandle2(pointer);
        }
        return null;
    }
    public string GetStringValue()
    {
        return FetchStringValue();
    }
    public double GetDoubleValue()
    {
        return FetchDoubleValue();
    }
    public int GetIntValue()
    {
        return FetchIntValue();
    }
}
