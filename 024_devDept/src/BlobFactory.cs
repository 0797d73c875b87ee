/*
 * Compresses raw bytes with a ZlibFilter and wraps the result in a CachedValue whose dictionary
 * records the compressed and original sizes and names FlateDecode as the filter. CreateBlob calls
 * DecodeBytes first and then builds that dictionary around the compressed bytes. The list
 * overloads only copy their input to an array and forward to the array versions.
 */
using System.Linq;

static class BlobFactory
{
    public static byte[] DecodeBytes(System.Collections.Generic.IReadOnlyList<byte> readBytes)
    {
        return DecodeBytes(readBytes.ToArray());
    }

    public static byte[] DecodeBytes(byte[] readBytes)
    {
        using var fromStream = new System.IO.MemoryStream(readBytes);
        var replacementFontMatch = new PropertyMap(new System.Collections.Generic.Dictionary<InternedString, Expression2>());
        var type1Operator = new ZlibFilter();
        // The filter gets a new, empty PropertyMap and a zero final argument. The using
        // declaration disposes the memory stream when the method returns.
        var decoded = type1Operator.Deflate(fromStream, replacementFontMatch, 0);
        return decoded;
    }
    public static CachedValue CreateBlob(System.Collections.Generic.IReadOnlyList<byte> eexecBytes)
    {
        return CreateBlob(eexecBytes.ToArray());
    }

    public static CachedValue CreateBlob(byte[] eexecBytes)
    {
        byte[] csBytes = DecodeBytes(eexecBytes);
        var dictValues = new System.Collections.Generic.Dictionary<InternedString, Expression2>();
        // Length1 is the size of the compressed output and Length2 the size of the input. For 1000
        // input bytes that compress to 300, Length1 is 300 and Length2 is 1000.
        dictValues.Add(InternedString.Length1, new NumericObject(csBytes.Length));
        dictValues.Add(InternedString.Length2, new NumericObject(eexecBytes.Length));
        dictValues.Add(InternedString.Filter, new ReadOnlyCommandList(new InternedString[] { InternedString.FlateDecode }));
        var dict = new PropertyMap(dictValues);
        return new CachedValue(dict, csBytes);
    }
}
