/// <summary>
/// Because this is a struct, SetHandle only changes the copy it is called on. Call it through a
/// variable, array element or ref, not through a copy returned from a property or a method, or the
/// handle set there is lost.
/// </summary>
internal struct OptionalValue : ISurfaceKeyAccessor
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChunkData handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TextStyle2 Meta;

    [System.Runtime.CompilerServices.SpecialName]
    public readonly ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
