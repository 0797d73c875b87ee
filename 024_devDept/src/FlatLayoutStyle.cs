using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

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
