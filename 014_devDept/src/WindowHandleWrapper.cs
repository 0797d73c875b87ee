/*
 * Adapts a raw window handle to the IHwndWrapper interface, returning the handle itself as both
 * Handle and Source.
 */
using System;
using System.Drawing;

using devDept.Eyeshot.MultiTouch;
using devDept.Eyeshot.MultiTouch.Interop;

#region HwndWrapper

sealed class WindowHandleWrapper : IHwndWrapper
{
    readonly IntPtr _hWnd;

    public WindowHandleWrapper(IntPtr hwnd)
    {
        _hWnd = hwnd;
        // Empty handlers keep both events non-null, so RaiseHandleDestroyed can invoke
        // HandleDestroyed without a null check.
        this.HandleCreated += new EventHandler(delegate { });
        this.HandleDestroyed += new EventHandler(delegate { });
    }

    #region IHwndWrapper Members

    public IntPtr Handle
    {
        get { return _hWnd; }
    }

    public object Source
    {
        get { return _hWnd; }
    }

    public event EventHandler HandleCreated;

    public event EventHandler HandleDestroyed;

    public bool IsHandleCreated
    {
        get { return WindowHandleHelper.hky(_hWnd); }
    }

    public Point PointToClient(Point point)
    {
        POINT lpPoint = new POINT { x = point.X, y = point.Y };
        WindowHandleHelper.hkz(_hWnd, ref lpPoint);
        return new Point(lpPoint.x, lpPoint.y);
    }

    #endregion

    internal void RaiseHandleDestroyed()
    {
        this.HandleDestroyed(this, EventArgs.Empty);
    }
}

#endregion
