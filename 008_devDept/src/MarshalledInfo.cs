/*
 * Converts one record between a managed form with a string Name and a native layout holding an
 * ANSI string pointer. WriteNative allocates an HGlobal copy of a non-null Name and stores its
 * address. That allocation stays until FreeNative releases it through FreeName. ReadNative copies
 * the native string and values and leaves the native pointer alone. A zero pointer reads back as a
 * null Name, and a null Name is written as a zero pointer.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct MarshalledInfo
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Data;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Extra;

    internal void FreeNative(ref MarshalledInfoNative @ref)
    {
        @ref.FreeName();
    }

    internal void ReadNative(ref MarshalledInfoNative @ref)
    {
        Name = @ref.NamePtr == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(@ref.NamePtr);
        Flags = @ref.Flags;
        Data = @ref.Data;
        Extra = @ref.Extra;
    }

    internal void WriteNative(ref MarshalledInfoNative @ref)
    {
        @ref.NamePtr = Name == null ? IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(Name);
        @ref.Flags = Flags;
        @ref.Data = Data;
        @ref.Extra = Extra;
    }

    internal struct MarshalledInfoNative
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr NamePtr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Extra;

        internal void FreeName()
        {
            if ((NamePtr != IntPtr.Zero))
                Marshal.FreeHGlobal(NamePtr);
        }
    }
}
