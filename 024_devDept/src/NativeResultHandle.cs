/*
 * Wraps a native address, and GetResult reads a NativeResult from it through ReadResultCore.
 * Converting a zero address explicitly yields null instead of a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("C2931AEA-2A85-4f20-860F-FBA1FD256E18")]
internal sealed partial class NativeResultHandle : NativeResultHandle3
{
	public NativeResultHandle(nint Address)
		: base(Address)
	{
	}

	public static explicit operator NativeResultHandle(nint Address)
	{
		if (!(Address == IntPtr.Zero))
		{
			return new NativeResultHandle(Address);
		}
		return null;
	}

	public NativeResult GetResult()
	{
		NativeResult result;
		ReadResultCore(out result);
		return result;
	}
}
