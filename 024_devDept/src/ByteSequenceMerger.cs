/*
 * Extension helpers over PropertyMap and CachedValue. TryGetAs returns a typed expression,
 * following a KeyWrapper through Finder when the stored entry is not already of type T. Both
 * ReconstructRows overloads rebuild a byte list by running the cached bytes through the transform
 * chain the provider builds from the value's dictionary.
 */
using System.Collections.Generic;


internal static class ByteSequenceMerger
{
    internal static bool TryGetAs<T>(this PropertyMap map, InternedString key, IBlobCompiler compiler, out T value) where T : Expression2
    {
        value = default(T);
        if (map.TryGet(key, out Expression2 entry) && entry is T result)
        {
            value = result;
            return true;
        }
        // A missing key, or an entry that is neither T nor a KeyWrapper, gives null here, so the
        // method returns false with value left at default.
        KeyWrapper wrapper = entry as KeyWrapper;
        return wrapper != null && Finder.TryResolve(wrapper, compiler, out value);
    }

    public static IReadOnlyList<byte> ReconstructRows(this CachedValue source, IItemProvider2 provider)
    {
        IReadOnlyList<IDataTransform> transforms = provider.GetItems(source.GetDictionary());
        IReadOnlyList<byte> bytes = source.GetValue();
        // Each transform receives the previous one's output plus its own position in the chain;
        // with no transforms the stored bytes come back unchanged.
        for (int i = 0; i < transforms.Count; i++)
        {
            bytes = transforms[i].Transform(bytes, source.GetDictionary(), i);
        }
        return bytes;
    }

    internal static IReadOnlyList<byte> ReconstructRows(this CachedValue source, IItemProvider provider, IBlobCompiler compiler)
    {
        IReadOnlyList<IDataTransform> transforms = provider.GetItems(source.GetDictionary(), compiler);
        IReadOnlyList<byte> bytes = source.GetValue();
        for (int i = 0; i < transforms.Count; i++)
        {
            bytes = transforms[i].Transform(bytes, source.GetDictionary(), i);
        }
        return bytes;
    }
}
