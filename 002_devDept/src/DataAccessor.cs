/*
 * Reads index, value, weight and offset lists from an avj source built from a DataSource and three
 * flags. Each list getter first looks for a record header, taken from the source's selection (its
 * primary, or else a fallback chain). If there is none, it uses the decoded table's header
 * envelope. A getter returns null when neither path yields an object. GetIndices reverses this
 * order: it needs the table form and refuses to work when a record header is present.
 */
using System;
using System.Collections.Generic;

internal sealed class DataAccessor
{
    private avj source;

    public DataAccessor(ItemCounter counter, avj source)
    {
        this.source = source;
    }

    public IList<IList<int>> GetIndices()
    {
        // This throws even when a decoded table also exists, because the header check comes first.
        if (GetRecordHeader() != null)
        {
            throw new Exception(StringTable.plg(-908865978));
        }

        DecodedTable table = GetTable();
        if (table != null)
        {
            // Only the table path can supply indices; with no table the result is null.
            return table.BuildIndexLists();
        }
        return null;
    }

    public IList<double> GetValues()
    {
        RecordHeader header = GetRecordHeader();
        if (header != null)
        {
            return header.GetLookup().__n55faebd5b6bb000f15b7178d();
        }

        RecordEnvelope envelope = GetEnvelope();
        if (envelope != null)
        {
            return envelope.GetMetadata().__n55faebd5b6bb000f15b7178d();
        }
        return null;
    }

    public IList<double> GetWeights()
    {
        RecordHeader header = GetRecordHeader();
        if (header != null)
        {
            return header.GetMapping().__n4d2771dac418ee87b1edd430();
        }

        RecordEnvelope envelope = GetEnvelope();
        if (envelope != null)
        {
            return envelope.GetAttributes().__n4d2771dac418ee87b1edd430();
        }
        return null;
    }

    public IList<double> GetOffsets()
    {
        RecordHeader header = GetRecordHeader();
        if (header != null)
        {
            return header.__naebc91bebed931afd7de25c2().__n9698a6800c35b48f34bc7e15();
        }

        RecordEnvelope envelope = GetEnvelope();
        if (envelope != null)
        {
            // On the envelope path the offsets object can be null, so it is checked before its
            // list is read.
            bdp offsets = envelope.__naebc91bebed931afd7de25c2();
            if (offsets != null)
            {
                return offsets.__n9698a6800c35b48f34bc7e15();
            }
        }
        return null;
    }

    private RecordHeader GetRecordHeader()
    {
        SelectionResult selection = source.__nc21f7a60224113b0d4f3f5d0();
        if (selection == null)
        {
            return null;
        }

        // A selection with no primary header falls back to the secondary chain, whose result is
        // returned as is.
        RecordHeader header = selection.GetPrimary();
        if (header != null)
        {
            return header;
        }
        return selection.__ne3d9a3665830c7dd98ebed8a().__n92950325b96f3bb7f301356c();
    }

    private DecodedTable GetTable()
    {
        byh holder = source.__n900633c7c3f71253f88ff351();
        if (holder == null)
        {
            return null;
        }
        return holder.__nd72edea5dd1db4eca3887a8a();
    }

    private RecordEnvelope GetEnvelope()
    {
        DecodedTable table = GetTable();
        if (table == null)
        {
            return null;
        }
        return table.GetHeader();
    }

    public static DataAccessor Create(DataSource dataSource, bool first, bool second, bool third)
    {
        return new DataAccessor(ItemCounter.FromSource(dataSource), avj.otq(dataSource, first, second, third));
    }
}
