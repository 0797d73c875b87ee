/// <summary>
/// Plain mutable record of two characters, metrics, an offset, a size, two names and three numeric
/// fields.
/// </summary>
internal sealed class EntryRecord
{
	public char prefix;

	public char suffix;

	public BlockInfo metrics;

	public uint offset;

	public int size;

	public string name;

	public string family;

	public short flags;

	public ushort weight;

	public ushort style;
}
