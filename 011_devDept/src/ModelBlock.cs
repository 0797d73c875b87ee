/// <summary>
/// Mutable bag of fields with no behaviour; only Settings gets an initial value, and every other
/// field keeps its default until assigned.
/// </summary>
internal sealed class ModelBlock
{
	public EntityRecord Header;
	public uint ItemCount;
	public Vector33[] Entries;
	public uint Revision;
	public CellValue[] Shapes;
	public uint ShapeCount;
	public ushort Mode;
	public TextStyle2 Settings = new TextStyle2();
	public Frame2 Origin;
	public int Index;
	public double Scale;
	public Frame2 Target;
	public uint Length;
}
