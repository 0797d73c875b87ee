/*
 * Wraps a raw native pointer as a typed handle over HandleBase, created either directly or by
 * explicit cast.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class TpNativeHandle : HandleBase<NativeResourceTwo>
{
	public TpNativeHandle(IntPtr handle) : base(handle)
	{
	}

	public static explicit operator TpNativeHandle(IntPtr handle)
	{
		// Casting IntPtr.Zero returns null, so callers must check the result.
		bool flag = !(handle == IntPtr.Zero);
		TpNativeHandle result;
		if (flag)
		{
			result = new TpNativeHandle(handle);
		}
		else
		{
			result = null;
		}
		return result;
	}
}
