/// <summary>
/// Immutable holder of font-wide metrics together with the GlyphTableRecord they belong to, exposed
/// as an INamedNode. Every value is set once in the constructor and read back unchanged through its
/// getter. unitsPerEm and ascender are ints, while the other vertical and bounding values are
/// signed shorts, and weight and glyphCount are unsigned.
/// </summary>
internal sealed class FontMetricsRecord : INamedNode
{
	private readonly GlyphTableRecord content;
	private readonly int unitsPerEm;
	private readonly int ascender;
	private readonly short descender;
	private readonly short lineGap;
	private readonly short capHeight;
	private readonly ushort weight;
	private readonly short xMin;
	private readonly short yMin;
	private readonly short xMax;
	private readonly short yMax;
	private readonly short italicAngle;
	private readonly short stemV;
	private readonly short flags;
	private readonly ushort glyphCount;

	/// <summary>
	/// Nothing is checked: content may be null, and a zero or negative unitsPerEm or an inverted
	/// min/max box is stored as given.
	/// </summary>
	public FontMetricsRecord(GlyphTableRecord content, int unitsPerEm, int ascender, short descender, short lineGap, short capHeight, ushort weight, short xMin, short yMin, short xMax, short yMax, short italicAngle, short stemV, short flags, ushort glyphCount)
	{
		this.content = content;
		this.unitsPerEm = unitsPerEm;
		this.ascender = ascender;
		this.descender = descender;
		this.lineGap = lineGap;
		this.capHeight = capHeight;
		this.weight = weight;
		this.xMin = xMin;
		this.yMin = yMin;
		this.xMax = xMax;
		this.yMax = yMax;
		this.italicAngle = italicAngle;
		this.stemV = stemV;
		this.flags = flags;
		this.glyphCount = glyphCount;
	}

	/// <summary>
	/// Every instance returns the same resource string, so the name identifies the kind of node,
	/// not a particular record.
	/// </summary>
	public string Name()
	{
		return ResourceStrings.GetString(984704632);
	}

	public GlyphTableRecord GetContent()
	{
		return content;
	}

	public int GetUnitsPerEm()
	{
		return unitsPerEm;
	}

	public int GetAscender()
	{
		return ascender;
	}

	public short GetDescender()
	{
		return descender;
	}

	public short GetLineGap()
	{
		return lineGap;
	}

	public short GetCapHeight()
	{
		return capHeight;
	}

	public ushort GetWeight()
	{
		return weight;
	}

	public short GetXMin()
	{
		return xMin;
	}

	public short GetYMin()
	{
		return yMin;
	}

	public short GetXMax()
	{
		return xMax;
	}

	public short GetYMax()
	{
		return yMax;
	}

	public short GetItalicAngle()
	{
		return italicAngle;
	}

	public short GetStemV()
	{
		return stemV;
	}

	public short GetFlags()
	{
		return flags;
	}

	public ushort GetGlyphCount()
	{
		return glyphCount;
	}
}
