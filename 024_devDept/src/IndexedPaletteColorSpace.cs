/*
 * Turns one-byte palette indices into colors of a base color space. ExpandIndices replaces each
 * index with the base space's components, read from the lookup table at index times the component
 * count. TransformBytes and ApplyCurve hand the expanded values to the base space, and
 * ToPointSource caches one base-space point per index value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

internal sealed class IndexedPaletteColorSpace : BindingResult
{
	private readonly BindingResult baseSpace;

	private readonly byte highValue;

	private readonly IReadOnlyList<byte> lookupTable;

	private readonly ConcurrentDictionary<double, IPointSource> colorCache = new ConcurrentDictionary<double, IPointSource>();

	public IndexedPaletteColorSpace(BindingResult baseColorSpace, byte hival, IReadOnlyList<byte> lookup)
		: base(ColorSpaceKind.Indexed)
	{
		baseSpace = baseColorSpace ?? throw new ArgumentNullException("baseColorSpace");
		highValue = hival;
		lookupTable = lookup;
		// The base space's configuration decides which expansion ExpandIndices picks.
		SetActiveConfiguration(baseColorSpace.GetConfiguration());
	}

	internal static BindingResult CreateTwoColor(BindingResult baseColorSpace, double[] decode)
	{
		// A decode array starting 1, 0 inverts the two-entry table, so index 0 maps to 255 instead
		// of 0.
		bool inverted = decode.Length >= 2 && decode[0] == 1.0 && decode[1] == 0.0;
		return new IndexedPaletteColorSpace(baseColorSpace, 1, (!inverted) ? new byte[2] { 0, byte.MaxValue } : new byte[2] { byte.MaxValue, 0 });
	}

	internal byte[] ExpandIndices(IReadOnlyList<byte> indices)
	{
		Func<byte, IEnumerable<byte>> expand = null;
		int componentCount = 1;
		switch (GetActiveConfiguration())
		{
		case ColorSpaceKind.DeviceRGB:
		case ColorSpaceKind.CalRGB:
		case ColorSpaceKind.Lab:
			expand = ExpandThree;
			componentCount = 3;
			break;
		case ColorSpaceKind.DeviceCMYK:
			expand = ExpandFour;
			componentCount = 4;
			break;
		case ColorSpaceKind.DeviceGray:
		case ColorSpaceKind.CalGray:
		case ColorSpaceKind.Separation:
			expand = ExpandOne;
			componentCount = 1;
			break;
		case ColorSpaceKind.ICCBased:
		case ColorSpaceKind.DeviceN:
			expand = (byte i) =>
			{
				byte[] components = new byte[GetBaseSpace().ChannelCount()];
				for (int p = 0; p < GetBaseSpace().ChannelCount(); p++)
				{
					// With 3 base channels, index 2 reads table entries 6, 7 and 8.
					components[p] = GetLookupTable()[i * GetBaseSpace().ChannelCount() + p];
				}
				return components;
			};
			componentCount = GetBaseSpace().ChannelCount();
			break;
		}
		// Any configuration not listed leaves expand null, and the indices come back unchanged.
		if (expand != null)
		{
			// One output byte per component per index, so 4 CMYK indices give 16 bytes.
			byte[] result = new byte[indices.Count * componentCount];
			int position = 0;
			foreach (byte index in indices)
			{
				foreach (byte component in expand(index))
				{
					result[position++] = component;
				}
			}
			return result;
		}
		return indices.ToArray();
	}

	private IPointSource LookupColor(double index)
	{
		// Table bytes are scaled to 0–1 by dividing by 255 before the base space converts them.
		return GetBaseSpace().ToPointSource(ExpandIndices(new byte[1] { (byte)index }).Select((byte b) => (double)(int)b / 255.0).ToArray());
	}

	private IEnumerable<byte> ExpandThree(byte index)
	{
		byte[] components = new byte[3];
		for (int i = 0; i < 3; i++)
		{
			// The table must hold at least 3 × (index + 1) entries, or the indexer throws.
			components[i] = GetLookupTable()[index * 3 + i];
		}
		return components;
	}

	private IEnumerable<byte> ExpandFour(byte index)
	{
		byte[] components = new byte[4];
		for (int i = 0; i < 4; i++)
		{
			components[i] = GetLookupTable()[index * 4 + i];
		}
		return components;
	}

	private IEnumerable<byte> ExpandOne(byte index)
	{
		return new byte[1] { GetLookupTable()[index] };
	}

	public override IPointSource CreateState()
	{
		// The initial state is palette index 0.
		return ToPointSource(new double[1]);
	}

	internal override double[] ApplyCurve(params double[] values)
	{
		return GetBaseSpace().ApplyCurve(ExpandIndices(new byte[1] { (byte)values[0] }).Select((byte b) => (double)(int)b / 255.0).ToArray());
	}

	public override IPointSource ToPointSource(params double[] values)
	{
		// Exactly one value, the palette index, is accepted.
		if (values == null || values.Length != ChannelCount())
		{
			throw new ArgumentException(string.Format(StringTable.lha(873887358), ChannelCount(), values.Length), "values");
		}
		// The cache key is the raw double, so 2.0 and 2.4 are stored separately although both
		// truncate to index 2.
		return colorCache.GetOrAdd(values[0], LookupColor);
	}

	internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> indices)
	{
		byte[] expanded = ExpandIndices(indices);
		return GetBaseSpace().TransformBytes(expanded);
	}

	internal override int Precision()
	{
		return GetBaseSpace().Precision();
	}

	public override int ChannelCount()
	{
		return 1;
	}

	public BindingResult GetBaseSpace()
	{
		return baseSpace;
	}

	public byte GetHighValue()
	{
		return highValue;
	}

	/// <summary>Gets the indexed color values.</summary>
	public IReadOnlyList<byte> GetLookupTable()
	{
		return lookupTable;
	}
}
