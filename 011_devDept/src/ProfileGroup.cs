/*
 * Describes a group of SectionProfile items with a title, caption, sort value, scale, offset and
 * glyph, plus a handle reached only through GetHandle and SetHandle.
 */
using System.Runtime.CompilerServices;

internal sealed class ProfileGroup : ISurfaceKeyAccessor
{
	private ChunkData handle;

	public string Title;

	public string Caption;

	public ushort Sort;

	public double Scale;

	public double Offset;

	public char Glyph;

	public SectionProfile[] Items;

	public TextStyle2 Tags = new TextStyle2();

	[SpecialName]
	public ChunkData GetHandle()
	{
		return handle;
	}

	[SpecialName]
	public void SetHandle(ChunkData value)
	{
		handle = value;
	}
}
