/// <summary>
/// Pairs two point records, taken in the order they're read from a source.
/// </summary>
internal sealed class SourcePair
{
	public SourcePair(PointRecord first, PointRecord second)
	{
	}

	public static SourcePair CreateFromSource(DataSource source)
	{
		return new SourcePair(PointRecord.Read(source), PointRecord.Read(source));
	}
}
