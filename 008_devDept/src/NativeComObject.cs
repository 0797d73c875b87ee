/*
 * Wraps a native handle as a session object. A zero pointer converts to null, and Close frees the
 * native side through the base class's ReleaseNative.
 */
using System;
using System.Runtime.InteropServices;

[Guid("dbf2e947-8e6c-4254-9eee-7738f71386c9")]
internal sealed class NativeComObject : NativeObjectBase, ISession, IComCallback, IDisposable
{
    public NativeComObject(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator NativeComObject(IntPtr a)
    {
        return (a == IntPtr.Zero ? null : new NativeComObject(a));
    }

    public void Close()
    {
        this.ReleaseNative();
    }
}
