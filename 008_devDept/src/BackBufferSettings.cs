/*
 * Holds the settings for creating a back buffer and presenting it: size, pixel and depth-stencil
 * formats, level count, usage, multisampling, target window, windowed mode, present flags,
 * full-screen refresh and present interval. All fields are public and are written directly, so the
 * struct is a plain value carrier. The short constructor fills in a fixed default set through the
 * full constructor. ResetDefaults rewrites most fields in place.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;

internal struct BackBufferSettings
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Brush2 Format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Levels;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Pen2 Usage;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int MultiSampleQuality;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MultisampleType MultiSample;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr WindowHandle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool Windowed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool EnableDepthStencil;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Brush2 DepthStencilFormat;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PresentOptions PresentFlags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int FullScreenRefresh;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public PresentIntervalMode PresentInterval;

    /// <summary>
    /// Delegates to the full constructor with a windowed, one-level, non-multisampled setup:
    /// X8R8G8B8 colour, an enabled D24X8 depth-stencil, no window handle, no present flags, refresh
    /// 0 and immediate presentation. For example, new BackBufferSettings(1024, 768) yields those
    /// values with Width 1024 and Height 768.
    /// </summary>
    public BackBufferSettings(int width, int height)
        : this(width, height, Brush2.X8R8G8B8, 1, Pen2.None, 0, MultisampleType.NonMaskable, IntPtr.Zero, true, true, Brush2.D24X8, PresentOptions.None, 0, PresentIntervalMode.Immediate)
    {
    }

    public BackBufferSettings(int width, int height, Brush2 format, int levels, Pen2 usage, int multiSampleQuality, MultisampleType multiSample, IntPtr windowHandle, bool windowed, bool enableDepthStencil, Brush2 depthStencilFormat, PresentOptions presentFlags, int fullScreenRefresh, PresentIntervalMode presentInterval)
    {
        Width = width;
        Height = height;
        Format = format;
        Levels = levels;
        Usage = usage;
        MultiSampleQuality = multiSampleQuality;
        MultiSample = multiSample;
        WindowHandle = windowHandle;
        // Windowed and EnableDepthStencil are stored as SharpDX's interop RawBool, so the bool
        // arguments are cast here and in ResetDefaults.
        Windowed = (RawBool)windowed;
        EnableDepthStencil = (RawBool)enableDepthStencil;
        DepthStencilFormat = depthStencilFormat;
        PresentFlags = presentFlags;
        FullScreenRefresh = fullScreenRefresh;
        PresentInterval = presentInterval;
    }

    /// <summary>
    /// Sets 800x600 and the same values the two-argument constructor uses. MultiSampleQuality and
    /// FullScreenRefresh are not assigned here, so they keep whatever values they had before the
    /// call.
    /// </summary>
    public void ResetDefaults()
    {
        Width = 800;
        Height = 600;
        Format = Brush2.X8R8G8B8;
        Levels = 1;
        Usage = Pen2.None;
        MultiSample = MultisampleType.NonMaskable;
        WindowHandle = IntPtr.Zero;
        Windowed = (RawBool)true;
        EnableDepthStencil = (RawBool)true;
        DepthStencilFormat = Brush2.D24X8;
        PresentFlags = PresentOptions.None;
        PresentInterval = PresentIntervalMode.Immediate;
    }
}
