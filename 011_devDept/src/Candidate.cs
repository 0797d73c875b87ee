/// <summary>
/// Pairs a weight with a source and a target index.
/// </summary>
internal sealed class Candidate
{
	public double Weight;

	public uint Source;

	public uint Target;

	public Candidate(double weight, uint source, uint target)
	{
		Weight = weight;
		Source = source;
		Target = target;
	}
}
