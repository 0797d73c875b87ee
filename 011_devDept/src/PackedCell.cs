/*
 * Value-type holder of a channel key plus a code, flags and several frames, with the key exposed
 * through get and set.
 */
using System;
using System.Diagnostics;

internal struct PackedCell : ICurveKeyAccessor
{
    /// <summary>
    /// Never hides each field from debugger variable windows.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ChannelData key;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Code;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public UInt32 Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Frame2 Start;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Frame2 End;
    /// <summary>
    /// Copying the struct copies this array reference, so copies share one Items array.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Frame2[] Items;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Frame2 Extra;

    public readonly ChannelData GetKey()
    {
        return key;
    }

    public void SetKey(ChannelData value)
    {
        key = value;
    }
}
