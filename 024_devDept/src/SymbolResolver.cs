/// <summary>
/// Resolves a name to a colour-space kind, either directly or through the Primary value of the
/// repository's stored options; returns false when neither matches.
/// </summary>
internal static class SymbolResolver {
    public static bool TryResolveSymbol(InternedString name, IModelRepository repository, out ColorSpaceKind kind) {
        if (ColorSpaceFamilyLookup.TryGetColorSpace(name, out kind))
            return true;

        ParsedResult result;
        if (!repository.TryGetOptions(name, out result))
            return false;

        if (ColorSpaceFamilyLookup.TryGetColorSpace(result.Primary(), out kind))
            return true;

        return false;
    }
}
