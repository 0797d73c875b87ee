/// <summary>
/// Holds a compiler, an item provider and a canvas for reading map entries. GetName returns the
/// value under Key329 when ByteSequenceMerger.irt resolves one with the compiler, and Key499
/// otherwise. ReadRectangle requires a Key211 entry and throws DataFormatException when it is
/// missing. An array value gives a RotatedRectangle from its first four items as doubles, and any
/// other value gives an all-zero rectangle.
/// </summary>
internal sealed class QuadFormatReader : ICursorFactory
{
    private readonly IItemProvider _items;
    private readonly Canvas2 _canvas;
    private readonly IBlobCompiler _compiler;

    public QuadFormatReader(IBlobCompiler compiler, IItemProvider items, Canvas2 canvas)
    {
        _items = items;
        _canvas = canvas;
        _compiler = compiler;
    }

    private InternedString GetName(PropertyMap map)
    {
        InternedString name;
        if (ByteSequenceMerger.irt<InternedString>(map, InternedString.Key329, _compiler, out name))
        {
            return name;
        }
        return InternedString.Key499;
    }

    private static RotatedRectangle ReadRectangle(PropertyMap map)
    {
        Expression2 value;
        if (!map.TryGet(InternedString.Key211, out value))
        {
            throw new DataFormatException(string.Format(StringTable.lha(873967780), map));
        }

        ReadOnlyCommandList array = value as ReadOnlyCommandList;
        if (array != null)
        {
            return new RotatedRectangle(
                ItemExtensions.GetItemAt(array, 0).ToDouble(),
                ItemExtensions.GetItemAt(array, 1).ToDouble(),
                ItemExtensions.GetItemAt(array, 2).ToDouble(),
                ItemExtensions.GetItemAt(array, 3).ToDouble());
        }
        return new RotatedRectangle(0, 0, 0, 0);
    }
}
