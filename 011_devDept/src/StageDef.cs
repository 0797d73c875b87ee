/// <summary>
/// Plain holder pairing two handles with a label, flag bits and a weight.
/// </summary>
internal sealed class StageDef
{
	public ConfigBlock3 FirstHandle;

	public Frame2 SecondHandle;

	public string label;

	public ushort flags;

	public double weight;

	public StageDef()
	{
	}
}
