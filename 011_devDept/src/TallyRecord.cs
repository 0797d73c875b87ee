/*
 * Plain holder of a hit count, an offset and a total.
 */
#pragma warning disable 1591

internal sealed class TallyRecord {
	#region Fields (public only)
	public int Hits;
	public uint Offset;
	public ulong Total;
	#endregion Fields (public only)
}
