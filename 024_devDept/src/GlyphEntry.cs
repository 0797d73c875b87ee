/// <summary>
/// An immutable pair of a RotatedRectangle origin and a double offset, set by the internal
/// constructor and returned unchanged.
/// </summary>
internal sealed class GlyphEntry
{
	private readonly RotatedRectangle origin;
	private readonly double offset;

	internal GlyphEntry(RotatedRectangle origin, double offset)
	{
		this.origin = origin;
		this.offset = offset;
	}

	public RotatedRectangle Origin()
	{
		return origin;
	}

	public double Offset()
	{
		return offset;
	}
}
