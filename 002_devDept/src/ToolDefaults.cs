/*
 * Static defaults for a shape tool: two flags that are always true and a named action bound to
 * OffsetShape.
 */
using System;

internal static class ShapeToolDefaults
{
	public static readonly byte StepSize = 5;
	public static readonly byte? OptionalCode = null;
	private static readonly bool enabled = true;
	private static readonly bool visible = true;
	private static readonly NamedAction defaultShape = new NamedAction(StringTable.Get(-908918187), new Action<OperationContext>(OffsetShape));

	public static bool IsEnabled()
	{
		return enabled;
	}

	public static bool IsVisible()
	{
		return visible;
	}

	public static NamedAction GetDefaultShape()
	{
		return defaultShape;
	}

	/// <summary>
	/// Reads dx then dy from the operands and moves the current point by them. The new point is
	/// added to the path and becomes the current point, and then the operands are cleared. From (1,
	/// 2) with operands 3 and 4, the result is (4, 6).
	/// </summary>
	public static void OffsetShape(OperationContext context)
	{
		double x, y;
		double dx = context.GetOperands().ReadNext();
		double dy = context.GetOperands().ReadNext();
		x = context.GetCurrentPoint().GetX() + dx;
		y = context.GetCurrentPoint().GetY() + dy;
		context.GetPath().AddPoint(x, y);
		context.SetCurrentPoint(new Point2(x, y));
		context.GetOperands().Clear();
	}
}
