/*
 * Wraps a native interface pointer, and explicit conversion turns a zero pointer into null.
 * Getters return what their native calls yield and setters pass values straight through, so the
 * two buffer rectangles and the viewport are held natively, not here.
 */
using System;
using System.Runtime.InteropServices;

[Guid("2633066b-4514-4c7a-8fd8-12ea98059d18")]
sealed partial class NativeDeviceHandle : ComObject
{
	public NativeDeviceHandle(IntPtr pointer) : base(pointer)
	{
	}

	public static explicit operator NativeDeviceHandle(IntPtr pointer)
	{
		if (pointer != IntPtr.Zero)
		{
			return new NativeDeviceHandle(pointer);
		}
		else
		{
			return null;
		}
	}

	public NativeRect2 GetPrimaryBuffer()
	{
		NativeRect2 rect;
		yvj(out rect);
		return rect;
	}

	public void SetPrimaryBuffer(NativeRect2 rect)
	{
		yvg(rect);
	}

	public NativeRect2 GetSecondaryBuffer()
	{
		NativeRect2 rect;
		yvk(out rect);
		return rect;
	}

	public void SetSecondaryBuffer(NativeRect2 rect)
	{
		yvh(rect);
	}

	public us GetViewport()
	{
		return yvn();
	}

	public void SetViewport(us viewport)
	{
		yvm(viewport);
	}
}
