/// <summary>
/// A directed half-edge of the mesh graph, from First to Second. Equality is by reference, so it
/// can key the graph's edge data.
/// </summary>
internal sealed class EndpointPair2
{
	public LinkLists First;

	public LinkLists Second;

	public EndpointPair2()
	{
	}

	public EndpointPair2(LinkLists first, LinkLists second)
	{
		First = first;
		Second = second;
	}
}
