/// <summary>
/// Holds one segment's index, profile point, two end links and length.
/// </summary>
internal sealed class SegmentInfo
{
	public int Index;

	public TaggedPoint Profile;

	public Vector32 StartLink;

	public Vector32 EndLink;

	public double Length;

	public SegmentInfo(int index)
	{
		this.Index = index;
	}
}
