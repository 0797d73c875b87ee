/*
 * Public state of a partial class: a layer block, two characters, two link vectors, flags, a
 * weight, counts, item and entry arrays, and a tag.
 */
using System; 



internal sealed partial class EntityRecord
{
	public ConfigBlock3 Layer;
	public char PrefixChar;
	public char SuffixChar;
	public Vector33 PrimaryLink;
	public Vector33 SecondaryLink;
	public uint Flags;
	public double Weight;
	public uint Count;
	public ModelBlock[] Items;
	public uint ItemCount;
	public CellValue[] Entries;
	public ushort Tag;
	public EntityRecord()
	{
	}
}
