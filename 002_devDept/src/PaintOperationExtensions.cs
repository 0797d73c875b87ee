/// <summary>
/// Classifies a PathPaintMode by whether it fills, strokes or clips. A combined mode counts for
/// each part it names, so FillThenStrokeClip is true for all three checks, while NeitherClip counts
/// as clipping only.
/// </summary>
internal static class PaintOperationExtensions
{
	public static bool IsFilling(this PathPaintMode mode)
	{
		if (mode == PathPaintMode.Fill || mode == PathPaintMode.FillThenStroke || mode == PathPaintMode.FillClip)
		{
			return true;
		}
		return mode == PathPaintMode.FillThenStrokeClip;
	}

	public static bool IsStroking(this PathPaintMode mode)
	{
		if (mode != PathPaintMode.Stroke && mode != PathPaintMode.FillThenStroke && mode != PathPaintMode.StrokeClip)
		{
			return mode == PathPaintMode.FillThenStrokeClip;
		}
		return true;
	}

	public static bool IsClipping(this PathPaintMode mode)
	{
		if (mode != PathPaintMode.FillClip && mode != PathPaintMode.StrokeClip && mode != PathPaintMode.FillThenStrokeClip)
		{
			return mode == PathPaintMode.NeitherClip;
		}
		return true;
	}
}
