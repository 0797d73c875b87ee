/// <summary>
/// Plain data holder with no behaviour.
/// </summary>
internal sealed class NodeState
{
	public ModelHeader Source;
	public Vertex3 Target;
	public double Weight;

	public NodeState()
	{
	}
}
