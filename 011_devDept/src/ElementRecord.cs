/// <summary>
/// Holds flags, a sample array and a ChunkData handle that is set through SetHandle and read
/// through GetHandle.
/// </summary>
internal sealed class ElementRecord : ISurfaceKeyAccessor
{
	private ChunkData insert;
	public uint Flags;
	public Sample3[] Samples;

	public ChunkData GetHandle()
	{
		return insert;
	}
	public void SetHandle(ChunkData insert)
	{
		this.insert = insert;
	}
}
