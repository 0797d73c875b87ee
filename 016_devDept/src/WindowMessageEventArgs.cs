using System;

/// <summary>
/// Provides an event args/custom container for wndProc
/// </summary>
internal sealed class WindowMessageEventArgs : EventArgs
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	IntPtr hWnd;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	int msg;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	IntPtr wParam;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	IntPtr lParam;

	/// <summary>
	/// The values are set only here because the setters are private, so the message data cannot
	/// change once the event is raised.
	/// </summary>
	public WindowMessageEventArgs(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
	{
		SetWindowHandle(hWnd);
		SetMessageId(msg);
		SetWordParam(wParam);
		SetLongParam(lParam);
	}

	public IntPtr GetWindowHandle() { return hWnd; }

	private void SetWindowHandle(IntPtr value) { hWnd = value; }

	public int GetMessageId() { return msg; }

	private void SetMessageId(int value) { msg = value; }

	public IntPtr GetWordParam() { return wParam; }

	private void SetWordParam(IntPtr value) { wParam = value; }

	public IntPtr GetLongParam() { return lParam; }

	private void SetLongParam(IntPtr value) { lParam = value; }
}
