internal sealed class MaterialEntry
{
	public SessionBinding Material;

	public char Symbol;

	public BlockInfo Tint;
}
