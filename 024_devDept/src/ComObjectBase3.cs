/*
 * Wraps a native pointer and sets or clears an optional IntQuad value through the base umx call,
 * and a zero pointer converts to null.
 */
using System;

[System.Runtime.InteropServices.Guid("4AE63092-6327-4c1b-80AE-BFE12EA32B86")]
internal class ComObjectBase3 : NativeHandle5
{
	public ComObjectBase3(IntPtr p) : base(p) {}
	public void ClearValue() { umx(default(IntQuad?)); }
	public void SetValue(IntQuad value) { umx(new IntQuad?(value)); }
	public static explicit operator ComObjectBase3(IntPtr p) { return p == IntPtr.Zero ? null : new ComObjectBase3(p); }
}
