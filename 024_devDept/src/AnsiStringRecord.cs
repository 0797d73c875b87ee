/*
 * Converts between a managed record, which holds a string and four copied values, and
 * NativeRecord, whose text is a pointer to unmanaged ANSI bytes. WriteNative allocates that buffer
 * and ReadNative turns it back into a string. Each pointer written must later go through
 * FreeNative exactly once, after native code has finished with it, or the allocation is never
 * released.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal struct AnsiStringRecord
{
    /// <summary>
    /// Releases the buffer that WriteNative allocated. FreeHGlobal ignores a zero pointer, so a
    /// record written from a null AnsiText can be freed the same way.
    /// </summary>
    internal void FreeNative(ref AnsiStringRecord.NativeRecord record)
    {
        Marshal.FreeHGlobal(record.TextPointer);
    }

    internal void ReadNative(ref AnsiStringRecord.NativeRecord record)
    {
        // A zero TextPointer reads back as a null string.
        this.AnsiText = Marshal.PtrToStringAnsi(record.TextPointer);
        this.Data = record.Data;
        this.FirstValue = record.FirstValue;
        this.SecondValue = record.SecondValue;
        this.Extra = record.Extra;
    }

    internal void WriteNative(ref AnsiStringRecord.NativeRecord record)
    {
        // Each call allocates a fresh unmanaged buffer, and a null AnsiText gives a zero pointer.
        record.TextPointer = Marshal.StringToHGlobalAnsi(this.AnsiText);
        record.Data = this.Data;
        record.FirstValue = this.FirstValue;
        record.SecondValue = this.SecondValue;
        record.Extra = this.Extra;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string AnsiText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public gq Data;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int FirstValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int SecondValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public cjw Extra;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public nint TextPointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public gq Data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int FirstValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int SecondValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public cjw Extra;
    }
}
