/*
 * Maps one-channel palette indices to colors of an underlying color space through a byte lookup
 * table. ExpandLookup turns an index into that space's component bytes, which are scaled from
 * 0–255 to 0–1 and passed to the base space's Decode or Encode; byte buffers go through
 * TransformBytes the same way. How many bytes one entry spans depends on the kind returned by
 * Target(), which the constructor sets from the base space's Source(). Encoded results are cached
 * per input value in a concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

internal sealed class IndexedColorSpace : ChannelMapperBase
{
    private readonly ChannelMapperBase baseSpace;

    private readonly byte maxIndex;

    private readonly IReadOnlyList<byte> lookup;

    /// <summary>
    /// Keyed on the raw double, so 1.0 and 1.2 become separate entries even though both truncate to
    /// index 1.
    /// </summary>
    private readonly ConcurrentDictionary<double, IColorSource> encodeCache = new ConcurrentDictionary<double, IColorSource>();

    public IndexedColorSpace(ChannelMapperBase produced, byte maximum, IReadOnlyList<byte> table)
        : base(ColorSpaceKind.Indexed)
    {
        this.baseSpace = produced ?? throw new ArgumentNullException(ResourceStrings.GetString(984701026));
        this.maxIndex = maximum;
        this.lookup = table;
        this.SetTarget(produced.Source());
    }

    internal static ChannelMapperBase CreateDecode(ChannelMapperBase a, double[] b)
    {
        // A decode array starting with 1 then 0 inverts the two-entry table, so index 0 maps to
        // 255 and index 1 to 0; any other array, including one shorter than two, keeps 0 and 255.
        bool inverted = b.Length >= 2 && b[0] == 1.0 && b[1] == 0.0;
        return new IndexedColorSpace(a, 1, inverted ? new byte[2] { byte.MaxValue, 0 } : new byte[2] { 0, byte.MaxValue });
    }

    public override int ChannelCount()
    {
        return 1;
    }

    internal override int MaxValue()
    {
        return BaseSpace().MaxValue();
    }

    public ChannelMapperBase BaseSpace()
    {
        return this.baseSpace;
    }

    public byte MaxIndex()
    {
        return this.maxIndex;
    }

    public IReadOnlyList<byte> Lookup()
    {
        return this.lookup;
    }

    internal override double[] Decode(params double[] dx)
    {
        // The channel value is truncated to a byte, so 2.9 selects entry 2; values outside 0–255
        // are not clamped first.
        byte[] table = ExpandLookup(new byte[1] { (byte)dx[0] });
        return BaseSpace().Decode(((IEnumerable<byte>)table).Select((byte t) => (double)t / 255.0).ToArray());
    }

    public override IColorSource Encode(params double[] values)
    {
        if (values == null || values.Length != this.ChannelCount())
        {
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984696363), this.ChannelCount(), values.Length), ResourceStrings.GetString(984700951));
        }
        // Under concurrent calls for the same key GetOrAdd may run the factory more than once, but
        // only one result is stored and returned.
        return this.encodeCache.GetOrAdd(values[0], (double i) => BaseSpace().Encode(((IEnumerable<byte>)this.ExpandLookup(new byte[1] { (byte)i })).Select((byte t) => (double)t / 255.0).ToArray()));
    }

    internal byte[] ExpandLookup(IReadOnlyList<byte> a)
    {
        Func<byte, IEnumerable<byte>> expand = null;
        int componentCount = 1;
        // Entry i spans componentCount bytes starting at i * componentCount; for DeviceRGB index 2
        // reads table bytes 6, 7 and 8, so the table must hold at least (i + 1) * componentCount
        // bytes for every index i looked up.
        switch (this.Target())
        {
            case ColorSpaceKind.DeviceRGB:
            case ColorSpaceKind.CalRGB:
            case ColorSpaceKind.Lab:
                expand = (byte i) =>
                {
                    byte[] entry = new byte[3];
                    for (int n = 0; n < 3; n++)
                    {
                        entry[n] = this.Lookup()[i * 3 + n];
                    }
                    return entry;
                };
                componentCount = 3;
                break;
            case ColorSpaceKind.DeviceCMYK:
                expand = (byte i) =>
                {
                    byte[] entry = new byte[4];
                    for (int n = 0; n < 4; n++)
                    {
                        entry[n] = this.Lookup()[i * 4 + n];
                    }
                    return entry;
                };
                componentCount = 4;
                break;
            case ColorSpaceKind.DeviceGray:
            case ColorSpaceKind.CalGray:
            case ColorSpaceKind.Separation:
                expand = LookupSingle;
                componentCount = 1;
                break;
            case ColorSpaceKind.ICCBased:
            case ColorSpaceKind.DeviceN:
                expand = LookupComponents;
                componentCount = this.BaseSpace().ChannelCount();
                break;
        }
        // Kinds not listed in the switch leave expand null, and the input indices are then copied
        // through unchanged.
        if (expand != null)
        {
            // The output is flat: n indices give n * componentCount bytes, so two CMYK indices
            // give eight bytes.
            byte[] array = new byte[a.Count * componentCount];
            int position = 0;
            foreach (byte item in a)
            {
                IEnumerable<byte> enumerable = expand(item);
                foreach (byte item2 in enumerable)
                {
                    array[position++] = item2;
                }
            }
            return array;
        }
        return ((IEnumerable<byte>)a).ToArray();
    }

    public override IColorSource GetInitialColor()
    {
        // Index 0, the first palette entry, serves as the starting color.
        return this.Encode(new double[1]);
    }

    internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> a)
    {
        byte[] array = this.ExpandLookup(a);
        return BaseSpace().TransformBytes(array);
    }

    private IEnumerable<byte> LookupSingle(byte index)
    {
        return new byte[1] { Lookup()[index] };
    }

    private IEnumerable<byte> LookupComponents(byte index)
    {
        byte[] result = new byte[BaseSpace().ChannelCount()];
        for (int i = 0; i < this.BaseSpace().ChannelCount(); i++)
        {
            result[i] = Lookup()[index * BaseSpace().ChannelCount() + i];
        }
        return result;
    }
}
