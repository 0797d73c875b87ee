/// <summary>
/// An element type that adds only a parameterless constructor to ElementBase.
/// </summary>
internal class StubIndexSource : ElementBase
{
	public StubIndexSource()
	{
	}
}
