/*
 * Fixed defaults: index 5, no position, snap and grid on, and a handler that runs ApplyOffset
 * under a name from ResourceStrings.
 */
using System;
using System.Text;

internal static class DefaultTools
{
	#region Fields

	public static readonly byte DefaultIndex = 5;

	public static readonly byte? DefaultPosition = null;

	private static readonly bool snapEnabled = true;

	private static readonly bool gridEnabled = true;

	private static readonly NamedHandler defaultTool = new NamedHandler(ResourceStrings.GetString(984688222), new Action<ItemIndex>(ApplyOffset));

	#endregion

	#region Public Methods

	public static bool IsSnapEnabled()
	{
		return snapEnabled;
	}


	public static bool IsGridEnabled()
	{
		return gridEnabled;
	}


	public static NamedHandler GetDefaultTool()
	{
		return defaultTool;
	}


	public static void ApplyOffset(ItemIndex items)
	{
		// The first two buffered values offset the current point; from (1, 2) with buffer 3, 4 a
		// line is drawn on the last item to (4, 6), which becomes current. Needs two values and
		// one item; extra values are cleared.
		double offsetX = items.GetPrimaryBuffer().Dequeue();
		double offsetY = items.GetPrimaryBuffer().Dequeue();
		double x = items.GetCurrentItem().GetX() + offsetX;
		double y = items.GetCurrentItem().GetY() + offsetY;

		items.GetItems()[items.GetItems().Count - 1].LineTo(x, y);
		items.SetCurrentItem(new Point2D2(x, y));
		items.GetPrimaryBuffer().Clear();
	}

	#endregion
}
