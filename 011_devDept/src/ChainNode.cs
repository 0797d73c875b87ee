/// <summary>
/// Node of a singly linked chain, holding one long Value and a reference to the Next node.
/// </summary>
internal sealed class ChainNode
{
	public ChainNode()
	{
	}

	internal long Value;

	internal ChainNode Next;
}
