/// <summary>
/// A mutable position, zero by default, paired with a context that is a new one unless the caller
/// supplies one.
/// </summary>
internal sealed class RunState
{
	public int Position;

	public ahr Context = new ahr();

	public RunState()
	{
	}

	public RunState(ahr context)
	{
		Context = context;
	}
}
