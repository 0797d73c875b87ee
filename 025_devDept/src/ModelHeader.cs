/// <summary>
/// Groups a header body, version and revision numbers, mode characters, and arrays of faces, edges
/// and vertices.
/// </summary>
internal sealed class ModelHeader
{
	public ItemHeader Body;

	public uint Version;

	public uint Revision;

	public ShapeRecord3[] Faces;

	public char Mode;

	public char Flag;

	public WeightedEdge[] Edges;

	public uint Total;

	public BlockInfo[] Vertices;
}
