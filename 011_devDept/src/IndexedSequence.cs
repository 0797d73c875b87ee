/// <summary>
/// Pairs a processing context with an array of unsigned indices.
/// </summary>
internal sealed class IndexedSequence
{
	public ProcessingContext Sequence;

	public uint[] Indices;
}
