/*
 * Wraps a native address as a ComObjectBase handle; explicitly converting a zero address yields
 * null instead of a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("aec22fb8-76f3-4639-9be0-28eb43a67a2e")]
internal class NativeModuleHandle : ComObjectBase
{
	public NativeModuleHandle(nint Address)
		: base(Address)
	{
	}

	public static explicit operator NativeModuleHandle(nint Address)
	{
		if (!(Address == IntPtr.Zero))
		{
			return new NativeModuleHandle(Address);
		}
		return null;
	}
}
