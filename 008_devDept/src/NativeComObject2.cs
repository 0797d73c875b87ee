/*
 * Wraps a native COM pointer as a SharpDX object. A zero pointer converts to null, and Submit
 * passes an ItemConverter to abmx.
 */
using System;
using System.Runtime.InteropServices;

[Guid("f2e9edc1-d307-4525-9886-0fafaa44163c")]
internal partial class NativeComObject2 : SharpDX.ComObject
{
	public static explicit operator NativeComObject2(IntPtr ptr)
	{
		return (ptr != IntPtr.Zero) ? new NativeComObject2(ptr) : null;
	}

	public NativeComObject2(IntPtr pUnk) : base(pUnk)
	{

	}

	public void Submit(ItemConverter texVertex)
	{
		this.abmx(texVertex);
	}
}
