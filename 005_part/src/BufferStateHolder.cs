/// <summary>
/// Holds a shader buffer and count restored from saved BufferStateData. LoadState resets Buffer,
/// loads it from the descriptor and copies DescriptorFlags into BufferCount, while ClearState
/// releases the saved descriptor.
/// </summary>
internal struct BufferStateHolder
{
	public ShaderBuffer Buffer;
	public int BufferCount;

	internal void ClearState(ref BufferStateData data)
	{
		data.Release();
	}

	internal void LoadState(ref BufferStateData data)
	{
		Buffer = default(ShaderBuffer);
		Buffer.Load(ref data.Descriptor);
		BufferCount = data.DescriptorFlags;
	}

	internal struct BufferStateData
	{
		public ShaderBuffer.StateEntry Descriptor;
		public int DescriptorFlags;

		internal void Release()
		{
			Descriptor.Release();
		}
	}
}
