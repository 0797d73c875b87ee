/*
 * Carries a window handle, message number and the two message parameters of a window message as
 * event data. All four values are set once in the constructor through private setters and exposed
 * only through getters, so the arguments cannot change after creation.
 */
using System;
using System.Diagnostics;

internal sealed class WindowMessageEventArgs : EventArgs
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IntPtr hwnd;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int message;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IntPtr wParam;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IntPtr lParam;

    public WindowMessageEventArgs(
        IntPtr hwnd,
        int message,
        IntPtr wParam,
        IntPtr lParam)
    {
        // The values are stored as given, without validation.
        this.SetHwnd(hwnd);
        this.SetMessage(message);
        this.SetWParam(wParam);
        this.SetLParam(lParam);
    }

    public IntPtr GetHwnd()
    {
        return this.hwnd;
    }

    private void SetHwnd(IntPtr hwnd)
    {
        this.hwnd = hwnd;
    }

    public int GetMessage()
    {
        return this.message;
    }

    private void SetMessage(int message)
    {
        this.message = message;
    }

    public IntPtr GetWParam()
    {
        return this.wParam;
    }

    private void SetWParam(IntPtr wParam)
    {
        this.wParam = wParam;
    }

    public IntPtr GetLParam()
    {
        return this.lParam;
    }

    private void SetLParam(IntPtr lParam)
    {
        this.lParam = lParam;
    }
}
