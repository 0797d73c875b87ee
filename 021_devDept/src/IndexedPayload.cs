/// <summary>
/// Pairs an integer Index with an EndpointPair2 payload, which defaults to a newly constructed
/// instance.
/// </summary>
internal sealed class IndexedPayload
{
	public int Index;

	public EndpointPair2 payload = new EndpointPair2();

	public IndexedPayload()
	{
	}

	public IndexedPayload(EndpointPair2 payload)
	{
		this.payload = payload;
	}
}
