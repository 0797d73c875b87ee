using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

internal struct ViewState2 : IStateBinder
{
    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane0;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane1;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane2;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane3;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane4;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane5;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 FlagBits;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public float IsClipped;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public float IsHidden;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Width;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Height;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetSlot()
    {
        // Returns the marshalled size of this struct. Field order and types therefore define the
        // native layout: six Vector4 planes, FlagBits, then four floats. Adding or reordering
        // fields changes both size and layout.
        return System.Runtime.InteropServices.Marshal.SizeOf(this);
    }

    public void SetState(SourceState state)
    {
        // state.yzn must hold at least six entries.
        Plane0 = state.yzn[0];
        Plane1 = state.yzn[1];
        Plane2 = state.yzn[2];
        Plane3 = state.yzn[3];
        Plane4 = state.yzn[4];
        Plane5 = state.yzn[5];

        // Copies flag bits 0 to 3 of yzo into the four components of FlagBits, as 1 or 0.
        for (var i = 0; i < 4; i++)
        {
            FlagBits[i] = devDept.Geometry.FlagsHelper.IsSet(
                     state.yzo,
                     (art)(1 << i))
                    ? 1
                    : 0;
        }

        // Clipped and Hidden are stored as the floats 0 or 1.
        IsClipped = devDept.Geometry.FlagsHelper.IsSet(state.yzo, art.Clipped)
                ? 1
                : 0;
        IsHidden = devDept.Geometry.FlagsHelper.IsSet(state.yzo, art.Hidden)
                ? 1
                : 0;
        Width = state.yzp.Width;
        Height = state.yzp.Height;
    }
}
