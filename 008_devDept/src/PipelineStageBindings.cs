using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// FirstSlot, LastSlot and SlotCount describe the same slot range. When set for an inclusive range,
/// SlotCount equals LastSlot minus FirstSlot plus 1, for example 2 to 5 gives 4.
/// </summary>
internal struct PipelineStageBindings
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Brush2 Samplers;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceType ShaderSource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BufferLayout BufferLayout;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ExtraData PipelineState;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Pen2 ResourceView;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int SlotCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int FirstSlot;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int LastSlot;
}
