/// <summary>
/// Plain record of public fields: a HatchSource, an index range, a count, two character flags and
/// three arrays.
/// </summary>
internal sealed class HatchData
{
	public HatchSource entity;

	public uint startIndex;

	public uint endIndex;

	public GlyphRecord[] nodes;

	public char side = '\0';

	public char mode = '\0';

	public StepContext[] hatches;

	public uint count;

	public Frame2[] subEntities;

	public HatchData()
	{
	}
}
