/*
 * An immutable PNG image header. The constructor rejects a zero width or height and any bit depth
 * not listed for the given color-type flag combination, then stores all seven fields. The getters
 * return the stored values, and ToString joins two formatted parts.
 */
using System;
using System.Collections.Generic;

readonly struct PngHeader
{
	internal static readonly Byte[] IhdrTag = new Byte[] { 0x49, 0x48, 0x44, 0x52 };

	/// <summary>
	/// Maps each allowed color-type flag combination to its permitted bit depths. A combination
	/// that is not listed has no entry and is rejected as a whole.
	/// </summary>
	private static readonly IReadOnlyDictionary<ColorTypeFlags, HashSet<Byte>> AllowedBitDepths = new Dictionary<ColorTypeFlags, HashSet<Byte>>
	{
		{ ColorTypeFlags.None, new HashSet<Byte> { 1, 2, 4, 8, 16 } },
		{ ColorTypeFlags.ColorUsed, new HashSet<Byte> { 8, 16 } },
		{ ColorTypeFlags.ColorUsed | ColorTypeFlags.PaletteUsed, new HashSet<Byte> { 1, 2, 4, 8 } },
		{ ColorTypeFlags.AlphaChannelUsed, new HashSet<Byte> { 8, 16 } },
		{ ColorTypeFlags.ColorUsed | ColorTypeFlags.AlphaChannelUsed, new HashSet<Byte> { 8, 16 } }
	};

	private readonly Int32 width;

	private readonly Int32 height;

	private readonly Byte bitDepth;

	private readonly ColorTypeFlags colorType;

	private readonly CompressionMethod compression;

	private readonly FilterMode filter;

	private readonly InterlaceMethod interlace;

	public PngHeader(Int32 width, Int32 height, Byte bit_depth, ColorTypeFlags color_type, CompressionMethod compression_method, FilterMode filter_method, InterlaceMethod interlace_method)
	{
		// A zero width or height is rejected before any field is assigned.
		if (width == 0)
		{
			throw new ArgumentOutOfRangeException(StringTable.Get(-909066547), StringTable.Get(-909066560));
		}

		if (height == 0)
		{
			throw new ArgumentOutOfRangeException(StringTable.Get(-909066973), StringTable.Get(-909066986));
		}

		HashSet<Byte> hashSet;
		// For example, ColorUsed|PaletteUsed with depth 16 is not in its set {1, 2, 4, 8} and
		// throws. PaletteUsed on its own is not a key, so TryGetValue fails and it throws as well.
		if (!AllowedBitDepths.TryGetValue(color_type, out hashSet) || !hashSet.Contains(bit_depth))
		{
			throw new ArgumentException(string.Format(StringTable.Get(-909066894), bit_depth, color_type));
		}

		// Fields are assigned only after every check passes, so a header built by this constructor
		// always holds a listed type and depth pair.
		this.width = width;
		this.height = height;
		bitDepth = bit_depth;
		colorType = color_type;
		compression = compression_method;
		filter = filter_method;
		interlace = interlace_method;
	}

	public Int32 GetWidth()
	{
		return width;
	}

	public Int32 GetHeight()
	{
		return height;
	}

	public Byte GetBitDepth()
	{
		return bitDepth;
	}

	public ColorTypeFlags GetColorType()
	{
		return colorType;
	}

	public CompressionMethod GetCompression()
	{
		return compression;
	}

	public FilterMode GetFilter()
	{
		return filter;
	}

	public InterlaceMethod GetInterlace()
	{
		return interlace;
	}

	public override string ToString()
	{
		return string.Format(StringTable.Get(-909066825), new object[] { GetWidth(), GetHeight(), GetBitDepth(), GetColorType() })
			+ string.Format(StringTable.Get(-909066755), GetCompression(), GetFilter(), GetInterlace());
	}
}
