/*
 * Exposes a raw window handle through IHwndWrapper and answers queries with user32 calls:
 * IsHandleCreated asks IsWindow on each read, and PointToClient converts screen coordinates to
 * client coordinates with ScreenToClient.
 */
using System;
using System.Dynamic;
using devDept.Eyeshot;
using devDept.Eyeshot.Control.MultiTouch;
using devDept.Eyeshot.Control.MultiTouch.Interop;

sealed class HwndWrapper : IHwndWrapper {
    readonly IntPtr _handle;

    public HwndWrapper(IntPtr hWnd) {
        _handle = hWnd;

        // Empty handlers give both events a subscriber from the start, so RaiseHandleDestroyed can
        // call Invoke without a null check.
        HandleCreated += (sender, args) => { };
        HandleDestroyed += (sender, args) => { };
    }

    public IntPtr Handle => _handle;

    public object Source => _handle;

    public event EventHandler HandleCreated;
    public event EventHandler HandleDestroyed;

    public bool IsHandleCreated => NativeUser32.IsWindow(_handle);

    public System.Drawing.Point PointToClient(System.Drawing.Point point) {
        POINT pt = new POINT { x = point.X, y = point.Y };
        NativeUser32.ScreenToClient(_handle, ref pt);

        return new System.Drawing.Point(pt.x, pt.y);
    }

    internal void RaiseHandleDestroyed() {
        HandleDestroyed.Invoke(this, EventArgs.Empty);
    }
}
