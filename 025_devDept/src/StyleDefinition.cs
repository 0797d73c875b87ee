/// <summary>
/// Holds two Vec3Store values and a private Annotation handler reached through GetHandler and
/// SetHandler.
/// </summary>
internal sealed class StyleDefinition : IHandlerSlot
{
	private Annotation m_handler;
	public Vec3Store Primary;
	public Vec3Store Secondary;

	public Annotation GetHandler()
	{
		return m_handler;
	}

	public void SetHandler(Annotation value)
	{
		m_handler = value;
	}
}
