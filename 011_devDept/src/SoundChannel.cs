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
    private ChunkData handle;

    public double Volume;

    public char Channel;

    public string Sound;

    public char Pan;

    public char Gain;

    public char Kind;

    public double[] Samples;

    public ushort Frames;

    /// <summary>
    /// Attack and Release each start as their own Marker2 instance, so they are non-null after
    /// construction.
    /// </summary>
    public Marker2 Attack = new Marker2();

    public Marker2 Release = new Marker2();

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
