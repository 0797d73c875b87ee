/*
 * Sequential-layout struct that packs a code, four buffer settings and an int of flags in declared
 * field order, so reordering the fields changes the layout native code sees.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct NativeContext
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Code;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BufferUsage Primary;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BufferAccess Secondary;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BufferMode Tertiary;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BufferLock Quaternary;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;

    public NativeContext(int code, BufferUsage primary, BufferAccess secondary, BufferMode tertiary, BufferLock quaternary, int flags)
    {
        this.Code = code;
        this.Primary = primary;
        this.Secondary = secondary;
        this.Tertiary = tertiary;
        this.Quaternary = quaternary;
        this.Flags = flags;
    }

    /// <summary>
    /// Secondary comes before primary in this parameter list, the reverse of the full constructor.
    /// </summary>
    public NativeContext(int code, BufferAccess secondary, BufferUsage primary)
    {
        // Zeroes every field first, so Tertiary, Quaternary and Flags end up at their zero values.
        // The assignment also meets the rule that a struct constructor assigns all fields before
        // it returns.
        this = default(NativeContext);
        this.Code = code;
        this.Secondary = secondary;
        this.Primary = primary;
    }
}
