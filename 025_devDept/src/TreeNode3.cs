/// <summary>
/// Red-black tree node; IsNil marks sentinel leaves rather than using null.
/// </summary>
internal sealed class TreeNode3
{
	internal int Key;

	internal bool IsRed;

	internal bool IsNil;

	internal TreeNode3 Parent;

	internal PriorityLineNode Left;

	internal PriorityLineNode Right;

	internal tb Payload;
}
