/*
 * Holds public fields only; the empty constructor leaves every field at its type's default value.
 */
using devDept.Geometry;

internal sealed class EntityRecord4
{
	public uint Id;
	
	public DataHeader Layer;
	
	public Frame2 Parent;
	public uint Flags;
	public ResultRecord[] Items;
	public ushort Count;
	public BinaryHeader Extra;
	
	public ParamInfo Style;
	public EntityRecord4() 
	{
	}
}
