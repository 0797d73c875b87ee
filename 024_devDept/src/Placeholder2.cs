/// <summary>
/// Has no fields or behavior beyond its empty public constructor.
/// </summary>
internal sealed class Placeholder2
{
	public Placeholder2()
	{
	}
}
