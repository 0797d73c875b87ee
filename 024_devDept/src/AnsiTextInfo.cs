/*
 * Converts text info between a managed struct and a sequential native struct that holds an
 * unmanaged string pointer and two ints. WriteTo allocates an ANSI copy of Text in unmanaged
 * memory, so each WriteTo must be paired with one FreeNative on the same native struct. ReadFrom
 * copies the string back without freeing it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct AnsiTextInfo
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Text;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Alignment;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Style;

    internal void FreeNative(ref NativeTextInfo native)
    {
        Marshal.FreeHGlobal(native.NativeTextPointer);
    }

    internal void ReadFrom(ref NativeTextInfo native)
    {
        Text = Marshal.PtrToStringAnsi(native.NativeTextPointer);
        Alignment = native.NativeAlignment;
        Style = native.NativeStyle;
    }

    internal void WriteTo(ref NativeTextInfo native)
    {
        // The native struct owns this allocation until FreeNative releases it.
        native.NativeTextPointer = Marshal.StringToHGlobalAnsi(Text);
        native.NativeAlignment = Alignment;
        native.NativeStyle = Style;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeTextInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr NativeTextPointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int NativeAlignment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int NativeStyle;
    }
}
