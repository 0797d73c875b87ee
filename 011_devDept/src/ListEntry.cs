/// <summary>
/// Holds a header vector, a width, a height and a payload.
/// </summary>
internal sealed class ListEntry
{
	public Vector33 Header;

	public uint Width;

	public uint Height;

	public dje_zXSQ79KGSD2W8EHME96WBNP9PWP7A_ejd Payload;
}
