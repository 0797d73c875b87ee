/*
 * Wraps a native COM buffer so it can be used as a DataSpan built from its pointer and its length
 * narrowed to int. It can also be created from a raw handle, where a zero handle gives null
 * instead of an object.
 */
using System;
using System.Runtime.InteropServices;

[Guid("8BA5FB08-5195-40e2-AC58-0D989C3A0102")]
internal sealed partial class NativeBuffer : SharpDX.ComObject
{
	public NativeBuffer(IntPtr handle)
		: base(handle)
	{
	}

	public static implicit operator DataSpan(NativeBuffer buffer)
	{
		return new DataSpan(buffer.GetHandle(), (int)buffer.GetLength());
	}

	public static explicit operator NativeBuffer(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new NativeBuffer(handle);
		}
		return null;
	}

	public IntPtr GetHandle()
	{
		return GetHandleNative();
	}

	public NativeHandle3 GetLength()
	{
		return GetLengthNative();
	}
}
