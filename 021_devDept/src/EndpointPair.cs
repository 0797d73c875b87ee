/// <summary>
/// FromSnapshot calls SizeInfo.Read twice on the same snapshot and passes both results to the
/// constructor.
/// </summary>
internal sealed class EndpointPair
{
	public EndpointPair(SizeInfo effects, SizeInfo elements)
	{
	}

	public static EndpointPair FromSnapshot(EntitySnapshot selectionResult)
	{
		return new EndpointPair(SizeInfo.Read(selectionResult), SizeInfo.Read(selectionResult));
	}
}
