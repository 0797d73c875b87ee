/*
 * Event arguments carrying a window handle, a message number and two pointer-sized parameters. The
 * setters are private and only the constructor calls them, so the four values cannot change once
 * an instance exists. The getters return them exactly as they were passed in.
 */
using System;
using System.Diagnostics;

internal sealed class WindowMessageArgs : EventArgs
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IntPtr _handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _message;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IntPtr _wParam;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IntPtr _lParam;

    public WindowMessageArgs(IntPtr handle, int message, IntPtr wParam, IntPtr lParam)
    {
        SetHandle(handle);
        SetMessage(message);
        SetWParam(wParam);
        SetLParam(lParam);
    }

    public IntPtr GetHandle()
    {
        return _handle;
    }

    private void SetHandle(IntPtr value)
    {
        _handle = value;
    }

    public int GetMessage()
    {
        return _message;
    }

    private void SetMessage(int value)
    {
        _message = value;
    }

    public IntPtr GetWParam()
    {
        return _wParam;
    }

    private void SetWParam(IntPtr value)
    {
        _wParam = value;
    }

    public IntPtr GetLParam()
    {
        return _lParam;
    }

    private void SetLParam(IntPtr value)
    {
        _lParam = value;
    }
}
