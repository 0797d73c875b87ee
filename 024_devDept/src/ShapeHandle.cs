/*
 * Wraps a native shape object whose kind, index and settings are read and written through native
 * calls, with kinds passed as ints. It is built from a raw handle, from a session via AssignFrom,
 * or by explicit cast, where zero gives null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("79cf2233-7536-4948-9d36-1e4692dc5760")]
internal sealed partial class ShapeHandle : ComObjectBase
{

	public ShapeHandle(NativeSession session)
	{
		AssignFrom<NativeSession>(session);
	}

	public ShapeHandle(nint handle) : base(handle)
	{
	}

	public ShapeKind GetKind()
	{
		return (ShapeKind)qeg();
	}

	public void SetKind(ShapeKind kind)
	{
		qef((int)kind);
	}

	public static explicit operator ShapeHandle(nint handle)
	{
		if (handle != IntPtr.Zero)
			return new ShapeHandle(handle);
		else
			return null;
	}

	public int GetIndex()
	{
		return qei();
	}

	public void SetIndex(int index)
	{
		qeh(index);
	}

	public SessionHandle GetSettings()
	{
		SessionHandle settings;
		qek(out settings);
		return settings;
	}

	public void SetSettings(SessionHandle settings)
	{
		qej(settings);
	}
}
