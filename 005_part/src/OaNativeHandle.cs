/*
 * Wraps a raw native pointer as a typed handle over HandleBase, created either directly or by
 * explicit cast.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class OaNativeHandle : HandleBase<NativeResourceOne>
{
	public OaNativeHandle(IntPtr handle) : base(handle)
	{
	}

	public static explicit operator OaNativeHandle(IntPtr handle)
	{
		// A zero pointer casts to null instead of a wrapper object.
		bool flag = !(handle == IntPtr.Zero);
		OaNativeHandle result;
		if (flag)
		{
			result = new OaNativeHandle(handle);
		}
		else
		{
			result = null;
		}
		return result;
	}
}
