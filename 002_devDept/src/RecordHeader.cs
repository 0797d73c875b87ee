/*
 * Reads one record header from a binary DataSource and exposes two index lists and three optional
 * data blocks. Read takes the fields in a fixed order: an optional id, two ints, an index list
 * present only when hasId is true, two more index lists, a value, a 64-bit flag word, a series
 * kind and a section count. When the section count is nonzero, an extended value, another index
 * list and a count follow. After them come the optional blocks whose flag bits are set, so the
 * flag word decides which blocks are present in the stream.
 */
using System.Collections.Generic;

internal sealed class RecordHeader
{
    private System.Collections.Generic.IList<int> firstList;

    private System.Collections.Generic.IList<int> secondList;

    private CurveDataTable lookup;

    private GeometryData mapping;

    private bdp range;

    /// <summary>
    /// This is the short form for headers without an extended section. It chains to the full
    /// constructor with -1 for the extended value and extra count, and null for every optional
    /// block.
    /// </summary>
    public RecordHeader(int id, int first, int second, System.Collections.Generic.IList<int> indices, System.Collections.Generic.IList<int> firstList, System.Collections.Generic.IList<int> secondList, int value, long flags, SeriesKind kind, int sectionCount) : this(id, first, second, indices, firstList, secondList, value, flags, kind, sectionCount, -1, null, -1, null, null, null, null, null)
    {
    }

    public RecordHeader(int id, int first, int second, System.Collections.Generic.IList<int> indices, System.Collections.Generic.IList<int> firstList, System.Collections.Generic.IList<int> secondList, int value, long flags, SeriesKind kind, int sectionCount, int extendedValue, System.Collections.Generic.IList<int> extraIndices, int extraCount, CurveDataTable lookup, GeometryData mapping, bdp range, ColorSamples[] samples, bmb record)
    {
        this.firstList = firstList;
        this.secondList = secondList;
        this.lookup = lookup;
        this.mapping = mapping;
        this.range = range;
    }

    public CurveDataTable GetLookup()
    {
        return this.lookup;
    }

    public GeometryData GetMapping()
    {
        return this.mapping;
    }

    public bdp GetRange()
    {
        return this.range;
    }

    public System.Collections.Generic.IList<int> GetFirstList()
    {
        return this.firstList;
    }

    public System.Collections.Generic.IList<int> GetSecondList()
    {
        return this.secondList;
    }

    /// <summary>
    /// Each read advances the same source. The call order here must therefore match the stored
    /// layout, and moving any read would shift every later field.
    /// </summary>
    public static RecordHeader Read(DataSource source, bool hasId)
    {
        int sectionCount;
        ulong flags;
        BinaryReader2 reader = source.__nf763dc8f4f2d6ebe4c0b7b34();
        // -1 marks a header read without an id.
        int id = -1;
        if (hasId)
        {
            id = reader.wxl();
        }
        System.Collections.Generic.IList<int> indices = null;
        int first = reader.wxl();
        int second = reader.wxl();
        indices = null;
        // The leading index list exists only when the header carries an id; otherwise indices
        // stays null.
        if (hasId)
        {
            indices = IndexListReader.ReadIndicesMapped(source, ReadMode.AtNeverUsedSixty);
        }
        System.Collections.Generic.IList<int> firstList = IndexListReader.ReadIndicesMapped(source, ReadMode.AtNeverUsedSixty);
        System.Collections.Generic.IList<int> secondList = IndexListReader.ReadIndicesMapped(source, ReadMode.AtNeverUsedSixty);
        int value = reader.wxl();
        // The flags are held as unsigned, so every mask below, including bit 63, is tested on an
        // unsigned value.
        flags = (ulong)reader.wxn();
        SeriesKind kind = SeriesKind.vzf(source);
        sectionCount = reader.wxl();
        // A zero section count ends the record. Nothing after this point is read, and the short
        // constructor fills those fields with -1 and null.
        if (sectionCount == 0)
        {
            return new RecordHeader(id, first, second, indices, firstList, secondList, value, (long)flags, kind, sectionCount);
        }
        int extendedValue = reader.wxl();
        System.Collections.Generic.IList<int> extraIndices = IndexListReader.ReadIndicesMapped(source, ReadMode.AtNeverUsedSixty);
        int extraCount = reader.wxl();
        CurveDataTable lookup = null;
        // Each optional block is read only when its bits are set, and always in this order. Bits 0
        // to 2 select the lookup table and bit 3 the geometry mapping. For example, flags 0x108
        // reads the mapping and then samples[0], and skips every other block.
        if ((flags & 7ul) != 0ul)
        {
            lookup = CurveDataTable.Read(source);
        }
        GeometryData mapping = null;
        if ((flags & 8ul) != 0ul)
        {
            mapping = GeometryData.Read(source);
        }
        bdp range = null;
        // Mask 48 covers bits 4 and 5.
        if ((flags & 48ul) != 0ul)
        {
            range = bdp.rge(source);
        }
        // Each of the eight sample slots has its own 4-bit group starting at bit 8. Slot k is read
        // when any of bits 8+4k through 11+4k is set; for example, mask 61440 covers bits 12 to 15
        // for slot 1. Slots whose bits are clear stay null.
        ColorSamples[] samples = new ColorSamples[8];
        if ((flags & 3840ul) != 0ul)
        {
            samples[0] = ColorSamples.Read(source);
        }
        if ((flags & 61440ul) != 0ul)
        {
            samples[1] = ColorSamples.Read(source);
        }
        if ((flags & 983040ul) != 0ul)
        {
            samples[2] = ColorSamples.Read(source);
        }
        if ((flags & 15728640ul) != 0ul)
        {
            samples[3] = ColorSamples.Read(source);
        }
        if ((flags & 251658240ul) != 0ul)
        {
            samples[4] = ColorSamples.Read(source);
        }
        if ((flags & 4026531840ul) != 0ul)
        {
            samples[5] = ColorSamples.Read(source);
        }
        if ((flags & 64424509440ul) != 0ul)
        {
            samples[6] = ColorSamples.Read(source);
        }
        if ((flags & 1030792151040ul) != 0ul)
        {
            samples[7] = ColorSamples.Read(source);
        }
        bmb record = null;
        // This mask is bit 63 alone, checked last after all the sample groups.
        if ((flags & 9223372036854775808ul) != 0ul)
        {
            record = bmb.ReadRecord(source);
        }
        return new RecordHeader(id, first, second, indices, firstList, secondList, value, (long)flags, kind, sectionCount, extendedValue, extraIndices, extraCount, lookup, mapping, range, samples, record);
    }
}
