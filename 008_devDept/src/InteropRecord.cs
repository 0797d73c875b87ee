/*
 * Managed record of caption, description, style, format, bounds, row, column and flags, mirrored
 * by a native struct in which both strings are raw pointers. WriteToNative copies every field out
 * and turns each non-null string into a pointer through StringMarshaller.abtb; ReadFromNative
 * copies back, reading ANSI text; FreeNative releases both pointers with Marshal.FreeHGlobal. A
 * record filled by WriteToNative should go through FreeNative once native code no longer needs its
 * strings.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct InteropRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Caption;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Description;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public StyleFlags Style;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FormatKind Format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Row;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Column;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;

    /// <summary>
    /// Frees the native strings.
    /// </summary>
    internal void FreeNative(ref InteropRecord.NativeRecord record)
    {
        record.FreeNativeStrings();
    }

    /// <summary>
    /// Convert from native to managed.
    /// </summary>
    internal void ReadFromNative(ref InteropRecord.NativeRecord record)
    {
        // Zero pointers become null strings; otherwise the text is read as ANSI up to its
        // terminating null character.
        this.Caption = record.CaptionPtr == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(record.CaptionPtr);
        this.Description = record.DescriptionPtr == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(record.DescriptionPtr);
        // The value fields are copied as they are, without range checks.
        this.Style = record.Style;
        this.Format = record.Format;
        this.Left = record.Left;
        this.Top = record.Top;
        this.Width = record.Width;
        this.Height = record.Height;
        this.Row = record.Row;
        this.Column = record.Column;
        this.Flags = record.Flags;
    }

    internal void WriteToNative(ref InteropRecord.NativeRecord record)
    {
        // Null strings are stored as zero pointers, so FreeNativeStrings can skip them.
        record.CaptionPtr = this.Caption == null ? IntPtr.Zero : StringMarshaller.abtb(this.Caption);
        record.DescriptionPtr = this.Description == null ? IntPtr.Zero : StringMarshaller.abtb(this.Description);
        record.Style = this.Style;
        record.Format = this.Format;
        record.Left = this.Left;
        record.Top = this.Top;
        record.Width = this.Width;
        record.Height = this.Height;
        record.Row = this.Row;
        record.Column = this.Column;
        record.Flags = this.Flags;
    }

    /// <summary>
    /// Native layout of the record: the two strings are pointers and the remaining fields follow by
    /// value in the same order as the managed struct.
    /// </summary>
    internal struct NativeRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr CaptionPtr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr DescriptionPtr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public StyleFlags Style;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FormatKind Format;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Left;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Top;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Height;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Row;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Column;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;

        /// <summary>
        /// Called to clear the structure.
        /// </summary>
        internal void FreeNativeStrings()
        {
            // Each pointer is checked and freed on its own, so a record with only one string set
            // frees just that one.
            if (this.CaptionPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.CaptionPtr);
            }

            if (this.DescriptionPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.DescriptionPtr);
            }
        }
    }
}
