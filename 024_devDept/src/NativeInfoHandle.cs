/*
 * Wraps a native interface pointer and converts a zero pointer to null. GetInfo returns the
 * descriptor that ReadInfo writes to its out parameter, and GetItem returns ReadItem's result
 * directly.
 */
using System;
using System.Runtime.InteropServices;

[Guid("51F23923-F3E5-4BD1-91CB-606177D8DB4C")]
internal sealed partial class NativeInfoHandle : NativeObject
{
	#region Constructors
	public NativeInfoHandle(IntPtr pUnk) : base(pUnk)
	{
	}
	public static explicit operator NativeInfoHandle(IntPtr cue)
	{
		if (cue != IntPtr.Zero)
			return new NativeInfoHandle(cue);
		return null;
	}
	#endregion Constructors

	public NativeNameDescriptor GetInfo()
	{
		NativeNameDescriptor result;
		ReadInfo(out result);
		return result;
	}

	public NativeObject3 GetItem()
	{
		return ReadItem();
	}
}
