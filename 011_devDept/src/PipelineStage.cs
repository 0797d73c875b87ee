/// <summary>
/// Table section 40 of a ChunkData record: it carries only the handle of the record that owns it.
/// </summary>
internal sealed class PipelineStage : ISurfaceKeyAccessor
{
    private ChunkData handle;

    public PipelineStage()
    {
    }

    public ChunkData GetHandle()
    {
        return handle;
    }

    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}
