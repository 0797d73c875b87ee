/// <summary>
/// Reads entries from a ValueDictionary using a component kind. GetComponentType resolves the tga
/// entry through LookupExtensions.TryGetTable, and ReadBoundingBox builds a PdfRectangle from the
/// first four elements of the tbl entry.
/// </summary>
internal sealed class TableMetricsReader : IConverter3
{
    private readonly IFontCatalog catalog;
    private readonly TableContext context;
    private readonly ComponentKind kind;

    public TableMetricsReader(ComponentKind kind, IFontCatalog catalog, TableContext context)
    {
        this.catalog = catalog;
        this.context = context;
        this.kind = kind;
    }

    private ComponentTypes GetComponentType(ValueDictionary dictionary)
    {
        ComponentTypes value;
        if (LookupExtensions.TryGetTable<ComponentTypes>(dictionary, ComponentTypes.tga, kind, out value))
        {
            return value;
        }
        // A missing or unconvertible tga entry falls back to tmn.
        return ComponentTypes.tmn;
    }

    private static PdfRectangle ReadBoundingBox(ValueDictionary dictionary)
    {
        Expression2 entry;
        if (!dictionary.TryGetEntry(ComponentTypes.tbl, out entry))
        {
            // A dictionary without a tbl entry throws, with the dictionary formatted into the
            // message.
            throw new DateRangeException(string.Format(ResourceStrings.GetString(984646813), dictionary));
        }

        var list = entry as ReadOnlyCommandList;
        if (list != null)
        {
            return new PdfRectangle(ArrayReader.skz(list, 0).ohb(), ArrayReader.skz(list, 1).ohb(), ArrayReader.skz(list, 2).ohb(), ArrayReader.skz(list, 3).ohb());
        }
        // An entry that is present but not a ReadOnlyCommandList gives an all-zero rectangle
        // instead of throwing.
        return new PdfRectangle((short)0, (short)0, (short)0, (short)0);
    }
}
