/*
 * Wraps a native sink pointer. The first two constructors start from a zero pointer and let the
 * owner create the sink for this instance, either without options or with the given ones. The
 * third constructor and the explicit cast wrap a pointer that already exists.
 */
using System;
using System.Runtime.InteropServices;

[Guid("ffbe2e23-f011-418a-ac56-5ceed7c5b94b")]
internal sealed partial class NativeSinkWrapper : NativeObjectRef
{
	public NativeSinkWrapper(LazyResourceOwner owner, NativeHandleBase3 handle) : base(IntPtr.Zero)
	{
		owner.CreateSink(handle, default(SinkResult?), this);
	}

	public NativeSinkWrapper(LazyResourceOwner owner, NativeHandleBase3 handle, SinkResult options) : base(IntPtr.Zero)
	{
		owner.CreateSink(handle, new SinkResult?(options), this);
	}

	public NativeSinkWrapper(nint pointer) : base(pointer)
	{
	}

	/// <summary>
	/// A zero pointer gives null rather than a wrapper around nothing.
	/// </summary>
	public static explicit operator NativeSinkWrapper(nint pointer)
	{
		if (pointer != IntPtr.Zero)
			return new NativeSinkWrapper(pointer);

		return null;
	}

	/// <summary>
	/// Reads the result through the inherited GetResult.
	/// </summary>
	public SinkResult TakeResult()
	{
		SinkResult result;
		GetResult(out result);
		return result;
	}
}
