/*
 * Wraps a raw window handle: IsHandleCreated asks IsWindow on every read, and PointToClient
 * converts screen coordinates through ScreenToClient.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using devDept.Eyeshot.Control.MultiTouch;
using devDept.Eyeshot.Control.MultiTouch.Interop;

internal sealed class NativeWindowWrapper : IHwndWrapper
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly nint handle;

	public NativeWindowWrapper(nint windowHandle)
	{
		handle = windowHandle;
		// Empty handlers keep both events non-null, so RaiseHandleDestroyed can invoke
		// HandleDestroyed without a null check even when nobody has subscribed.
		HandleCreated += delegate
		{
		};
		HandleDestroyed += delegate
		{
		};
	}

	public nint Handle => handle;

	public object Source => handle;

	public event EventHandler HandleCreated;

	public event EventHandler HandleDestroyed;

	public bool IsHandleCreated => TouchNativeMethods.IsWindow(handle);

	public Point PointToClient(Point point)
	{
		POINT nativePoint = new POINT
		{
			x = point.X,
			y = point.Y
		};
		TouchNativeMethods.ScreenToClient(handle, ref nativePoint);
		return new Point(nativePoint.x, nativePoint.y);
	}

	internal void RaiseHandleDestroyed()
	{
		HandleDestroyed.Invoke(this, EventArgs.Empty);
	}
}
