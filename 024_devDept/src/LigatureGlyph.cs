/// <summary>
/// A StyledElementBase built with ElementContext.Ligature that also keeps a name fixed at
/// construction.
/// </summary>
internal sealed class LigatureGlyph : StyledElementBase
{
	private readonly string name;

	public LigatureGlyph(Destination destination, string name) : base(ElementContext.Ligature, destination)
	{
		this.name = name;
	}

	public string Name()
	{
		return name;
	}
}
