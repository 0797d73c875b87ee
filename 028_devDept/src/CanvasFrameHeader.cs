/*
 * Holds one frame's canvas reference and its fixed set of measurements, all given once to the
 * constructor and read back through getters, so an instance never changes after it is built; only
 * the title comes from elsewhere, looked up by key.
 */
using System;

internal sealed class CanvasFrameHeader : INamedSource
{
	private readonly CanvasSurface canvas;
	private readonly int width;
	private readonly int height;
	private readonly short left;
	private readonly short top;
	private readonly short right;
	private readonly ushort flags;
	private readonly short bottom;
	private readonly short depth;
	private readonly short offsetX;
	private readonly short offsetY;
	private readonly short scaleX;
	private readonly short scaleY;
	private readonly short tilt;
	private readonly ushort mode;

	/// <summary>
	/// Copies each argument into its field as given, with no checks; flags comes between right and
	/// bottom in the parameter order, so positional callers must keep that order.
	/// </summary>
	public CanvasFrameHeader(CanvasSurface canvas, int width, int height, short left, short top, short right, ushort flags, short bottom, short depth, short offsetX, short offsetY, short scaleX, short scaleY, short tilt, ushort mode)
	{
		this.canvas = canvas;
		this.width = width;
		this.height = height;
		this.left = left;
		this.top = top;
		this.right = right;
		this.flags = flags;
		this.bottom = bottom;
		this.depth = depth;
		this.offsetX = offsetX;
		this.offsetY = offsetY;
		this.scaleX = scaleX;
		this.scaleY = scaleY;
		this.tilt = tilt;
		this.mode = mode;
	}

	/// <summary>
	/// The title depends on no field; each call fetches it from StringResolver with a fixed numeric
	/// key.
	/// </summary>
	public string GetTitle() { return StringResolver.GetString(-436569228); }
	public CanvasSurface GetCanvas() { return canvas; }

	public int Width() { return width; }

	public int Height() { return height; }

	public short Left() { return left; }

	public short Top() { return top; }

	public short Right() { return right; }

	public ushort Flags() { return flags; }

	public short Bottom() { return bottom; }

	public short Depth() { return depth; }

	public short OffsetX() { return offsetX; }

	public short OffsetY() { return offsetY; }

	public short ScaleX() { return scaleX; }

	public short ScaleY() { return scaleY; }

	public short Tilt() { return tilt; }

	public ushort Mode() { return mode; }
}
