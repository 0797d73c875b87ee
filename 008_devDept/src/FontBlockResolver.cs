internal sealed class FontBlockResolver : cvo
{
    private readonly qh source;
    private readonly BlockData resolved;
    public FontBlockResolver(qh provider)
    {
        source = provider;
        resolved = CreateBlockData(provider?.jnl());
    }
    [System.Runtime.CompilerServices.SpecialName]
    public BlockData Resolved()
    {
        return resolved;
    }
    /// <summary>
    /// A lower-cased font name picks a bold flag and weight, falling back to non-bold weight 500. A
    /// null query yields a block built from null instead.
    /// </summary>
    private static BlockData CreateBlockData(TileQuery query)
    {
        FontBlockResolver.SourceHolder holder;
        holder.Query = query;
        if (holder.Query == null)
        {
            return BlockData.adnd(null);
        }
        string name = holder.Query.GetName()?.ToLowerInvariant();
        if (name == ResourceStrings.GetString(984731780))
        {
            return CreateBlock(false, 300, ref holder);
        }
        if (name == ResourceStrings.GetString(984647900))
        {
            return CreateBlock(true, 600, ref holder);
        }
        if (name == ResourceStrings.GetString(984731997))
        {
            return CreateBlock(true, 700, ref holder);
        }
        if (name == ResourceStrings.GetString(984647885))
        {
            return CreateBlock(true, 900, ref holder);
        }
        return CreateBlock(false, 500, ref holder);
    }
    public Catalog GetSettings()
    {
        return source.jnm();
    }
    public System.Nullable<PdfRectangle> FindValue(string key)
    {
        return source.jnn(key);
    }
    /// <summary>
    /// The out region always gets a default box, even on the false path, which means there is no
    /// handler. When there is a handler but no point for the key, the method still returns true and
    /// gives the default box.
    /// </summary>
    public bool TryGetRegion(int index, out PdfRectangle region)
    {
        region = new PdfRectangle((short)0, (short)0, (short)500, (short)0);
        TileQuery query = GetQuery();
        if (query.GetHandler() == null)
        {
            return false;
        }
        string key = FormatKey(index);
        System.Nullable<PdfRectangle> point = query.QueryPoint(key);
        region = point.HasValue ? point.GetValueOrDefault() : new PdfRectangle((short)0, (short)0, (short)500, (short)0);
        return true;
    }
    public int DefaultLimit()
    {
        return 1000;
    }
    public string FormatKey(int index)
    {
        TileQuery query = GetQuery();
        if (query.GetHandler() != null)
        {
            return query.GetHandler().__n38814706f5f82908fab13dd1(index);
        }
        return ResourceStrings.GetString(984692743);
    }
    private TileQuery GetQuery()
    {
        return source.jnl();
    }
    /// <summary>
    /// Items start as an empty list, so callers see a non-null list even when the method returns
    /// false.
    /// </summary>
    public bool TryGetItems(int index, out System.Collections.Generic.IReadOnlyList<ContentElement> items)
    {
        items = EmptyCollections<ContentElement>.GetEmpty();
        TileQuery query = GetQuery();
        if (query.GetHandler() == null)
        {
            return false;
        }
        string key = FormatKey(index);
        if (query.TryQuery(key, out items))
        {
            return true;
        }
        return false;
    }
    private static BlockData CreateBlock(bool isBold, int weight, ref FontBlockResolver.SourceHolder holder)
    {
        return new BlockData(null, isBold, weight, holder.Query.GetScale() != decimal.Zero);
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct SourceHolder
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TileQuery Query;
    }
}
