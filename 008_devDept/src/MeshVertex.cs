internal struct MeshVertex : IStateBinder
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Matrix4 position;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Matrix4 normal;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 color;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float weightX;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float weightY;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 tangent;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 binormal;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 bounds;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float scale;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float rotation;
    [System.Runtime.CompilerServices.SpecialName]
    public int GetSlot()
    {
        // Returns the marshalled byte size of the struct, not an index.
        return System.Runtime.InteropServices.Marshal.SizeOf<MeshVertex>(this);
    }
    public void Restore(SourceState state)
    {
        this = state.yzw;
    }
}
