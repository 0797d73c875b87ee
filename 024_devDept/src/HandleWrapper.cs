/*
 * Wraps a native handle in a ComObjectBase, and the explicit cast turns a zero handle into null
 * instead.
 */
using System;
using System.Runtime.InteropServices;

[Guid("1911c771-1587-413e-a7e0-fb26c3de0268")]
internal sealed class HandleWrapper : ComObjectBase
{
	public HandleWrapper(nint handle) : base(handle)
	{
	}

	public static explicit operator HandleWrapper(nint handle)
	{
		if (handle != IntPtr.Zero)
		{
			return new HandleWrapper(handle);
		}
		return null;
	}
}
