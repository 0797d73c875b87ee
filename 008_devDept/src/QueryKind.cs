/// <summary>
/// Query kinds numbered from 4; no member takes 7, because Event is pinned at 8.
/// </summary>
internal enum QueryKind
{
	VCache = 4,
	ResourceManager,
	VertexStats,
	Event = 8,
	Occlusion,
	Timestamp,
	TimestampDisjoint,
	TimestampFreq,
	PipelineTimings,
	InterfaceTimings,
	VertexTimings,
	PixelTimings,
	BandwidthTimings,
	CacheUtilization,
	MemoryPressure
}
