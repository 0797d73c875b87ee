/*
 * Holds the read-only data of a list-box form field: entries, labels, selected indices, a style
 * flag set and a maximum item count. The constructor passes the name, the style (cast to uint),
 * media, display order and bounds to NamedItemBase and keeps the rest. The accessors only return
 * what was stored.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;

internal sealed class ListBoxFormField : NamedItemBase
{
    private readonly cdv style;

    private readonly IReadOnlyList<TagInfo2> entries;
    private readonly IReadOnlyList<string> labels;
    private readonly IReadOnlyList<int> selections;
    private readonly int maxItems;
    /// <summary>
    /// Entries and labels are required and throw ArgumentNullException when null. Selections may be
    /// null and is stored as given, which is why Selections carries AllowNull.
    /// </summary>
    public ListBoxFormField(PropertyMap properties, string name, cdv style, MediaInfo media, IReadOnlyList<TagInfo2> entries, IReadOnlyList<string> labels, IReadOnlyList<int> selections, int? maxItems, int? displayOrder, RotatedRectangle? bounds) :
        base(properties, name, (uint) style, FormFieldKind.ListBox, media, displayOrder, bounds) {
        this.style = style;

        if (entries == null) {
            throw new ArgumentNullException(StringTable.lha(873906191));
        }

        if (labels == null) {
            throw new ArgumentNullException(StringTable.lha(873906298));
        }

        this.entries = entries;
        this.labels = labels;
        this.selections = selections;
        // A missing maxItems becomes 0, e.g. null gives 0 and 5 gives 5.
        this.maxItems = maxItems.GetValueOrDefault();
    }

    public cdv GetStyle()
    {
        return this.style;
    }

    [NonLocalized]
    public IReadOnlyList<TagInfo2> Entries
    {
        get { return this.entries; }
    }

    [NonLocalized]
    public IReadOnlyList<string> Labels
    {
        get { return this.labels; }
    }

    [AllowNull]
    public IReadOnlyList<int> Selections {
        get {
            return this.selections;
        }
    }

    public int GetMaxItems() {
        return this.maxItems;
    }

    /// <summary>
    /// True whenever MultiSelect is set, even alongside other flags.
    /// </summary>
    public bool IsCompactStyle() {
        return (this.GetStyle() & cdv.MultiSelect) == cdv.MultiSelect;
    }
}
