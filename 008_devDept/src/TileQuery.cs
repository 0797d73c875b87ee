/*
 * Answers content queries for a key by taking lower and upper bounds from the document and passing
 * them to the resolver the registry currently provides. QueryPoint, TryQuery and Query all follow
 * the same steps, which are read bounds, refuse a pending key, get a resolver and resolve, and
 * they differ only in how they return the result. Subclasses can override the bound readers to
 * make the range depend on the key.
 */
using System;
using System.Collections.Generic;

internal class TileQuery {
    private readonly QueryContext context;
    private readonly Document document;
    private readonly DataProvider provider;
    private readonly ResolverRegistry<RequestKey, CoordinateResolver> resolvers;
    private readonly FontMap fontMap;

    internal TileQuery(QueryContext context, Document document, DataProvider provider, ResolverRegistry<RequestKey, CoordinateResolver> resolvers, FontMap fontMap) {
        this.context = context;
        this.document = document;
        this.provider = provider;
        this.resolvers = resolvers;
        this.fontMap = fontMap;
    }

    internal QueryContext GetContext() {
        return context;
    }

    internal Document GetOptions() {
        return document;
    }

    internal DataProvider GetProvider() {
        return provider;
    }

    internal ResolverRegistry<RequestKey, CoordinateResolver> GetResolvers() {
        return resolvers;
    }

    public FontMap GetHandler() {
        return fontMap;
    }

    public Catalog GetCatalog() {
        return GetContext().GetCatalog();
    }

    public string GetName() {
        return GetContext()?.GetName();
    }

    public decimal GetScale() {
        // A null context gives zero rather than an exception.
        return GetContext()?.GetScale() ?? decimal.Zero;
    }

    /// <summary>
    /// Returns the bounding rectangle of the resolved elements. Returns null when no resolver is
    /// available.
    /// </summary>
    public PdfRectangle? QueryPoint(string key) {
        decimal lower = ReadLowerBound(key);
        decimal upper = ReadUpperBound(key);
        // Any pending request key in the registry stops the query with an exception before
        // resolution is attempted.
        if (GetResolvers().TryGetPendingKey(out RequestKey _)) {
            throw new NotImplementedException(ResourceStrings.GetString(984678438));
        }
        CoordinateResolver resolver;
        if (!GetResolvers().TryGetResolver(out resolver))
            return new PdfRectangle?();
        // The decimal bounds are converted to double here, so values beyond double precision are
        // rounded.
        QueryResult result = resolver.Resolve(key, (double)lower, (double)upper);
        PdfRectangle? bounds = ContentElement.ComputeBounds(result.GetElements());
        // When the resolved elements yield no bounds, the method falls back to a rectangle built
        // from the origin, the result's base height and the context bounds' extent.
        if (bounds.HasValue)
            return bounds;
        PdfRectangle contextBounds = GetContext().GetBounds();
        double x = 0.0;
        double y = 0.0;
        double? baseHeight = result.GetBaseHeight();
        // A missing base height becomes 0 through GetValueOrDefault.
        return new PdfRectangle?(new PdfRectangle(x, y, baseHeight.GetValueOrDefault(), contextBounds.GetExtent()));
    }

    /// <summary>
    /// Follows the usual Try pattern: false with null elements when no resolver exists. A pending
    /// key still throws and does not return false.
    /// </summary>
    public bool TryQuery(string key, out IReadOnlyList<ContentElement> elements) {
        decimal lower = ReadLowerBound(key);
        decimal upper = ReadUpperBound(key);
        if (GetResolvers().TryGetPendingKey(out RequestKey _)) {
            throw new NotImplementedException(ResourceStrings.GetString(984678438));
        }
        CoordinateResolver resolver;
        if (!GetResolvers().TryGetResolver(out resolver)) {
            elements = null;
            return false;
        }
        elements = resolver.Resolve(key, (double)lower, (double)upper).GetElements();
        return true;
    }

    /// <summary>
    /// Returns the same list TryQuery would, or null when no resolver is available.
    /// </summary>
    public IReadOnlyList<ContentElement> Query(string key) {
        decimal lower = ReadLowerBound(key);
        decimal upper = ReadUpperBound(key);
        if (GetResolvers().TryGetPendingKey(out RequestKey _))
            throw new NotImplementedException(ResourceStrings.GetString(984678438));
        CoordinateResolver resolver;
        if (!GetResolvers().TryGetResolver(out resolver))
            return null;
        return resolver.Resolve(key, (double)lower, (double)upper).GetElements();
    }

    /// <summary>
    /// The base version ignores the key and uses the document-wide bound. Overrides can give each
    /// key its own range.
    /// </summary>
    protected virtual decimal ReadLowerBound(string key) {
        return GetOptions().GetLowerBound();
    }

    protected virtual decimal ReadUpperBound(string key) {
        return GetOptions().GetUpperBound();
    }
}
