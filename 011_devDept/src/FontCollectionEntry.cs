/// <summary>
/// Groups a primary font value, two range values and a separator character, with no validation.
/// </summary>
internal sealed class FontCollectionEntry
{
	public MaterialDesc PrimaryFont;
	public Vector33 FirstRange;
	public Vector33 SecondRange;
	public char Separator;
}
