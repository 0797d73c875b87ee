/*
 * Groups per-character layout data (a label, an owner quad, a format flag, metrics and a native
 * handle) with a nested fixed-size cell record for native interop. The nested cell stores up to 32
 * UTF-16 characters inline, followed by fields of the same types the outer struct holds. The outer
 * struct's Process method accepts a cell by reference and leaves it unchanged. DebuggerBrowsable
 * Never hides every field from debugger variable views.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct CharacterLayout
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntQuad Owner;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeBool Format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Metrics Metrics;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public nint NativeHandle;

    /// <summary>
    /// Takes the cell by reference, so a body added here could write into the caller's copy without
    /// copying the struct back out.
    /// </summary>
    internal void Process(ref CharacterCell cell)
    {
    }

    /// <summary>
    /// Sequential layout keeps the fields in declaration order in memory, so the 32 chars form one
    /// contiguous 64-byte UTF-16 run, like an inline fixed-length character array. Unicode charset
    /// keeps each char at two bytes when marshalled. Reordering, inserting or removing fields
    /// changes the layout that native code sees.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct CharacterCell
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char00;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char01;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char02;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char03;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char04;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char05;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char06;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char07;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char08;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char09;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char10;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char11;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char12;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char13;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char14;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char15;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char16;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char17;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char18;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char19;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char20;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char21;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char22;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char23;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char24;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char25;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char26;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char27;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char28;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char29;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char30;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public char Char31;

        /// <summary>
        /// These four fields sit after the character run and have the same types as the outer
        /// struct's Owner, Format, Metrics and NativeHandle fields.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntQuad OwnerRef;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeBool FormatRef;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Metrics MetricsRef;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public nint NativeHandleRef;
    }
}
