/*
 * Wraps a native COM handle for the given GUID. The explicit cast turns a zero handle into null,
 * and Attach forwards a session to qdy.
 */
using System;
using System.Runtime.InteropServices;

[Guid("43bebd4e-add5-4035-8f85-5608d08e9dc9")]
internal sealed partial class SafeStreamHandle : ComObjectBase
{
	public SafeStreamHandle(nint handle) : base(handle)
	{
	}

	public static explicit operator SafeStreamHandle(nint handle)
	{
		if (handle != IntPtr.Zero)
			return new SafeStreamHandle(handle);
		else
			return null;
	}

	public void Attach(SessionHandle session)
	{
		qdy(session);
	}
}
