/*
 * Mirrors a shader constant layout of eight vectors, a header and a trailing Vector4. SetState
 * fills every field from a SourceState, and GetSlot reports the struct's marshalled byte size.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct ShaderConstantBlock : IStateBinder
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderVector Slot0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderVector Slot1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderVector Slot2;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderVector Slot3;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderVector Slot4;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderVector Slot5;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderVector Slot6;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderVector Slot7;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ShaderHeader Header;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Footer;

    public int GetSlot()
    {
        // The size is the unmanaged marshalled size, so adding, removing or retyping fields
        // changes it.
        return Marshal.SizeOf<ShaderConstantBlock>(this);
    }

    public void SetState(SourceState a)
    {
        // Reads the first eight entries of Vectors, which must contain at least eight. Any extra
        // entries are ignored.
        Slot0 = a.Vectors[0];
        Slot1 = a.Vectors[1];
        Slot2 = a.Vectors[2];
        Slot3 = a.Vectors[3];
        Slot4 = a.Vectors[4];
        Slot5 = a.Vectors[5];
        Slot6 = a.Vectors[6];
        Slot7 = a.Vectors[7];
        // Header is a field of this struct, so Load updates it in place rather than updating a
        // copy.
        Header.Load(a);
        Footer = a.Color;
    }
}
