/// <summary>
/// A tree node holding a key, color and nil flags, a parent, children and a payload.
/// </summary>
internal sealed class RedBlackNode
{
	internal int Key;

	internal bool IsRed;

	internal bool IsNil;

	internal RedBlackNode Parent;

	internal PriorityLineNode Left;

	internal PriorityLineNode Right;

	internal tb Payload;
}
