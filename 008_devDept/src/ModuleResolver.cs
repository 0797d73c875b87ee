/*
 * Works from a ValueDictionary description to produce a font reader and Symbol lookups, using the
 * injected ShapeFactory, font catalog and component kind. The helpers read entries such as Type,
 * Encoding and Descendants. Missing or unrecognised required data raises InvalidOperationException
 * or DateRangeException. Optional data yields false or (null, false).
 */
using System;
internal sealed class ModuleResolver : IConverter3
{
    private readonly ShapeFactory shapeFactory;
    private readonly IFontCatalog fontCatalog;
    private readonly ComponentKind componentKind;
    private readonly ILogSink logSink;

    public ModuleResolver(ShapeFactory shapeFactory, IFontCatalog fontCatalog, ComponentKind componentKind, ILogSink logSink)
    {
        this.shapeFactory = shapeFactory;
        this.fontCatalog = fontCatalog;
        this.componentKind = componentKind;
        this.logSink = logSink;
    }

    /// <summary>
    /// Only the first list element is considered. An empty list, an absent key, or a first element
    /// that is neither a FontCollection nor a ValueDictionary returns false with descendant left
    /// null.
    /// </summary>
    private static bool TryGetDescendant(ValueDictionary dictionary, out Expression2 descendant)
    {
        descendant = null;
        Expression2 entry;
        if (!dictionary.TryGetEntry(ComponentTypes.Descendants, out entry))
        {
            return false;
        }

        if (entry is FontCollection fonts)
        {
            descendant = fonts;
            return true;
        }

        if (entry is ReadOnlyCommandList list && list.GetValue().Count > 0)
        {
            if (list.GetValue()[0] is FontCollection firstFonts)
            {
                descendant = firstFonts;
            }
            else if (list.GetValue()[0] is ValueDictionary firstDictionary)
            {
                descendant = firstDictionary;
            }
            else
            {
                return false;
            }

            return true;
        }

        return false;
    }

    private IFontDocumentReader CreateReader(ValueDictionary dictionary)
    {
        ComponentTypes type = ComponentRegistry.GetNameEntry(dictionary, ComponentTypes.Type);
        // Comparing with != true treats both a missing Type entry (null) and a non-matching one as
        // failure, so the ShapeFactory is reached only for font-typed dictionaries.
        if (type?.Matches(ComponentTypes.FontType) != true)
        {
            throw new DateRangeException(string.Format(ResourceStrings.GetString(984646295), type));
        }

        return this.shapeFactory.CreateShape(dictionary);
    }

    /// <summary>
    /// Reads the Encoding entry in one of two forms. As a name it is looked up directly in
    /// SymbolCache, and a miss or a null result throws, with isNamed set true. As a byte sequence
    /// it is passed through the catalog transforms and parsed into a Symbol, with isNamed left
    /// false. If the entry has neither form, the method throws.
    /// </summary>
    private Symbol ResolveSymbol(ValueDictionary dictionary, out bool isNamed)
    {
        isNamed = false;
        ComponentTypes name;
        if (LookupExtensions.TryGetTable(dictionary, ComponentTypes.Encoding, this.componentKind, out name))
        {
            Symbol found;
            if (!SymbolCache.TryGetSymbol(name.GetValue(), out found))
            {
                throw new System.InvalidOperationException(
                    ResourceStrings.GetString(984646310) + name.GetValue() + ResourceStrings.GetString(984722594));
            }

            Symbol symbol = found ?? throw new System.InvalidOperationException(
                ResourceStrings.GetString(984646310) + name.GetValue() + ResourceStrings.GetString(984722594));
            isNamed = true;
            return symbol;
        }

        ByteSequenceValue data;
        if (LookupExtensions.TryGetTable(dictionary, ComponentTypes.Encoding, this.componentKind, out data))
        {
            return SymbolCache.GetSymbol(new ByteSequenceReader(LookupExtensions.ApplyTransforms(data, this.fontCatalog, this.componentKind))) ??
                   throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(984646472), dictionary));
        }

        throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(984646415), dictionary));
    }

    /// <summary>
    /// Returns (null, false) when disabled, when there is no Encoding name, or when the reader's
    /// registry and ordering do not match the accepted resource strings. Otherwise it returns a
    /// symbol looked up from registry and ordering.
    /// </summary>
    private static (Symbol, bool) ResolveCollectionSymbol(ValueDictionary dictionary, bool enabled, IFontDocumentReader reader)
    {
        if (!enabled)
        {
            return (null, false);
        }

        ComponentTypes encoding = ComponentRegistry.GetNameEntry(dictionary, ComponentTypes.Encoding);
        if (encoding == (ComponentTypes)null)
        {
            return (null, false);
        }

        bool isKnownCollection = false;
        if (reader != null)
        {
            // isKnownCollection can become true only inside this branch, which requires a non-null
            // reader. That guarantees the later reader.GetName() calls cannot see null.
            CollectionInfo info = reader.GetName();
            // The registry must match case-insensitively, and then the ordering must equal one of
            // four accepted strings; the nested ifs try them in turn and stop at the first match.
            if (string.Equals(info.GetRegistry(), ResourceStrings.GetString(984646624), System.StringComparison.OrdinalIgnoreCase))
            {
                info = reader.GetName();
                bool matches;
                if (!string.Equals(info.GetOrdering(), ResourceStrings.GetString(984646548), System.StringComparison.OrdinalIgnoreCase))
                {
                    info = reader.GetName();
                    if (!string.Equals(info.GetOrdering(), ResourceStrings.GetString(984646542), System.StringComparison.OrdinalIgnoreCase))
                    {
                        info = reader.GetName();
                        if (!string.Equals(info.GetOrdering(), ResourceStrings.GetString(984646531), System.StringComparison.OrdinalIgnoreCase))
                        {
                            info = reader.GetName();
                            matches = string.Equals(info.GetOrdering(), ResourceStrings.GetString(984646582), System.StringComparison.OrdinalIgnoreCase);
                        }
                        else
                        {
                            matches = true;
                        }
                    }
                    else
                    {
                        matches = true;
                    }
                }
                else
                {
                    matches = true;
                }

                isKnownCollection = matches;
            }
        }

        if ((encoding.Matches(ComponentTypes.IdentityHorizontal) || encoding.Matches(ComponentTypes.IdentityVertical)) && !isKnownCollection)
        {
            return (null, false);
        }

        if (!isKnownCollection)
        {
            return (null, false);
        }

        CollectionInfo collection = reader.GetName();
        Symbol known;
        string registry, ordering;
        // A cached symbol for the reader's collection takes precedence as the source of registry
        // and ordering. The reader's own values are used only when the cache has no entry.
        if (SymbolCache.TryGetSymbol(collection.ToString(), out known))
        {
            collection = known.GetCollectionInfo();
            registry = collection.GetRegistry();
            collection = known.GetCollectionInfo();
            ordering = collection.GetOrdering();
        }
        else
        {
            collection = reader.GetName();
            registry = collection.GetRegistry();
            collection = reader.GetName();
            ordering = collection.GetOrdering();
        }

        Symbol result;
        // The final key is registry, a separator, ordering and a suffix joined in that order. If
        // that key is not in the cache, the method throws instead of returning (null, false).
        if (!SymbolCache.TryGetSymbol(registry + ResourceStrings.GetString(984703788) + ordering + ResourceStrings.GetString(984646565), out result))
        {
            throw new DateRangeException(string.Format(ResourceStrings.GetString(984646745), known));
        }

        return (result, true);
    }
}
