/*
 * Moves a label, offset and size between this managed struct and NativeRecord, which holds the
 * label as an unmanaged ANSI buffer. WriteNative allocates that buffer through
 * SharpDX.Utilities.StringToHGlobalAnsi, and ReadNative copies text back from it. Neither method
 * frees the buffer, so FreeNative has to be called once the native side is done with the record.
 */
using System;
using System.Runtime.InteropServices;

internal struct NativeString
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.String label;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Int32 offset;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Int32 size;

    internal void FreeNative(ref NativeString.NativeRecord a)
    {
        a.FreeBuffer();
    }

    internal void ReadNative(ref NativeString.NativeRecord a)
    {
        // A zero buffer reads back as a null label, matching how WriteNative stores a null label.
        label = a.buffer == System.IntPtr.Zero ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(a.buffer);
        offset = a.offset;
        size = a.size;
    }

    internal void WriteNative(ref NativeString.NativeRecord a)
    {
        a.buffer = label == null ? System.IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(label);
        a.offset = offset;
        a.size = size;
    }

    internal struct NativeRecord
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.IntPtr buffer;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.Int32 offset;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.Int32 size;

        internal void FreeBuffer()
        {
            // A zero buffer is skipped, so a record written from a null label can go through
            // FreeNative like any other.
            if (buffer != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
