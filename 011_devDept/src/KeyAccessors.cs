internal interface IGeometryProvider
{
	ICurveKeyAccessor GetGeometry();
}

internal interface ISurfaceKeyAccessor
{
	ChunkData GetHandle();
	void SetHandle(ChunkData value);
}

internal interface ICurveKeyAccessor
{
	ChannelData GetKey();
	void SetKey(ChannelData value);
}
