/// <summary>
/// Holds a single public Anchor in label and has no methods.
/// </summary>
internal sealed class ResultHolder
{
	public Anchor label;
}
