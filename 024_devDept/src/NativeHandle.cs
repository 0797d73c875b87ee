/*
 * Wraps a native address and reads or writes an int through ReadValueCore and WriteValueCore. The
 * explicit conversion turns a zero address into null rather than a handle.
 */
using System;
using System.Runtime.InteropServices;

[Guid("77db970f-6276-48ba-ba28-070143b4392c")]
internal partial class NativeHandle : NativeEntityHandle
{
	public NativeHandle(nint Address)
		: base(Address)
	{
	}

	public static explicit operator NativeHandle(nint Address)
	{
		if (!(Address == IntPtr.Zero))
		{
			return new NativeHandle(Address);
		}
		return null;
	}

	public int ReadValue()
	{
		int value;
		ReadValueCore(out value);
		return value;
	}

	public void WriteValue(int value)
	{
		WriteValueCore(value);
	}
}
