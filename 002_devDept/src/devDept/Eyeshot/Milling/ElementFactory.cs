/*
 * Builds CID font objects from a PDF font dictionary and resolves indirect entries through the
 * persistent store. Create first checks that Type is Font. It then gathers the horizontal widths,
 * the optional DW default width, vertical metrics from DW2 and W2, the optional font descriptor,
 * BaseFont and system info. Subtype decides between a CidFontType0 and a CidFontType2, and only
 * the Type2 path reads a CIDToGIDMap, whose stream data is decoded with the drawable source.
 */
namespace devDept.Eyeshot.Milling {
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Milling;

    internal sealed partial class ElementFactory
    {
        /// <summary>
        /// Passed to the stream decoder when a CIDToGIDMap stream is read.
        /// </summary>
        private readonly IDrawableSource source;
        /// <summary>
        /// Resolves the indirect references for the entries read here.
        /// </summary>
        private readonly IPersistentStore store;

        public ElementFactory(IPersistentStore store, IDrawableSource source)
        {
            this.store = store;
            this.source = source;
        }

        /// <summary>
        /// Throws DecodeException when Type is not Font. Returns null when Subtype is neither
        /// CIDFontType0 nor CIDFontType2, so callers must handle a null result.
        /// </summary>
        public IModelInfo Create(PdfDictionary dictionary)
        {
            PdfName type = ParameterReader.ReadName(dictionary, PdfName.Type);
            if (!PdfName.Font.Matches(type))
            {
                throw new DecodeException(string.Format(StringTable.Get(-909076651), type));
            }

            System.Collections.Generic.IReadOnlyDictionary<int, double> widths = this.ReadWidths(dictionary);
            // Stays null when the dictionary has no resolvable DW entry, which leaves the choice
            // of fallback width to the font object.
            System.Nullable<double> defaultWidth = null;
            ArgumentNode defaultWidthNode;
            if (ByteWriter.TryResolve<ArgumentNode>(dictionary, PdfName.DW, this.store, out defaultWidthNode))
            {
                defaultWidth = new System.Nullable<double>(defaultWidthNode.GetDouble());
            }

            VerticalMetrics verticalMetrics = ReadVerticalMetrics(dictionary);
            Descriptor descriptor = null;
            PdfDictionary descriptorDictionary;
            if (this.TryGetDescriptor(dictionary, out descriptorDictionary))
            {
                descriptor = DescriptorParser.Parse(descriptorDictionary, this.store);
            }

            // The descriptor is still null here when no descriptor dictionary was found.
            IPropertyLookup lookup = this.CreateLookup(descriptor);
            PdfName baseFont = ParameterReader.ReadName(dictionary, PdfName.BaseFont);
            SystemInfo systemInfo = this.ReadSystemInfo(dictionary);
            PdfName subtype = ParameterReader.ReadName(dictionary, PdfName.Subtype);
            if (PdfName.CIDFontType0.Matches(subtype))
            {
                return new CidFontType0(lookup, type, subtype, baseFont, systemInfo, descriptor, verticalMetrics, widths, defaultWidth);
            }
            else if (PdfName.CIDFontType2.Matches(subtype))
            {
                CidToGidMap glyphMap = this.ReadGlyphMap(dictionary);
                return new CidFontType2(type, subtype, baseFont, systemInfo, descriptor, lookup, verticalMetrics, widths, defaultWidth, glyphMap);
            }

            return null;
        }

        /// <summary>
        /// Reads DW2 as an [origin, advance] pair that replaces VerticalDefaults.Default. Reads W2
        /// as a flat list that mixes two entry forms. Per-CID advances and position vectors go into
        /// two dictionaries keyed by CID, and a later entry for the same CID overwrites an earlier
        /// one.
        /// </summary>
        private static VerticalMetrics ReadVerticalMetrics(PdfDictionary dictionary)
        {
            Dictionary<int, double> advances = new Dictionary<int, double>();
            Dictionary<int, Vector2D2> positions = new Dictionary<int, Vector2D2>();
            VerticalDefaults defaults = VerticalDefaults.Default;
            Expression2 defaultsEntry;
            if (dictionary.TryGetValue3(PdfName.DW2, out defaultsEntry))
            {
                ExpressionList pair = defaultsEntry as ExpressionList;
                // A DW2 that is not an array keeps the defaults.
                if (pair != null)
                {
                    double origin = ((ArgumentNode)pair.GetItem()[0]).GetDouble();
                    double advance = ((ArgumentNode)pair.GetItem()[1]).GetDouble();
                    defaults = new VerticalDefaults(origin, advance);
                }
            }

            Expression2 metricsEntry;
            if (dictionary.TryGetValue3(PdfName.W2, out metricsEntry))
            {
                ExpressionList list = metricsEntry as ExpressionList;
                if (list != null)
                {
                    // The loop header adds one per step, and the index also advances inside the
                    // indexers, so each pass consumes a whole entry.
                    for (int i = 0; i < list.GetItem().Count; i++)
                    {
                        ArgumentNode first = (ArgumentNode)list.GetItem()[i];
                        // The second item decides the form: an array means "first [advance x y
                        // ...]", and a number means "first last advance x y".
                        Expression2 next = list.GetItem()[i = i + 1];
                        ExpressionList group = next as ExpressionList;
                        if (group != null)
                        {
                            // j advances by three per triple, so j / 3 gives the triple's offset
                            // from the first CID. With first = 10 and six numbers, j = 0 sets CID
                            // 10 and j = 3 sets CID 11.
                            for (int j = 0; j < group.GetItem().Count; j++)
                            {
                                int cid = first.GetInt() + j / 3;
                                ArgumentNode advance = (ArgumentNode)group.GetItem()[j];
                                ArgumentNode x = (ArgumentNode)group.GetItem()[j = j + 1];
                                ArgumentNode y = (ArgumentNode)group.GetItem()[j = j + 1];
                                advances[cid] = advance.GetDouble();
                                positions[cid] = new Vector2D2(x.GetDouble(), y.GetDouble());
                            }
                        }
                        else
                        {
                            int firstCid = first.GetInt();
                            int lastCid = ((ArgumentNode)next).GetInt();
                            ArgumentNode advance = (ArgumentNode)list.GetItem()[i = i + 1];
                            ArgumentNode x = (ArgumentNode)list.GetItem()[i = i + 1];
                            ArgumentNode y = (ArgumentNode)list.GetItem()[i = i + 1];
                            // Every CID in the inclusive range gets the same values: 5 7 -1000 500
                            // 880 sets CIDs 5, 6 and 7. A last CID below the first sets nothing.
                            for (int cid = firstCid; cid <= lastCid; cid++)
                            {
                                advances[cid] = advance.GetDouble();
                                positions[cid] = new Vector2D2(x.GetDouble(), y.GetDouble());
                            }
                        }
                    }
                }
            }

            VerticalMetrics metrics = new VerticalMetrics(defaults, advances, positions);
            return metrics;
        }

        /// <summary>
        /// A missing entry and a name entry both yield the parameterless map. Only a stream
        /// supplies mapping bytes, and any other object throws ItemException.
        /// </summary>
        private CidToGidMap ReadGlyphMap(PdfDictionary dictionary)
        {
            Expression2 entry;
            if (!dictionary.TryGetValue3(PdfName.CIDToGIDMap, out entry))
            {
                return new CidToGidMap();
            }

            PdfName name;
            if (ObjectResolver.TryResolve<PdfName>(entry, store, out name))
                return new CidToGidMap();

            PdfStream stream;
            if (!ObjectResolver.TryResolve<PdfStream>(entry, store, out stream))
                throw new ItemException(string.Format(StringTable.Get(-909055346), dictionary));

            CidToGidMap map = new CidToGidMap(ByteWriter.Decode(stream, source, store));
            return map;
        }

        /// <summary>
        /// Returns the entry as text, as either a text value or a byte string, whether it is stored
        /// directly or behind a reference. A missing key or any other direct type gives an empty
        /// string, while a reference to anything else throws ItemException.
        /// </summary>
        private string ReadText(PdfDictionary dictionary, PdfName key)
        {
            Expression2 entry;
            if (!dictionary.TryGetValue3(key, out entry))
            {
                return string.Empty;
            }

            ITextArgument text = entry as ITextArgument;
            if (text != null)
            {
                return text.GetItem();
            }

            ByteStringValue bytes = entry as ByteStringValue;
            if (bytes != null)
            {
                return bytes.GetItem();
            }

            PdfReference reference = entry as PdfReference;
            if (reference != null)
            {
                ITextArgument resolvedText;
                if (ObjectResolver.TryResolve<ITextArgument>(reference, store, out resolvedText))
                {
                    return resolvedText.GetItem();
                }

                ByteStringValue resolvedBytes;
                if (ObjectResolver.TryResolve<ByteStringValue>(reference, store, out resolvedBytes))
                {
                    return resolvedBytes.GetItem();
                }

                throw new ItemException(string.Format(StringTable.Get(-909055289), key, dictionary));
            }

            return string.Empty;
        }
    }
}
