/*
 * Wraps a native result handle that a session call fills from a source handle, with or without a
 * ValueUnion2 value, and ReadResult reads the value back.
 */
using System;
using System.Runtime.InteropServices;



[Guid("b0e06fe0-8192-4e1a-b1ca-36d7414710b2")]
internal partial class ComObjectWrapper3 : NativeResultHandle3
{

	public ComObjectWrapper3(NativeSession session, NativeHandleBase3 source) : base(nint.Zero)
	{
		session.muh(source, null, this);
	}

	public ComObjectWrapper3(NativeSession session, NativeHandleBase3 source, ValueUnion2 value) : base(nint.Zero)
	{
		// Passing the value as a nullable lets both constructors use the same session call; the
		// other constructor passes null for no value.
		session.muh(source, new ValueUnion2?(value), this);
	}


	public ComObjectWrapper3(nint handle) : base(handle)
	{
	}


	public static explicit operator ComObjectWrapper3(nint handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ComObjectWrapper3(handle);
		}
		return null;
	}


	public ValueUnion2 ReadResult()
	{
		ValueUnion2 result;
		this.vnl(out result);
		return result;
	}
}
