/// <summary>
/// Data of a half-edge in the mesh graph: the face it bounds, the next half-edge around that face
/// and the opposite half-edge.
/// </summary>
internal sealed class EdgeInfo
{
	public int Face;

	public EndpointPair2 Next;

	public EndpointPair2 Twin;
}
