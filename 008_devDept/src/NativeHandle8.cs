/*
 * Wraps a native handle. Either it wraps an existing pointer, or it starts from a zero pointer and
 * passes itself to session.ajbn with a key and an optional ValueUnion. GetResult reads a
 * ValueUnion through the out-parameter overload.
 */
using System;
using System.Runtime.InteropServices;

[Guid("9fdac92a-1876-48c3-afad-25b94f84a9b6")]
sealed partial class NativeHandle8 : ComHandleBase
{
	public NativeHandle8(Session session, Key2 key)
		: base(IntPtr.Zero)
	{
		session.ajbn(key, default(ValueUnion?), this);
	}

	public NativeHandle8(Session session, Key2 key, ValueUnion value)
		: base(IntPtr.Zero)
	{
		session.ajbn(key, value, this);
	}

	public NativeHandle8(IntPtr comObject)
		: base(comObject) { }

	/// <summary>
	/// A zero pointer converts to null.
	/// </summary>
	public static explicit operator NativeHandle8(IntPtr value)
	{
		if (value != IntPtr.Zero)
			return new NativeHandle8(value);

		return null;
	}

	public ValueUnion GetResult()
	{
		GetResult(out var result);
		return result;
	}
}
