/// <summary>
/// Plain holder; the fields have no checks.
/// </summary>
internal sealed class RecordEntry : IHandlerSlot
{
	private Annotation annotation;
	public ushort Width;
	public ushort Height;
	public uint Code;
	public string Label;

	public RecordEntry()
	{
	}

	public Annotation GetHandler
	{
		get
		{
			return annotation;
		}
		set
		{
			annotation = value;
		}
	}

	Annotation IHandlerSlot.GetHandler() { return GetHandler; }
	void IHandlerSlot.SetHandler(Annotation handler) { GetHandler = handler; }
}
