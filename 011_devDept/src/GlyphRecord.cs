internal sealed class GlyphRecord {

	public HatchData Style;

	public char StartChar;

	public char EndChar;

	public Point2D3 Origin;

	public Point2D3 Advance;

	public Point2D3 Extent;

	public double Ascent;

	public double Descent;

	public double Width;

	public char Kind;

	public Point2D3 Outline;

	public double Scale;

	public uint Flags;

	public char Left;

	public char Right;

	public uint PointCount;

	public uint DataOffset;

	public double[] Coordinates;

	public RunEntry[] Segments;

	public uint Tag;

	public Point2D3[] Points;

	public Point2D3 Minimum;

	public Point2D3 Maximum;

	public GlyphRecord() {
	}

}
