/*
 * Device-child wrapper for a native view that either adopts a pointer or starts at zero for
 * Session.CreateView to fill from a ViewDescriptor; casting a zero pointer gives null.
 */
using System;

[System.Runtime.InteropServices.Guid("9eb576dd-9f77-4d86-81aa-8bab5fe490e2")]
internal sealed class NativeViewHandle : DeviceChildObject
{
	public NativeViewHandle(System.IntPtr nativePointer) : base(nativePointer)
	{
	}

	public NativeViewHandle(Session device, ViewDescriptor description) : base(System.IntPtr.Zero)
	{
		device.CreateView(description, this);
	}

	public static explicit operator NativeViewHandle(System.IntPtr nativePointer)
	{
		if (nativePointer == System.IntPtr.Zero) {
			return null;
		}
		return new NativeViewHandle(nativePointer);
	}
}
