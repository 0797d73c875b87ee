/// <summary>
/// Plain data holders with no logic of their own: MaterialWeight groups a MaterialDesc, a Vector33
/// direction and a weight, while SoundChannel holds blend, source, file, projection, tiling and
/// transform settings plus two Marker2 colors, exposing its ChunkData handle through a getter and
/// setter pair.
/// </summary>
internal sealed class MaterialWeight
{
    public MaterialDesc Origin;

    public Vector33 Direction;

    public double Weight;

    public MaterialWeight()
    {
    }
}
internal sealed class SoundChannel : ISurfaceKeyAccessor
{
    /// <summary>
    /// Starts null; GetHandle and SetHandle read and replace it without any check, so a null passed
    /// in is stored as is.
    /// </summary>
    private ChunkData handle;

    public double BlendFactor;

    public char Source;

    public string FileName;

    public char ProjectionMethod;

    public char TilingMethod;

    public char AutoTransformMethod;

    /// <summary>
    /// Starts null, and nothing here allocates it or fixes its length.
    /// </summary>
    public double[] TransformMatrix;

    public ushort ProceduralType;

    /// <summary>
    /// Color1 and Color2 each start as their own Marker2 instance, so they are non-null after
    /// construction.
    /// </summary>
    public Marker2 Color1 = new Marker2();

    public Marker2 Color2 = new Marker2();

    public SoundChannel()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData a)
    {
        handle = a;
    }
}
