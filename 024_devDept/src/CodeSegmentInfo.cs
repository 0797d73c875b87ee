/*
 * An immutable pair of int width and height, read through Width and Height; ToString formats both
 * through a string table entry.
 */
using System.Diagnostics;

internal struct CodeSegmentInfo
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int height;

	public CodeSegmentInfo(int width, int height)
	{
		this.width = width;
		this.height = height;
	}

	public readonly int Width()
	{
		return width;
	}

	public readonly int Height()
	{
		return height;
	}

	public override string ToString()
	{
		return string.Format(StringTable.GetString(873956844), Width(), Height());
	}
}
