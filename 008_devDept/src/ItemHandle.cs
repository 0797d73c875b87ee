/*
 * Wraps a native interface pointer. The explicit conversion turns a zero pointer into null, and
 * GetSurface returns the value written by yvr.
 */
using System;
using System.Runtime.InteropServices;

[Guid("29038f61-3839-4626-91fd-086879011a05")]
partial class ItemHandle : NativeCollection2
{
	public ItemHandle(IntPtr pointer) : base(pointer)
	{
	}

	public static explicit operator ItemHandle(IntPtr pointer)
	{
		if (pointer != IntPtr.Zero)
		{
			return new ItemHandle(pointer);
		}
		else
		{
			return null;
		}
	}

	public NativeInfo2 GetSurface()
	{
		NativeInfo2 surface;
		yvr(out surface);
		return surface;
	}
}
