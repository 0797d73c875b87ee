/// <summary>
/// Refers to a run within a MeshData source, given by a start position and a length.
/// </summary>
internal sealed class AqxElement
{
	public MeshData Source;

	public uint Start;

	public uint Length;
}
