/// <summary>
/// Plain result record with a payload, name, code and details.
/// </summary>
internal sealed class ResultRecord
{
	public Frame2 Payload;
	public string Name;
	public uint Code;
	public EntityRecord4 Details;
}
