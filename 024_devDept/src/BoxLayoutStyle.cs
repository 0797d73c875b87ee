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
