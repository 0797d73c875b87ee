/*
 * Holds fixed settings and one NamedHandler whose action, ApplySegment, turns a value popped from
 * an item index's primary buffer into a vertical step.
 */
using System;

internal static class ToolDefinitions
{
	public static readonly byte DefaultWidth = 4;

	public static readonly byte? OptionalWidth = default(byte?);

	private static readonly bool enabled = true;

	private static readonly bool available = true;

	private static readonly NamedHandler tool = new NamedHandler(ResourceStrings.GetString(984688040), new Action<ItemIndex>(ApplySegment));

	public static bool IsEnabled()
	{
		return ToolDefinitions.enabled;
	}

	public static bool IsAvailable()
	{
		return ToolDefinitions.available;
	}

	public static NamedHandler GetTool()
	{
		return ToolDefinitions.tool;
	}

	public static void ApplySegment(ItemIndex index)
	{
		double offset = index.GetPrimaryBuffer().Pop();
		if (index.GetIsActive())
		{
			// When the index is active, the offset is queued as a point with X of 0, and the
			// current item is left unchanged.
			index.Enqueue(new Point2D2(0.0, offset));
		}
		else
		{
			// Otherwise the current item moves along Y only, so (3, 4) with offset 2 becomes (3,
			// 6). A new ContentElement is then appended and moved to that point.
			Point2D2 current = index.GetCurrentItem();
			double y = current.GetY() + offset;
			current = index.GetCurrentItem();
			double x = current.GetX();
			index.SetCurrentItem(new Point2D2(x, y));
			index.GetItems().Add(new ContentElement());
			index.GetItems()[index.GetItems().Count - 1].MoveTo(x, y);
		}
		// Both branches clear the primary buffer after the pop.
		index.GetPrimaryBuffer().Clear();
	}
}
