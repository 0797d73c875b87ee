/*
 * Extends ItemHandle with a device-context getter filled by yvp. Explicit conversion turns a zero
 * pointer into null rather than wrapping it.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0AA1AE0A-FA0E-4B84-8644-E05FF8E5ACB5")]
class NativeResourceHandle2 : ItemHandle
{
	public NativeResourceHandle2(IntPtr pointer) : base(pointer)
	{
	}

	public static explicit operator NativeResourceHandle2(IntPtr pointer)
	{
		if (pointer != IntPtr.Zero)
		{
			return new NativeResourceHandle2(pointer);
		}
		else
		{
			return null;
		}
	}

	public wd GetDeviceContext()
	{
		wd context;
		yvp(out context);
		return context;
	}
}
