/*
 * Reads a fixed set of typed entries out of a PropertyMap once, in the constructor, and exposes
 * them through getters. Extent is required, and its absence raises a ParseException that includes
 * the map's text. Length, Origin, Entries and Payload are optional and are left null or empty when
 * missing.
 */
using System.Diagnostics.CodeAnalysis;

sealed class DocumentInfo
{
    private readonly int version;
    private readonly long? length;
    private readonly PageKey extent;
    private readonly PageKey? optionalExtent;
    private readonly System.Collections.Generic.IReadOnlyList<IValueProvider<string>> entries;
    private readonly Expression2 payload;

    internal DocumentInfo(PropertyMap fontMatrix)
    {
        if (fontMatrix == null)
        {
            throw new System.ArgumentNullException(StringTable.GetString(873920359));
        }

        version = ItemLookupExtensions.GetInt(fontMatrix, InternedString.Version);
        length = ItemLookupExtensions.GetNullableLong(fontMatrix, InternedString.Length);
        if (!fontMatrix.TryGetAs(InternedString.Extent, out KeyWrapper matrix))
        {
            throw new ParseException(string.Format(StringTable.GetString(873920338), fontMatrix));
        }
        extent = matrix.GetValue();
        if (fontMatrix.TryGetAs(InternedString.Origin, out KeyWrapper origin))
        {
            optionalExtent = origin.GetValue();
        }

        // Only EncodedText and ByteStringValue items are kept. Any other item type is dropped
        // without error, so the result can be shorter than the source list.
        if (fontMatrix.TryGetAs(InternedString.Entries, out ReadOnlyCommandList fontBBox))
        {
            var result = new System.Collections.Generic.List<IValueProvider<string>>(fontBBox.GetValue().Count);
            foreach (Expression2 boundingBoxEntry in fontBBox.GetValue())
            {
                if (boundingBoxEntry is EncodedText text)
                {
                    result.Add(text);
                }
                else if (boundingBoxEntry is ByteStringValue indirectReference)
                {
                    result.Add(indirectReference);
                }
            }
            entries = result;
        }
        else
        {
            // When Entries is absent, the field holds an empty list rather than null, so callers
            // can enumerate GetEntries without a null check.
            entries = EmptyArray<IValueProvider<string>>.Get();
        }
        // Payload stays null when the key is missing, which is why the property carries AllowNull.
        if (fontMatrix.TryGet(InternedString.Payload, out Expression2 supplementEntry))
        {
            payload = supplementEntry;
        }
    }

    public int GetVersion()
    {
        return version;
    }

    public long? GetLength()
    {
        return length;
    }

    public PageKey GetExtent()
    {
        return extent;
    }

    public PageKey? GetOptionalExtent()
    {
        return optionalExtent;
    }

    public System.Collections.Generic.IReadOnlyList<IValueProvider<string>> GetEntries()
    {
        return entries;
    }

    [AllowNullAttribute]
    public Expression2 Payload
    {
        get
        {
            return payload;
        }
    }

    public override string ToString()
    {
        return string.Format(StringTable.GetString(873920428), GetVersion(), GetExtent());
    }
}
