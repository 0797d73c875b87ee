/*
 * Wraps a native interface pointer and adds no members of its own; the explicit conversion turns a
 * zero pointer into null rather than a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0c733a30-2a1c-11ce-ade5-00aa0044773d")]
internal class NativeDisposableHandle : ComObjectBase, IStreamBuffer, IHandleProvider, IDisposableChain, IDisposable
{
	#region Constructors
	public NativeDisposableHandle(IntPtr pUnk) : base(pUnk)
	{
	}
	public static explicit operator NativeDisposableHandle(IntPtr cue)
	{
		if (cue != IntPtr.Zero)
			return new NativeDisposableHandle(cue);
		return null;
	}
	#endregion Constructors
}
