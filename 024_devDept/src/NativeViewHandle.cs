/*
 * Wraps a native interface pointer with no extra members; converting a zero pointer gives null
 * rather than a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("8ffde202-a0e7-45df-9e01-e837801b5ea0")]
internal sealed class NativeViewHandle : NativeObjectBase
{
	#region Constructors

	public NativeViewHandle(IntPtr pUnk) : base(pUnk)
	{
	}
	public static explicit operator NativeViewHandle(IntPtr cue)
	{
		if (cue != IntPtr.Zero)
			return new NativeViewHandle(cue);
		return null;
	}
	#endregion Constructors

}
