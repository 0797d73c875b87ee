/*
 * Wraps a native COM pointer through SharpDX.ComObject and caches a DocumentHandle3 buffer that is
 * created on first request. ReleaseBuffer drops the cached buffer whenever the native pointer
 * changes or the object is disposed. The length, info and text members forward to QueryLength,
 * QueryInfo and SetData.
 */
using System;

[System.Runtime.InteropServices.Guid("05EEC05D-8F7D-4362-B999-D1BAF357C704")]
internal partial class NativeComBase : SharpDX.ComObject {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected internal DocumentHandle3 buffer;

    public NativeComBase(IntPtr handle) : base(handle) {
    }

    /// <summary>
    /// A zero handle yields null rather than a wrapper around an empty pointer.
    /// </summary>
    public static explicit operator NativeComBase(IntPtr handle) {
        if (handle != IntPtr.Zero) {
            return new NativeComBase(handle);
        }
        return null;
    }

    public DocumentHandle3 GetBuffer() {
        // The buffer is created once and reused until ReleaseBuffer clears the field.
        if (buffer == null) {
            CreateBuffer(out buffer);
        }
        return buffer;
    }

    public int GetLength() {
        return QueryLength();
    }

    public ResourceType GetInfo() {
        return QueryInfo();
    }

    public void SetText(string text) {
        if (string.IsNullOrEmpty(text)) {
            // Null or empty text sends a zero pointer and zero length.
            SetData(Identifiers.ClassId, IntPtr.Zero, 0, 0);
        } else {
			// The text is copied to unmanaged memory as ANSI bytes, and its character count is
			// passed as the length.
			var pointer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(text);
            SetData(Identifiers.ClassId, pointer, text.Length, 0);
        }
    }

    protected override void NativePointerUpdated(IntPtr handle) {
        // Releasing first stops a buffer tied to the old pointer from being served for the new
        // one.
        ReleaseBuffer();
        base.NativePointerUpdated(handle);
    }

    protected override void Dispose(bool disposing) {
        // Only the disposing path touches the managed buffer field.
        if (disposing) {
            ReleaseBuffer();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Nulls the field after releasing, so a later Dispose or NativePointerUpdated does not release twice.
    /// </summary>
    private void ReleaseBuffer() {
        if (buffer != null) {
            ((IUnknownProxy)buffer).Release();
            buffer = null;
        }
    }
}
