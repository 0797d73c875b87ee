/*
 * Wraps a native address as a NativeObject2 handle; explicitly converting a zero address gives
 * null rather than a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("e4819ddc-4cf0-4025-bd26-5de82a3e07b7")]
internal sealed class NativeSessionHandle : NativeObject2
{
	public NativeSessionHandle(nint Address)
		: base(Address)
	{
	}

	public static explicit operator NativeSessionHandle(nint Address)
	{
		if (!(Address == IntPtr.Zero))
		{
			return new NativeSessionHandle(Address);
		}
		return null;
	}
}
