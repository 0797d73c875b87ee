/*
 * Builds a read-only header from a ValueDictionary, reading a revision, an optional size, a
 * required primary key, an optional secondary key, a filtered list of string-valued items and an
 * optional tag. All reading and validation happen once in the constructor, and the accessors
 * afterwards only return the stored results. A null dictionary is rejected with
 * ArgumentNullException before any entry is read.
 */
using System;
using System.Collections.Generic;

internal sealed class HeaderInfo
{
    private readonly int revision;
    private readonly long? sizeBytes;
    private readonly NodeKey primary;
    private readonly NodeKey? secondary;
    private readonly IReadOnlyList<IValueProvider<string>> items;
    private readonly Expression2 tag;

    internal HeaderInfo(ValueDictionary values)
    {
        if (values == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984729384));
        }

        revision = ComponentRegistry.GetInt32(values, ComponentTypes.Revision);
        sizeBytes = ComponentRegistry.GetNullableInt64(values, ComponentTypes.Size);

        FontCollection primaryEntry;
        // The primary entry is mandatory: if it is missing or not a FontCollection, construction
        // fails with a ReaderException whose message includes the dictionary.
        if (!values.TryGetEntryAs<FontCollection>(ComponentTypes.Primary, out primaryEntry))
        {
            throw new ReaderException(string.Format(ResourceStrings.GetString(984729565), values));
        }
        primary = primaryEntry.GetValue();

        FontCollection secondaryEntry;
        // The secondary entry is optional; when it is absent or of another type, the field stays
        // null.
        if (values.TryGetEntryAs<FontCollection>(ComponentTypes.Secondary, out secondaryEntry))
        {
            secondary = secondaryEntry.GetValue();
        }

        ReadOnlyCommandList commands;
        if (values.TryGetEntryAs<ReadOnlyCommandList>(ComponentTypes.Items, out commands))
        {
            // Capacity is preset to the full command count, but entries that are neither
            // StringItem nor TextItem are skipped silently, so the final list may be shorter.
            List<IValueProvider<string>> list = new List<IValueProvider<string>>(commands.GetValue().Count);
            foreach (Expression2 expression in commands.GetValue())
            {
                StringItem stringItem = expression as StringItem;
                if (stringItem != null)
                {
                    list.Add((IValueProvider<string>)stringItem);
                }
                else
                {
                    TextItem textItem = expression as TextItem;
                    if (textItem != null)
                    {
                        list.Add((IValueProvider<string>)textItem);
                    }
                }
            }
            items = list;
        }
        else
        {
            // With no items entry, a shared empty list is used so Items() never returns null.
            items = EmptyCollections<IValueProvider<string>>.Empty();
        }

        Expression2 tagEntry;
        // Tag stays null when the dictionary has no tag entry.
        if (values.TryGetEntry(ComponentTypes.Tag, out tagEntry))
        {
            tag = tagEntry;
        }
    }

    public int Revision()
    {
        return revision;
    }

    public long? SizeBytes()
    {
        return sizeBytes;
    }

    public NodeKey Primary()
    {
        return primary;
    }

    public NodeKey? Secondary()
    {
        return secondary;
    }

    public IReadOnlyList<IValueProvider<string>> Items()
    {
        return items;
    }

    [Display]
    public Expression2 Tag
    {
        get
        {
            return tag;
        }
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984729571), Revision(), Primary());
    }
}
