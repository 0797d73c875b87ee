/*
 * Resolves a property map entry to a command list, either directly or, when the entry resolves to
 * an interned name, by looking that name up in the repository and taking the Secondary() of its
 * parsed result.
 */
using System.Runtime.CompilerServices;

internal static class ArrayReferenceResolver
{
    private static bool TryResolveArray(PropertyMap map, IModelRepository repository, IBlobCompiler compiler, out ReadOnlyCommandList array)
    {
        Expression2 value = ItemLookupExtensions.FindItem(map, InternedString.Key97, InternedString.Key112);
        ReadOnlyCommandList resolved;
        InternedString reference;
        if (!Finder.TryResolve<ReadOnlyCommandList>(value, compiler, out resolved) && Finder.TryResolve<InternedString>(value, compiler, out reference) && repository.TryGetOptions(reference, out ParsedResult result))
        {
            resolved = (result.Secondary() as ReadOnlyCommandList);
        }
        array = resolved;
        return array != null;
    }
}
