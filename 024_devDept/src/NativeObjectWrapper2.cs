/*
 * Wraps a native pointer in a typed object, and the explicit cast maps IntPtr.Zero to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("917600da-f58c-4c33-98d8-3e15b390fa24")]
internal sealed class NativeObjectWrapper2 : NativeHandleBase4
{
	public NativeObjectWrapper2(IntPtr handle)
		: base(handle)
	{
	}

	public static explicit operator NativeObjectWrapper2(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new NativeObjectWrapper2(handle);
		}
		return null;
	}
}
