/*
 * Holds eight presentation values, starting with a windowed flag and a size. They are stored
 * exactly as given and formatted together by ToString through a resource format string.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;

internal struct PresentParameters
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool Windowed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlendOption Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlendOption Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlendOperation Format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlendOption RefreshRate;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlendOption Interval;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlendOperation Multisample;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ColorChannels Flags;

    public PresentParameters(bool windowed, BlendOption width, BlendOption height, BlendOperation format, BlendOption refreshRate, BlendOption interval, BlendOperation multisample, ColorChannels flags)
    {
        // The bool is stored as SharpDX's interop RawBool.
        Windowed = (RawBool)windowed;
        Width = width;
        Height = height;
        Format = format;
        RefreshRate = refreshRate;
        Interval = interval;
        Multisample = multisample;
        Flags = flags;
    }

    public override string ToString()
    {
        // The array order sets the placeholder numbers, with Windowed as {0} through Flags as {7}.
        // Reordering it changes the formatted text.
        return string.Format(ResourceStrings.GetString(984718045), new object[] { Windowed, Width, Height, Format, RefreshRate, Interval, Multisample, Flags });
    }
}
