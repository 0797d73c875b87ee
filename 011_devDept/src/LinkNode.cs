/// <summary>
/// Node holding a level, a payload pair, and parent and child links.
/// </summary>
internal sealed class LinkNode
{
	internal int Level;

	internal LongPair Payload;

	internal LinkNode Parent;

	internal LinkNode Child;
}
