/// <summary>
/// A ContainerNode that its base constructor fully builds; it adds no members.
/// </summary>
internal sealed class TableOverlay : ContainerNode
{
	internal TableOverlay(CommandNode command, System.Collections.Generic.Dictionary<int, Element2> elements, ref int index, bool flag)
		: base(command, elements, ref index, flag)
	{
	}
}
