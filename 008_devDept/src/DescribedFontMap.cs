/*
 * Builds a font code map that layers the given (position, sequence-or-name) items over an existing
 * map. Every item is added first, then each code of the source map is copied only when no item
 * uses its position. The title is a resource prefix followed by the source map's title.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class DescribedFontMap : FontMap
{
    private readonly String name = ResourceStrings.GetString(984680122);

    public DescribedFontMap(FontMap fontSource, IReadOnlyList<(Int32 Position, String SequenceOrName)> fontEncodingItems)
    {
        if (fontSource == null)
            throw new ArgumentNullException(nameof(fontSource));

        if (fontEncodingItems == null)
            throw new ArgumentNullException(nameof(fontEncodingItems));

        name = ResourceStrings.GetString(984680266) + fontSource.GetTitle();
        foreach (var fontEncodingItem in fontEncodingItems)
        {
            Add(fontEncodingItem.Position, fontEncodingItem.SequenceOrName);
        }

        foreach (var entry in fontSource.GetCodeToNameMap())
        {
            if (fontEncodingItems.All(item => item.Position != entry.Key))
                Add(entry.Key, entry.Value);
        }
    }

    public override String GetTitle() => name;
}
