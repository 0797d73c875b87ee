/// <summary>
/// Singleton export item whose name, text form and written bytes all use one resource string.
/// WriteTo writes that text followed by a false byte.
/// </summary>
internal sealed class PlaceholderTag : ExportBase
{
	public const string Symbol = "BT";
	private PlaceholderTag()
	{

	}
	public static readonly PlaceholderTag Instance = new PlaceholderTag();
	public string GetName()
	{
		return ResourceStrings.GetString(984699762);
	}
	public void ConfigureContext(Visitor visitor)
	{
		// Applies Catalog.rng through both zkv and zkx on the same object returned by the visitor.
		visitor.__nfc2acb2286f0484818dd77b1().zkv(Catalog.rng);
		visitor.__nfc2acb2286f0484818dd77b1().zkx(Catalog.rng);
	}
	public void WriteTo(System.IO.Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699762), false);
		StreamWriterExtensions.WriteFalseByte(stream);
	}
	public override string ToString()
	{
		return ResourceStrings.GetString(984699762);
	}
}
