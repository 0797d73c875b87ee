/// <summary>
/// Plain holder for three unsigned identifiers, all zero by default.
/// </summary>
internal sealed class IdSet
{
	public uint FirstId;
	public uint SecondId;
	public uint ThirdId;

	public IdSet()
	{
	}
}
