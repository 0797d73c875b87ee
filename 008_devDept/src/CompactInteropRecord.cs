/*
 * Pairs a managed record with a native twin holding the same five fields, with the name as a raw
 * pointer, and copies values between them. WriteToNative stores the name through
 * StringMarshaller.abtb, ReadFromNative turns the pointer back into a string, and FreeNative
 * releases that pointer with Marshal.FreeHGlobal, so a record filled by WriteToNative should go
 * through FreeNative once native code is done with it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct CompactInteropRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NodeKind2 Kind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Size;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ModeFlags Mode;

    internal void FreeNative(ref CompactInteropRecord.CompactNativeRecord record)
    {
        record.FreeNamePtr();
    }

    internal void ReadFromNative(ref CompactInteropRecord.CompactNativeRecord record)
    {
        // A zero pointer maps to a null name; otherwise the native text is read as ANSI.
        this.Name = record.NamePtr == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(record.NamePtr);
        this.Kind = record.Kind;
        this.Size = record.Size;
        this.Count = record.Count;
        this.Mode = record.Mode;
    }

    internal void WriteToNative(ref CompactInteropRecord.CompactNativeRecord record)
    {
        // A null name is written as a zero pointer, which FreeNamePtr then skips.
        record.NamePtr = this.Name == null ? IntPtr.Zero : StringMarshaller.abtb(this.Name);
        record.Kind = this.Kind;
        record.Size = this.Size;
        record.Count = this.Count;
        record.Mode = this.Mode;
    }

    internal struct CompactNativeRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr NamePtr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NodeKind2 Kind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Size;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ModeFlags Mode;

        /// <summary>
        /// Called to clear the structure
        /// </summary>
        internal void FreeNamePtr()
        {
            // Only a non-zero pointer is passed to FreeHGlobal.
            if (this.NamePtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.NamePtr);
            }
        }
    }
}
