/// <summary>
/// Plain record of a mesh header, item and node arrays with their counts, block data and a weight.
/// Only Options starts non-null.
/// </summary>
internal sealed class MeshBlockRecord
{
	public MeshHeader Header;

	public uint Count;

	public Vec3Store[] Items;

	public uint Capacity;

	public MeshNode[] Nodes;

	public uint Version;

	public EntryRecord Options = new EntryRecord();

	public ushort Code;

	public BlockInfo Data;

	public int Index;

	public double Weight;

	public BlockInfo Extra;

	public uint Length;
}
