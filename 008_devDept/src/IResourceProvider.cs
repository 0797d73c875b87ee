/// <summary>
/// Contract that returns a RenderResult from a parameterless Provide call.
/// </summary>
internal interface IRenderResultProvider
{
	RenderResult Provide();
}
