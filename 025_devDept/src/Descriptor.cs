/// <summary>
/// Pairs a public Name with an Annotation handler kept behind get and set methods.
/// </summary>
internal sealed class Descriptor : IHandlerSlot
{
	private Annotation handler;

	public string Name;

	public Annotation GetHandler()
	{
		return handler;
	}

	public void SetHandler(Annotation value)
	{
		handler = value;
	}
}
