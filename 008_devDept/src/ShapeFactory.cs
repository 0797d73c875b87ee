/*
 * Builds a font reader object from a dictionary of entries. CreateShape first checks the subtype.
 * It then gathers shared inputs: the aiyv result, an optional default width, glyph metrics, an
 * optional descriptor setting, the base font and the name. Finally it picks one of two result
 * types by the font type entry, passing an IndexMap only to the second. ReadGlyphMetrics expands a
 * packed width list into per-code width and position maps. ReadIndexMap turns a byte sequence,
 * after ApplyTransforms, into an IndexMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RawGeometry;

internal sealed partial class ShapeFactory
{
    /// <summary>
    /// Used only by ReadIndexMap, when the index table bytes go through ApplyTransforms.
    /// </summary>
    private readonly IFontCatalog fontCatalog;

    /// <summary>
    /// Passed to every typed lookup, cast and ayr.vrv call in this class.
    /// </summary>
    private readonly ComponentKind kind;

    public ShapeFactory(ComponentKind a, IFontCatalog b)
    {
        kind = a;
        fontCatalog = b;
    }

    public IFontDocumentReader CreateShape(ValueDictionary a)
    {
        var subtype = ComponentRegistry.sbc(a, ComponentTypes.tmj);
        // An unsupported subtype throws DateRangeException naming it, before any other entry is
        // read.
        if (!ComponentTypes.tbk.toe(subtype))
        {
            throw new DateRangeException(System.String.Format("Font type '{0}' is not supported!", subtype));
        }
        cdv setting;
        ComponentTypes fontType;
        var linearWs = aiyv(a);
        System.Nullable<System.Double> defaultWidth = null;
        NumericObject width;
        // defaultWidth stays null unless TryGetTable yields a NumericObject for this entry.
        if (LookupExtensions.TryGetTable<NumericObject>(a, ComponentTypes.szn, kind, out width))
        {
            defaultWidth = new System.Nullable<System.Double>(width.ohb());
        }
        var metrics = ReadGlyphMetrics(a);
        setting = null;
        ValueDictionary descriptorDictionary;
        if (aiyt(a, out descriptorDictionary))
        {
            setting = ayr.vrv(descriptorDictionary, kind);
        }
        // aiyu is called even when aiyt found no descriptor dictionary; in that case it receives
        // null.
        cvo descriptor = aiyu(setting);
        var baseFont = ComponentRegistry.sbc(a, ComponentTypes.sur);
        var fontName = aiyx(a);
        fontType = ComponentRegistry.sbc(a, ComponentTypes.tld);
        // Only these two fontType values produce a reader. Any other value makes CreateShape
        // return null rather than throw.
        if (ComponentTypes.swh.toe(fontType))
        {
            return new cel(descriptor, subtype, fontType, baseFont, fontName, setting, metrics, linearWs, defaultWidth);
        }
        if (ComponentTypes.swj.toe(fontType))
        {
            var indexMap = ReadIndexMap(a);
            return new cwl(subtype, fontType, baseFont, fontName, setting, descriptor, metrics, linearWs, defaultWidth, indexMap);
        }
        return null;
    }

    private static aeo ReadGlyphMetrics(ValueDictionary a)
    {
        Expression2 obj;
        Extent2 extent;
        var dictionary = new System.Collections.Generic.Dictionary<System.Int32, System.Double>();
        var dictionary2 = new System.Collections.Generic.Dictionary<System.Int32, Vector2D>();
        if (a.TryGetEntry(ComponentTypes.szo, out obj))
        {
            var array = obj as ReadOnlyCommandList;
            // Only the first two numbers of the array are read. An entry that is not a
            // ReadOnlyCommandList falls back to Extent2.Default, just like a missing entry.
            extent = array != null ? new Extent2(((NumericObject)array.GetValue()[0]).ohb(), ((NumericObject)array.GetValue()[1]).ohb()) : Extent2.Default;
        }
        else
        {
            extent = Extent2.Default;
        }
        Expression2 entries;
        if (a.TryGetEntry(ComponentTypes.tnl, out entries))
        {
            var list = entries as ReadOnlyCommandList;
            if (list != null)
            {
                int i;
                // The list mixes two forms, each opened by a start number. In the first form, the
                // start is followed by an array of width, X and Y triples for consecutive codes,
                // so [5 [w1 x1 y1 w2 x2 y2]] fills codes 5 and 6. In the second form, the start is
                // followed by end, width, X and Y for every code from start to end, so [10 12 w x
                // y] fills codes 10, 11 and 12.
                for (i = 0; i < list.GetValue().Count; i++)
                {
                    var first = (NumericObject)list.GetValue()[i];
                    // The ++i in this test runs whether or not the item is an array, so in the
                    // range form list[i] already holds the end value.
                    if (list.GetValue()[++i] is ReadOnlyCommandList group)
                    {
                        int j;
                        for (j = 0; j < group.GetValue().Count; j++)
                        {
                            // Here j sits on the first element of each triple, so j / 3 counts
                            // triples: j = 0 gives code first, and j = 3 gives first + 1.
                            var code = first.ogz() + j / 3;
                            var verticalWidth = (NumericObject)group.GetValue()[j];
                            var positionX = (NumericObject)group.GetValue()[++j];
                            var positionY = ((NumericObject)group.GetValue()[++j]).ohb();
                            // If a code is set twice, the later values replace the earlier ones.
                            dictionary[code] = verticalWidth.ohb();
                            dictionary2[code] = new Vector2D(positionX.ohb(), positionY);
                        }
                        continue;
                    }
                    // Start is clamped to at least 0 and end to at most 65535. An end below start
                    // assigns nothing.
                    var start = System.Math.Max(first.ogz(), 0);
                    var end = System.Math.Min(((NumericObject)list.GetValue()[i]).ogz(), (int)System.UInt16.MaxValue);
                    var rangeWidth = (NumericObject)list.GetValue()[++i];
                    var rangeX = (NumericObject)list.GetValue()[++i];
                    var rangeY = ((NumericObject)list.GetValue()[++i]).ohb();
                    for (var k = start; k <= end; k++)
                    {
                        dictionary[k] = rangeWidth.ohb();
                        dictionary2[k] = new Vector2D(rangeX.ohb(), rangeY);
                    }
                }
            }
        }
        return new aeo(extent, dictionary, dictionary2);
    }

    private IndexMap ReadIndexMap(ValueDictionary a)
    {
        // No entry, or an entry that casts to a ComponentTypes value, gives an identity map. A
        // byte sequence gives a table, and anything else throws ReaderException.
        if (!a.TryGetEntry(ComponentTypes.swl, out var entry))
        {
            return new IndexMap();
        }
        if (TypeCastResolver.TryCast(entry, kind, out ComponentTypes _))
        {
            return new IndexMap();
        }
        if (!TypeCastResolver.TryCast(entry, kind, out ByteSequenceValue bytes))
        {
            throw new ReaderException(System.String.Format("Cannot parse (invalid) CIDFont dictionary with CID Table: {0}", a));
        }
        return new IndexMap(LookupExtensions.ApplyTransforms(bytes, fontCatalog, kind));
    }

    /// <summary>
    /// Missing keys and entries of unlisted types give an empty string. A FontCollection is tried
    /// as StringItem, then as TextItem, and throws ReaderException if neither cast succeeds.
    /// </summary>
    private string ReadStringField(ValueDictionary a, ComponentTypes b)
    {
        if (!a.TryGetEntry(b, out var entry))
        {
            return System.String.Empty;
        }
        if (entry is StringItem stringItem)
        {
            return stringItem.GetValue();
        }
        if (entry is TextItem textItem)
        {
            return textItem.GetValue();
        }
        if (!(entry is FontCollection collection))
        {
            return System.String.Empty;
        }
        if (TypeCastResolver.TryCast<StringItem>(collection, kind, out var resolvedString))
        {
            return resolvedString.GetValue();
        }
        if (TypeCastResolver.TryCast<TextItem>(collection, kind, out var resolvedText))
        {
            return resolvedText.GetValue();
        }
        throw new ReaderException(System.String.Format("Cannot parse (invalid) CIDFont dictionary field with Key: {0} from dictionary: {1}", b, a));
    }
}
