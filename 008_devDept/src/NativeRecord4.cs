/*
 * Pairs a managed record with its native layout, NativeRecordData, where the text is an ANSI
 * string pointer. WriteTo copies fields out and allocates unmanaged memory for the text, ReadFrom
 * copies them back and decodes the text, and ReleaseNative frees that memory, so each WriteTo
 * needs a matching release.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct NativeRecord4
{
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public int Code ;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public string Text ;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public int Level ;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public byte FlagA ;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public byte FlagB ;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public byte FlagC ;

    public NativeRecord4(int code, string text, int level, byte flagA, byte flagB, byte flagC)
    {
        Code = code;
        Text = text;
        Level = level;
        FlagA = flagA;
        FlagB = flagB;
        FlagC = flagC;
    }

    internal void ReleaseNative( ref NativeRecordData data)
    {
        data.ReleaseText( );
    }

    internal void ReadFrom( ref NativeRecordData data)
    {
        Code = data.Code;
        // A zero pointer maps to a null string; otherwise the bytes are read as ANSI up to the
        // terminating zero.
        Text = data.Text == System.IntPtr.Zero ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(data.Text);
        Level = data.Level ;
        FlagA = data.FlagA ;
        FlagB = data.FlagB ;
        FlagC = data.FlagC ;
    }

    internal void WriteTo( ref NativeRecordData data)
    {
        data.Code = Code ;
        // Each call allocates a new unmanaged ANSI copy that the caller owns until ReleaseNative;
        // a null Text writes a zero pointer instead.
        data.Text = Text == null ? System.IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(Text );
        data.Level = Level ;
        data.FlagA = FlagA ;
        data.FlagB = FlagB ;
        data.FlagC = FlagC ;
    }
    
    internal struct NativeRecordData
    {
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public int Code ;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public IntPtr Text ;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public int Level ;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public byte FlagA ;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public byte FlagB ;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public byte FlagC ;

        /// <summary>
        /// Frees the text with Marshal.FreeHGlobal; a zero pointer, as written for null text, is
        /// skipped.
        /// </summary>
        internal void ReleaseText( ) { if(Text != System.IntPtr.Zero) System.Runtime.InteropServices.Marshal.FreeHGlobal(Text ); }
    }
}
