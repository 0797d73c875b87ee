/// <summary>
/// Holds a list-box form field: its typed flags, option items, their labels, optional per-item data
/// and a column count. The shared field data goes to FormFieldBase with the ListBox kind.
/// </summary>
internal sealed class ListBoxControl : FormFieldBase
{
    private readonly FieldFlags style;

    private readonly System.Collections.Generic.IReadOnlyList<OptionItem> items;

    private readonly System.Collections.Generic.IReadOnlyList<string> itemLabels;

    private readonly System.Collections.Generic.IReadOnlyList<int> itemData;

    private readonly int columns;

    /// <summary>
    /// The flags are passed to the base as a raw uint and are also kept typed for GetStyle.
    /// </summary>
    public ListBoxControl(PdfDictionary dictionary, string name, FieldFlags flags, ValueInfo value, System.Collections.Generic.IReadOnlyList<OptionItem> items, System.Collections.Generic.IReadOnlyList<string> labels, System.Collections.Generic.IReadOnlyList<int> data, int? columnCount, int? page, PdfRectangle? glyph) : base(dictionary, name, (uint)flags, FormFieldKind.ListBox, value, page, glyph)
    {
        style = flags;
        // Items and labels are required and throw ArgumentNullException when null; the data list
        // may be null.
        this.items = items ?? throw new System.ArgumentNullException(StringTable.GetString(-908863507));
        itemLabels = labels ?? throw new System.ArgumentNullException(StringTable.GetString(-908863520));
        itemData = data;
        // A missing column count becomes 0.
        columns = columnCount.GetValueOrDefault();
    }

    public FieldFlags GetStyle()
    {
        return style;
    }

    [NonLocalized]
    public System.Collections.Generic.IReadOnlyList<OptionItem> Items
    {
        get
        {
            return items;
        }
    }

    [NonLocalized]
    public System.Collections.Generic.IReadOnlyList<string> ItemLabels
    {
        get
        {
            return itemLabels;
        }
    }

    [DebugHidden]
    public System.Collections.Generic.IReadOnlyList<int> ItemData
    {
        get
        {
            return itemData;
        }
    }

    public int GetColumns()
    {
        return columns;
    }

    /// <summary>
    /// True whenever MultiSelect is set, even alongside other flags.
    /// </summary>
    public bool IsMultiColumn()
    {
        // Only the MultiSelect flag is tested; the column count plays no part.
        return (GetStyle() & FieldFlags.MultiSelect) == FieldFlags.MultiSelect;
    }
}
