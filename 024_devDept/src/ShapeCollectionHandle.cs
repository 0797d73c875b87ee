/*
 * Wraps a native handle. Query calls qeq for a length and data pointer and returns them as a
 * NativeBuffer, and a zero handle casts to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("61F21C45-3C0E-4a74-9CEA-67100D9AD5E4")]
internal partial class ShapeCollectionHandle : NativeObject2
{
	public ShapeCollectionHandle(nint handle) : base(handle)
	{
	}

	public NativeBuffer Query(NativeHandle6 handle, MonitorRef monitor)
	{
		int length;
		nint data;
		qeq(handle, monitor, out length, out data);
		return new NativeBuffer(data, length);
	}

	public static explicit operator ShapeCollectionHandle(nint handle)
	{
		if (handle != IntPtr.Zero)
			return new ShapeCollectionHandle(handle);
		else
			return null;
	}
}
