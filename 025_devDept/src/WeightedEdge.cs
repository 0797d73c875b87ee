/// <summary>
/// Mutable holder pairing a source header, a target vertex and a weight.
/// </summary>
internal sealed class WeightedEdge
{
	public ModelHeader Source;
	public Vertex3 Target;
	public double Weight;

	public WeightedEdge()
	{
	}
}
