/// <summary>
/// Plain data holder with no behaviour.
/// </summary>
internal sealed class ItemRecord
{
	public pi Owner;

	public string Label;

	public NativeRecord Payload;
}
