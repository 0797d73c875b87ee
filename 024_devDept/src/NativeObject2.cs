/*
 * Wraps a native handle, moving its string value through ANSI buffers. It also owns a
 * NativeSession that is created on first request and released when either the handle is released
 * or the object is disposed.
 */
using System;
using System.Runtime.InteropServices;

[Guid("1841e5c8-16b0-489b-bcc8-44cfb0d5deae")]
internal partial class NativeObject2 : ComObjectBase
{
    /// <summary>
    /// Created lazily by GetInner and released by ReleaseInner, which resets it to null so a later
    /// GetInner call creates a fresh one.
    /// </summary>
    protected internal NativeSession Inner;

    public NativeObject2(IntPtr handle)
        : base(handle)
    {
    }

    public string ReadString()
    {
        unsafe
        {
            byte* buffer = stackalloc byte[1024];
            // One byte less than the buffer is offered to the native call, leaving room for the
            // terminator written after it.
            var length = 1023;
            var status = GetStringValue(NativeKeys.StringValue, ref length, new IntPtr(buffer));
            if (status.IsFailure())
            {
                // Any failed status is reported as an empty string rather than an exception.
                return string.Empty;
            }
            // The native call updates length to the bytes written, so the terminator lands right
            // after the returned text even if the native side wrote none.
            buffer[length] = 0;
            return Marshal.PtrToStringAnsi(new IntPtr(buffer));
        }
    }

    public void WriteString(string value)
    {
        // Null and empty strings both clear the value, sending a zero length and a null pointer.
        if (string.IsNullOrEmpty(value))
        {
            SetStringValue(NativeKeys.StringValue, 0, IntPtr.Zero);
            return;
        }
        var intPtr = NativeMemory.ToAnsiPointer(value);
        // The length passed is the byte count under the system default encoding, not the character
        // count.
        SetStringValue(NativeKeys.StringValue, System.Text.Encoding.Default.GetByteCount(value), intPtr);
        Marshal.FreeHGlobal(intPtr);
    }

    protected override void OnHandleReleased(IntPtr handle)
    {
        ReleaseInner();
        base.OnHandleReleased(handle);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            ReleaseInner();
        }
        base.Dispose(disposing);
    }

    private void ReleaseInner()
    {
        if (Inner != null)
        {
            ((IHandleProvider)Inner).Release();
            Inner = null;
        }
    }

    public static explicit operator NativeObject2(IntPtr handle)
    {
        // A zero handle converts to null instead of a wrapper around an empty handle.
        if (!(handle == IntPtr.Zero))
        {
            return new NativeObject2(handle);
        }
        return null;
    }

    public NativeSession GetInner()
    {
        if (Inner == null)
        {
            CreateInner(out Inner);
        }
        return Inner;
    }

}
