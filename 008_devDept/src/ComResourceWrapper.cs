/*
 * Wraps a native COM pointer as a SharpDX COM object. A zero pointer converts to null, and Resolve
 * returns the RawBool from abnf.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Runtime.InteropServices;

[Guid("b2daad8b-03d4-4dbf-95eb-32ab4b63d0ab")]
internal sealed partial class ComResourceWrapper : SharpDX.ComObject
{
	public static explicit operator ComResourceWrapper(IntPtr ptr)
	{
		return (ptr != IntPtr.Zero) ? new ComResourceWrapper(ptr) : null;
	}

	public ComResourceWrapper(IntPtr pUnk) : base(pUnk)
	{

	}

	public RawBool Resolve()
	{
		return abnf();
	}
}
