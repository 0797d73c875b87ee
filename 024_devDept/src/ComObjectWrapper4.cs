/*
 * Wraps a native object pointer: one constructor starts from a zero pointer and passes itself and
 * the state to the session's muu call, while the other adopts an existing pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("75b68faa-347d-4159-8f45-a0640f01cd9a")]
internal partial class ComObjectWrapper4 : NativeObject2
{
	public ComObjectWrapper4(NativeSession session, RenderState2 state) : base(IntPtr.Zero)
	{
		session.muu(ref state, this);
	}

	public ComObjectWrapper4(nint handle) : base(handle)
	{
	}

	public static explicit operator ComObjectWrapper4(nint handle)
	{
		// A zero pointer converts to null rather than to a wrapper around nothing.
		if (handle != IntPtr.Zero)
		{
			return new ComObjectWrapper4(handle);
		}
		return null;
	}

	public RenderState2 GetHandle()
	{
		RenderState2 state;
		icm(out state);
		return state;
	}
}
