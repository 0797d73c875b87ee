/*
 * Helpers that read typed entries from a ValueDictionary and decode byte sequences. TryGetTable
 * returns an entry stored directly as T, and otherwise lets a FontCollection entry be converted by
 * TypeCastResolver. Both ApplyTransforms overloads get a decoder list for the value's dictionary
 * and chain the decoders in order.
 */
using System.Collections.Generic;

internal static class LookupExtensions
{
    internal static bool TryGetTable<T>(this ValueDictionary dictionary, ComponentTypes key, ComponentKind kind, out T value) where T : Expression2
    {
        value = default(T);
        Expression2 entry;
        if (dictionary.TryGetEntry(key, out entry) && entry is T typed)
        {
            value = typed;
            return true;
        }

        // Any entry other than a T or a FontCollection ends in false, with value left at its
        // default.
        var collection = entry as FontCollection;
        return collection != null && TypeCastResolver.TryCast<T>(collection, kind, out value);
    }

    public static IReadOnlyList<byte> ApplyTransforms(this ByteSequenceValue value, IListProvider provider)
    {
        IReadOnlyList<IDecoder> decoders = provider.FindItems(value.GetDictionary());
        IReadOnlyList<byte> bytes = value.GetValue();
        // Each decoder gets the previous decoder's output and its own position i, and with no
        // decoders the raw bytes are returned.
        for (var i = 0; i < decoders.Count; i++)
        {
            bytes = decoders[i].Decode(bytes, value.GetDictionary(), i);
        }
        return bytes;
    }

    internal static IReadOnlyList<byte> ApplyTransforms(this ByteSequenceValue value, IFontCatalog catalog, ComponentKind kind)
    {
        IReadOnlyList<IDecoder> decoders = catalog.GetDecoders(value.GetDictionary(), kind);
        IReadOnlyList<byte> bytes = value.GetValue();
        for (var i = 0; i < decoders.Count; i++)
        {
            bytes = decoders[i].Decode(bytes, value.GetDictionary(), i);
        }
        return bytes;
    }
}
