using System;
using System.Runtime.InteropServices;
using devDept.Eyeshot;

internal sealed class NativeObjectWrapper3 : ComObjectBase
{
    public NativeObjectWrapper3(IntPtr nativeHandle)
        : base(nativeHandle)
    {
    }
    /// <summary>
    /// Safe cast from a native pointer to a CLR wrapper.
    /// </summary>
    public static explicit operator NativeObjectWrapper3(IntPtr nativeHandle)
    {
        // The cast yields null for a zero pointer, while the constructor wraps whatever pointer it
        // is given.
        return nativeHandle == IntPtr.Zero ? null : new NativeObjectWrapper3(nativeHandle);
    }
}


[Guid("839d1216-bb2e-412b-b7f4-a9dbebe08ed1")]
internal partial class ComHandleBase : DocumentHandle2
{
    public ComHandleBase(IntPtr nativeHandle)
        : base(nativeHandle)
    {
    }

    /// <summary>
    /// Safe cast from a native pointer to a CLR wrapper.
    /// </summary>
    /// <param name="nativeHandle"></param>
    /// <returns></returns>
    public static explicit operator ComHandleBase(IntPtr nativeHandle)
    {
        // A zero pointer yields null rather than a wrapper.
        return nativeHandle == IntPtr.Zero ? null : new ComHandleBase(nativeHandle);
    }

	public Key2 Acquire()
	{
        IntPtr ppRetVal;
        // The out pointer is wrapped as-is in a new Key2.
        Acquire( out ppRetVal );
	    return new Key2( ppRetVal );
	}
}
