/*
 * Parses one font section from its header bytes and a shared token source into a TileQuery, or
 * into a CompositeTileQuery for CID data. ReadSection builds the header context and the private
 * document. It then reads the local item index, the CharStrings index, the charset and, for
 * non-CID data, the encoding before creating the resolver. ReadComposite adds per-dictionary
 * contexts, documents, local indexes and a glyph-to-dictionary mapper. Each read on source is
 * preceded by SkipTo to an absolute offset from the header, so positions never carry over between
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SectionReader
{
    private readonly QueryContextBuilder headerBuilder;
    private readonly TokenBuilder tokenBuilder;

    public SectionReader(QueryContextBuilder headerBuilder, TokenBuilder tokenBuilder)
    {
        this.headerBuilder = headerBuilder;
        this.tokenBuilder = tokenBuilder;
    }

    public TileQuery ReadSection(ITokenSource source, string name, IReadOnlyList<byte> data, IReadOnlyList<string> strings, NodeItem globalItems)
    {
        // The header is parsed from its own array copy of data, separate from source.
        ITokenSource headerSource = new ITokenSource(data.ToArray());
        QueryContext context = this.headerBuilder.Build(headerSource, strings);
        Document document = Document.Create();

        QueryContext.Range? range = context.GetPrivateRange();
        // Without a private range of positive size, document stays the empty one from
        // Document.Create.
        if (range.HasValue && range.Value.GetSize() > 0)
        {
            ITokenSource privateSource = source.Slice(range.Value.GetOffset(), range.Value.GetSize());
            document = this.tokenBuilder.Build(privateSource, strings);
        }

        // This check runs only after the private document is built. A negative CharStrings offset
        // throws here.
        if (context.GetCharStringsOffset() < 0)
        {
            throw new InvalidOperationException(ResourceStrings.GetString(984678865));
        }

        NodeItem localItems = NodeItem.CreateEmpty();
        if (document.GetTier().HasValue)
        {
            range = context.GetPrivateRange();
            if (range.HasValue)
            {
                // The tier value is relative to the private range's start. For example, private
                // offset 1000 and tier 50 read the local items at 1050.
                source.SkipTo(document.GetTier().Value + range.Value.GetOffset());
                localItems = IndexReader.Read(source);
            }
        }

        source.SkipTo(context.GetCharStringsOffset());
        // charStrings.Count is the glyph count used by the charset, FDSelect and resolver reads
        // below.
        NodeItem charStrings = IndexReader.Read(source);

        DataProvider provider;
        if (context.GetCharsetOffset() >= 0)
        {
            int charsetOffset = context.GetCharsetOffset();
            // For non-CID data, offsets 0, 1 and 2 select built-in singleton providers instead of
            // reading at that position. CID data always reads a charset when the offset is not
            // negative.
            if (!context.IsCid() && charsetOffset == 0)
            {
                provider = IsoDataProvider.GetInstance();
            }
            else if (!context.IsCid() && charsetOffset == 1)
            {
                provider = ExpertDataProvider.GetInstance();
            }
            else if (!context.IsCid() && charsetOffset == 2)
            {
                provider = ExpertSubsetDataProvider.GetInstance();
            }
            else
            {
                provider = ReadProvider(source, context, charStrings, strings);
            }
        }
        else if (context.IsCid())
        {
            // With a negative charset offset, CID data gets a FixedValueLookup built from the
            // glyph count, and other data falls back to the ISO provider.
            provider = new FixedValueLookup(charStrings.Count);
        }
        else
        {
            provider = IsoDataProvider.GetInstance();
        }

        if (context.IsCid())
        {
            // CID data returns here, so its encoding offset is never read.
            return this.ReadComposite(source, context, charStrings.Count, strings, document, provider, globalItems, localItems, charStrings);
        }

        int encodingOffset = context.GetEncodingOffset();
        FontMap fontMap = null;
        // -1 leaves fontMap null, and 0 and 1 pick built-in maps. Any other value is read from
        // that offset using the charset provider.
        if (encodingOffset != -1)
        {
            if (encodingOffset == 0)
            {
                fontMap = StandardFontMap.Instance;
            }
            else if (encodingOffset == 1)
            {
                fontMap = ExpertFontMap.Instance;
            }
            else
            {
                source.SkipTo(encodingOffset);
                fontMap = FontMapReader.Read(source, provider, strings);
            }
        }

        PairResolver pairResolver = new PairResolver(globalItems, localItems);
        CoordinateResolver resolver = ReadResolver(source, context, charStrings, pairResolver, provider);
        return new TileQuery(context, document, provider, ResolverRegistry<RequestKey, CoordinateResolver>.Create(resolver), fontMap);
    }

    private static DataProvider ReadProvider(ITokenSource source, QueryContext context, NodeItem charStrings, IReadOnlyList<string> strings)
    {
        source.SkipTo(context.GetCharsetOffset());
        // Glyph 0 gets no entry in any format, so the loops start at index 1.
        byte format = source.ReadByte();

        if (format == 0)
        {
            var entries = new List<(int, int, string)>();
            for (int index = 1; index < charStrings.Count; index++)
            {
                int id = source.ReadUInt16();
                entries.Add((index, id, GetStringName(id, strings)));
            }

            return new ListDataProvider(entries);
        }

        if (format == 1 || format == 2)
        {
            var ranges = new List<(int, int, string)>();
            for (int index = 1; index < charStrings.Count; index++)
            {
                int first = source.ReadUInt16();
                // Format 1 stores the count of following ids in one byte and format 2 in two. A
                // range with first=10 and remaining=2 adds (1,10), (2,11) and (3,12), and the next
                // range starts at index 4.
                ushort remaining = format == 1 ? source.ReadByte() : source.ReadUInt16();
                ranges.Add((index, first, GetStringName(first, strings)));
                for (int offset = 0; offset < remaining; offset++)
                {
                    index++;
                    int id = first + offset + 1;
                    ranges.Add((index, id, GetStringName(id, strings)));
                }
            }

            if (format == 1)
            {
                return new ByteRangeDataProvider(ranges);
            }

            return new WordRangeDataProvider(ranges);
        }

        // Any other format byte throws, with the format in the message.
        throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984678882), format));
    }

    private static string GetStringName(int id, IReadOnlyList<string> strings)
    {
        // Ids 0 to 390 come from the built-in standard table, and higher ids index the section's
        // strings from 391, so id 393 gives strings[2]. Ids past the end get a resource prefix
        // followed by the number.
        if (id >= 0 && id <= 390)
        {
            return StandardStrings.Get(id);
        }

        if (id - 391 < strings.Count)
        {
            return strings[id - 391];
        }

        return ResourceStrings.GetString(984678444) + id.ToString();
    }

    private static CoordinateResolver ReadResolver(ITokenSource source, QueryContext context, NodeItem charStrings, PairResolver pairResolver, DataProvider provider)
    {
        source.SkipTo(context.GetCharStringsOffset());
        // Only Type2 char strings produce a resolver. Type1 and any other value throw.
        switch (context.GetCharStringType())
        {
            case FontFormat.Type1:
                throw new NotImplementedException(ResourceStrings.GetString(984678997));
            case FontFormat.Type2:
                return ResolverFactory.Create(charStrings, pairResolver, provider);
            default:
                throw new ArgumentOutOfRangeException(string.Format(ResourceStrings.GetString(984678935), context.GetCharStringType()));
        }
    }

    private CompositeTileQuery ReadComposite(ITokenSource source, QueryContext context, int glyphCount, IReadOnlyList<string> strings, Document document, DataProvider provider, NodeItem globalItems, NodeItem localItems, NodeItem charStrings)
    {
        int fontDictsOffset = context.GetCidInfo().GetFdArrayOffset();
        source.SkipTo(fontDictsOffset);
        NodeItem fontDicts = IndexReader.Read(source);

        var documents = new List<Document>();
        var contexts = new List<QueryContext>();
        var dictLocalItems = new List<NodeItem>();
        foreach (IReadOnlyList<byte> fontDict in fontDicts)
        {
            QueryContext dictContext = this.headerBuilder.Build(new ITokenSource(fontDict), strings);
            QueryContext.Range? range = dictContext.GetPrivateRange();
            if (!range.HasValue)
            {
                // Every font dictionary must carry a private range, and one without it throws.
                throw new DateRangeException(ResourceStrings.GetString(984678944));
            }

            ITokenSource privateSource = source.Slice(range.Value.GetOffset(), range.Value.GetSize());
            Document dictDocument = this.tokenBuilder.Build(privateSource, strings);

            int? tier = dictDocument.GetTier();
            if (tier.HasValue && tier.Value > 0)
            {
                // As in ReadSection, tier is relative to this dictionary's private offset, but
                // here only a positive tier reads an index.
                source.SkipTo(range.Value.GetOffset() + tier.Value);
                NodeItem items = IndexReader.Read(source);
                dictLocalItems.Add(items);
            }
            else
            {
                // A null placeholder keeps dictLocalItems aligned by index with contexts and
                // documents.
                dictLocalItems.Add(null);
            }

            contexts.Add(dictContext);
            documents.Add(dictDocument);
        }

        source.SkipTo(context.GetCidInfo().GetFdSelectOffset());
        // Format 0 holds one dictionary byte per glyph. Format 3 holds ranges of first glyph and
        // dictionary byte, closed by a sentinel.
        byte format = source.ReadByte();

        IndexMapper mapper;
        switch (format)
        {
            case 0:
                mapper = ReadArrayMapper(source, glyphCount, context.GetCidInfo().GetOrdering());
                break;
            case 3:
                mapper = ReadRangeMapper(source, context.GetCidInfo().GetOrdering());
                break;
            default:
                throw new DateRangeException(string.Format(ResourceStrings.GetString(984679093), format));
        }

        PairResolver pairResolver = new PairResolver(globalItems, localItems, mapper, dictLocalItems);
        ResolverRegistry<RequestKey, CoordinateResolver>.Entry entry = ResolverRegistry<RequestKey, CoordinateResolver>.Create(ReadResolver(source, context, charStrings, pairResolver, provider));
        return new CompositeTileQuery(context, document, provider, entry, contexts, documents, mapper);
    }

    private static ArrayIndexMapper ReadArrayMapper(ITokenSource source, int glyphCount, CidOrdering ordering)
    {
        int[] indexes = new int[glyphCount];
        for (int index = 0; index < glyphCount; index++)
        {
            indexes[index] = source.ReadByte();
        }

        return new ArrayIndexMapper(ordering, indexes);
    }

    private static RangeIndexMapper ReadRangeMapper(ITokenSource source, CidOrdering ordering)
    {
        // The layout is a two-byte range count, three bytes per range, then the two-byte sentinel.
        // For example, a count of 2 takes 2+6+2 = 10 bytes.
        ushort count = source.ReadUInt16();
        RangeIndexMapper.Range[] ranges = new RangeIndexMapper.Range[count];
        for (int index = 0; index < count; index++)
        {
            ushort first = source.ReadUInt16();
            byte dictIndex = source.ReadByte();
            ranges[index] = new RangeIndexMapper.Range(first, dictIndex);
        }

        ushort sentinel = source.ReadUInt16();
        return new RangeIndexMapper(ordering, ranges, sentinel);
    }
}
