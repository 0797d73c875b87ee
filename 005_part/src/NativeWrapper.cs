/*
 * Wraps a native pointer, created either by a NativeContext or from an existing pointer.
 */
using System;
using System.Runtime.InteropServices;


[Guid("420d5b32-b90c-4da4-bef0-359f6a24a83a")]
internal partial class NativeWrapper : NativeObject {

	public NativeWrapper(NativeContext context)
		: base(System.IntPtr.Zero) {
		context.Initialize(0, this);
	}

	public NativeWrapper(IntPtr p)
		: base(p) {
	}


	/// <summary>
	/// A zero pointer converts to null, never to a wrapper around zero.
	/// </summary>
	public static explicit operator NativeWrapper(IntPtr r1) {
		if (r1 != System.IntPtr.Zero) {
			return new NativeWrapper(r1);
		}

		return null;
	}

	public ResourceHandle GetValue() {
		return QueryValue();
	}
}
