/*
 * Struct of numeric, char, string and array values plus a private ChunkData handle exposed through
 * ISurfaceKeyAccessor. Every field is marked DebuggerBrowsable Never, so debugger variable windows
 * show none of them. As a value type, each copy carries its own scalars and handle, while array
 * fields point to the same arrays in every copy.
 */
using System.Diagnostics;

/// <summary>
/// Calling through an ISurfaceKeyAccessor reference boxes a copy, so SetHandle used that way
/// changes the box, not the original variable.
/// </summary>
internal struct TimelineEntry : ISurfaceKeyAccessor
{
    #region Fields
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ChunkData handle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Id;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Version;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Generation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Serial;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double[] Samples;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TextStyle2 Timeline;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Mode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Tick;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Beat;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Bar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector33 Origin;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Seed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Cycle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Caption;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Pass;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Slot;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Description;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Bpm;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Shuffle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Drift;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Jitter;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Tilt;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Skew;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double[] Wave;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double[] Noise;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Sign;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Grade;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Rank;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Tier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Style;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Kind;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Group;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Category;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector33 Pivot;
    #endregion

    #region Constructors
    #endregion

    #region Methods
    /// <summary>
    /// Readonly, so it can run on readonly fields without a defensive copy.
    /// </summary>
    public readonly ChunkData GetHandle()
    {
        return handle;
    }

    /// <summary>
    /// Changes only the instance it is called on; calling it on an element fetched from a List
    /// leaves the stored element unchanged.
    /// </summary>
    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
    #endregion
}
