/*
 * Supplies per-character lower and upper bound values to the TileQuery base by finding a matching
 * Document entry for each character. The data provider turns a character into a code, the index
 * mapper turns that code into a position, and that position selects the entry in the secondary
 * list. The entry's fee or discount is then returned. Characters without a mapped position fall
 * back to fixed values instead.
 */
using System.Collections.Generic;

internal sealed class AdvanceMetricsProvider : TileQuery
{
    private readonly IReadOnlyList<QueryContext> PrimaryItems;
    private readonly IReadOnlyList<Document> SecondaryItems;
    private readonly IndexMapper CoordinateMap;

    public AdvanceMetricsProvider(
        QueryContext context,
        Document document,
        DataProvider provider,
        ResolverRegistry<RequestKey, CoordinateResolver> registry,
        IReadOnlyList<QueryContext> primaryItems,
        IReadOnlyList<Document> secondaryItems,
        IndexMapper coordinateMap) : base(context, document, provider, registry, null)
    {
        PrimaryItems = primaryItems;
        SecondaryItems = secondaryItems;
        CoordinateMap = coordinateMap;
    }

    public IReadOnlyList<QueryContext> GetPrimaryItems() => PrimaryItems;

    public IReadOnlyList<Document> GetSecondaryItems() => SecondaryItems;

    public IndexMapper GetCoordinateMap() => CoordinateMap;

    protected override decimal ReadLowerBound(string character)
    {
        Document entry;
        // With no entry, the lower bound is 1000 and the upper bound (below) is 0, so an unmapped
        // character gets a lower value above its upper one.
        if (!TryGetEntry(character, out entry))
        {
            return 1000m;
        }

        return entry.GetFee();
    }

    protected override decimal ReadUpperBound(string character)
    {
        Document entry;
        if (!TryGetEntry(character, out entry))
        {
            return 0m;
        }

        return entry.GetDiscount();
    }

    private bool TryGetEntry(string character, out Document entry)
    {
        entry = null;
        int code = GetProvider().GetCode(character);
        int index = GetCoordinateMap().IndexOf(code);
        // A result of -1 is the only miss that is checked. Any other result is used directly as a
        // position in the secondary list, so the map and that list must share one ordering.
        if (index == -1)
        {
            return false;
        }

        entry = GetSecondaryItems()[index];
        return true;
    }
}
