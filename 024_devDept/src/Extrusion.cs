using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;




internal static class BoxLayoutStyle
{

	public static bool IsEnabled()
	{
		return BoxLayoutStyle.enabled;
	}


	public static bool IsVisible()
	{
		return BoxLayoutStyle.visible;
	}


	public static Command GetRenderRule()
	{
		return BoxLayoutStyle.renderRule;
	}


	public static void ApplyLayout(CharStringCanvas canvas)
	{
		// Four values are taken from the canvas stack in this order; reordering these reads
		// changes which value lands in which offset.
		double dy1 = canvas.GetStack().PopBottom();
		double dx2 = canvas.GetStack().PopBottom();
		double dy2 = canvas.GetStack().PopBottom();
		double dx3 = canvas.GetStack().PopBottom();
		double x1 = canvas.GetCurrentPoint().GetX();
		double y1 = canvas.GetCurrentPoint().GetY() + dy1;
		double x2 = x1 + dx2;
		double y2 = y1 + dy2;
		double x3 = x2 + dx3;
		double y3 = y2;
		// Appends a curve to the last path, so at least one path must already exist.
		canvas.GetPaths()[canvas.GetPaths().Count - 1].CurveTo(x1, y1, x2, y2, x3, y3);
		canvas.SetCurrentPoint(new DoublePoint(x3, y3));
		// The last point becomes the current point before the stack is cleared.
		canvas.GetStack().Clear();
	}



	public static readonly byte DefaultWeight = 30;


	public static readonly byte? OptionalWeight = null;


	private static readonly bool enabled = true;


	private static readonly bool visible = true;


	private static readonly Command renderRule = new Command(StringTable.lha(873862863), new Action<CharStringCanvas>(BoxLayoutStyle.ApplyLayout));
}




internal sealed class BoundedSeries : BoundsTreeNode
{

	public IReadOnlyList<DataItem> GetItems()
	{
		return this.items;
	}


	public override int CountNodes()
	{
		IReadOnlyList<DataItem> list = this.GetItems();
		if (list == null)
		{
			return 0;
		}
		return list.Count;
	}


	public BoundedSeries(params DataItem[] items) : this((items != null) ? items.ToList<DataItem>() : null)
	{
	}


	public BoundedSeries(IEnumerable<DataItem> items) : base((BoundsTreeNode[])null)
	{
		if (items == null)
		{
			// A null sequence is rejected; an empty one makes Min and Max throw.
			throw new ArgumentException(StringTable.lha(873915370), StringTable.lha(873914410));
		}
		List<RotatedRectangle> rectangles = items.Select(item => GeometryHelpers.ToAxisAligned(item.GetBounds())).ToList<RotatedRectangle>();
		// Bounds combine the extremes of every item's axis-aligned rectangle.
		this.SetBounds(new RotatedRectangle(rectangles.Min(rect => rect.MinX()), rectangles.Min(rect => rect.MaxY()), rectangles.Max(rect => rect.MaxX()), rectangles.Max(rect => rect.MinY())));
		this.items = items.ToArray<DataItem>();
	}


	[SpecialName]
	public override bool IsLeaf()
	{
		return true;
	}


	public override List<BoundedSeries> CollectItems()
	{
		// A leaf has no child series, so this returns null, not an empty list.
		return null;
	}


	public IReadOnlyList<DataGroup> GroupByKey(string key)
	{
		string name = key;
		// Items are grouped by the top edge of their rectangles; every group carries the same
		// name.
		return GroupFactory.uyx(from item in this.GetItems()
		group item by item.GetBounds().MaxY() into grouping
		select new DataGroup(GroupFactory.uyx(grouping), name));
	}


	private readonly IReadOnlyList<DataItem> items;
}




internal static class ThresholdCalculator
{

	public static double GetScaledWidth(LineAnnotation annotation)
	{
		return annotation.GetOpacity() * 0.27;
	}


	public static bool IsWithinThreshold(double x, LineAnnotation annotation)
	{
		// The limit is 0.22 of the opacity: 0.27 minus 0.05. With opacity 10, x must exceed 2.2.
		return x > ThresholdCalculator.GetScaledWidth(annotation) - annotation.GetOpacity() * 0.05;
	}
}




internal static class FlatLayoutStyle
{

	public static bool IsEnabled()
	{
		return FlatLayoutStyle.enabled;
	}


	public static bool IsVisible()
	{
		return FlatLayoutStyle.visible;
	}


	public static Command GetRenderRule()
	{
		return FlatLayoutStyle.renderRule;
	}


	public static void RenderEmpty(CharStringCanvas canvas)
	{
		// Consumes two values and clears the stack without drawing anything.
		canvas.GetStack().PopBottom();
		canvas.GetStack().PopBottom();
		canvas.GetStack().Clear();
	}



	public static readonly byte DefaultWeight = 3;


	public static readonly byte? OptionalWeight = null;


	private static readonly bool enabled = true;


	private static readonly bool visible = true;


	private static readonly Command renderRule = new Command(StringTable.lha(873861605), new Action<CharStringCanvas>(FlatLayoutStyle.RenderEmpty));
}
