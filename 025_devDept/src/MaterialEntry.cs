/// <summary>
/// Pairs a material binding with a one-character symbol and a tint.
/// </summary>
internal sealed class MaterialEntry
{
	public MaterialSessionBinding Material;

	public char Symbol;

	public BlockInfo Tint;
}
