/// <summary>
/// Holder pairing an owner, a label and a payload record, without behaviour.
/// </summary>
internal sealed class NativeItemRecord
{
	public pi Owner;

	public string Label;

	public NativeRecord Payload;
}
