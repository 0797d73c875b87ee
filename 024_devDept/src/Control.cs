/*
 * Two value types copy values out of a BlockReader into flat fields: Submit fills them, and
 * GetPriority reports the struct's unmanaged byte size through Marshal.SizeOf. ViewportState2
 * turns six vectors, flag bits and a width and height into vectors and floats, while
 * ControlStateBlock replaces itself in one step with a block the reader already holds.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Geometry;

internal struct ViewportState2 : ICommandSink
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 FirstSlot;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 SecondSlot;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 ThirdSlot;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 FourthSlot;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 FifthSlot;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 SixthSlot;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 PlaneFlags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float HasBorder;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float IsActive;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Height;

    #region ICommandSink Members

    public int GetPriority()
    {
        // Returns the marshaled size of the whole struct, so adding or removing fields changes
        // this value.
        return Marshal.SizeOf(this);
    }

    public void Submit(BlockReader renderContext)
    {
        FirstSlot = renderContext.smg[0];
        SecondSlot = renderContext.smg[1];
        ThirdSlot = renderContext.smg[2];
        FourthSlot = renderContext.smg[3];
        FifthSlot = renderContext.smg[4];
        SixthSlot = renderContext.smg[5];

        // The flag values 1, 2, 4 and 8 of smh become the x, y, z and w components of PlaneFlags;
        // for example, smh holding 1 and 4 gives (1, 0, 1, 0).
        for (int i = 0; i < 4; ++i)
            PlaneFlags[i] = (FlagsHelper.IsSet(renderContext.smh, (bdg)(1 << i))) ? 1 : 0;

        // Flags are stored as 1 or 0 floats rather than bools.
        HasBorder = (FlagsHelper.IsSet(renderContext.smh, bdg.Border)) ? 1 : 0;
        IsActive = (FlagsHelper.IsSet(renderContext.smh, bdg.Active)) ? 1 : 0;

        Width = renderContext.smi.Width;
        Height = renderContext.smi.Height;
    }

    #endregion
}

internal struct ControlStateBlock : ICommandSink
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Matrix Header;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 Primary;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 Secondary;

    #region ICommandSink Members

    public int GetPriority()
    {
        return Marshal.SizeOf(this);
    }

    public void Submit(BlockReader renderContext)
    {
        // Assigning to this overwrites every field at once with the value of smq.
        this = renderContext.smq;
    }

    #endregion
}
