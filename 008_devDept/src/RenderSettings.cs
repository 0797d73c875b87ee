/*
 * Record of display settings made from SharpDX RawBool values, bytes and nested style structs. A
 * plain default struct has IsVisible false and both bytes at 0, so CreateDefault is needed for
 * usable values.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;

internal struct RenderSettings
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool IsVisible;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ckv Mode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TailRef TailStyle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool IsLocked;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte Opacity;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte Transparency;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TripleLink FrontStyle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TripleLink BackStyle;

    /// <summary>
    /// Sets every field: visible, Normal mode, default tail, unlocked, Opacity and Transparency at
    /// the byte maximum 255, and the front and back styles Solid with all three links Single.
    /// </summary>
    public static RenderSettings CreateDefault()
    {
        var a = new RenderSettings();
        a.IsVisible = true;
        a.Mode = ckv.Normal;
        a.TailStyle = TailRef.Default;
        a.IsLocked = false;
        a.Opacity = 255;
        a.Transparency = 255;
        // These nested struct fields can be assigned in place only because a is a local variable
        // and not a property value.
        a.FrontStyle.aans = TailRef.Solid;
        a.FrontStyle.Second = LinkNode.Single;
        a.FrontStyle.First = LinkNode.Single;
        a.FrontStyle.Third = LinkNode.Single;
        a.BackStyle.aans = TailRef.Solid;
        a.BackStyle.Second = LinkNode.Single;
        a.BackStyle.First = LinkNode.Single;
        a.BackStyle.Third = LinkNode.Single;
        return a;
    }
}
