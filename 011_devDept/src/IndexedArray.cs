/*
 * Wraps a ReadOnlyNode as an indexable array, built from a text source's reader or taken from an
 * item whose handle reports an array kind.
 */
using System;

internal sealed class IndexedArray {
    protected ReadOnlyNode array;

    public IndexedArray(TextSource source, bool flag = false) {
        array = new ReadOnlyNode(source.GetReader(), flag);
    }

    public IndexedArray(ItemWrapper item) {
        if (item.GetHandle() != ValueKind.Array) {
            throw new Exception();
        }
        ReadOnlyNode node = item.Inner as ReadOnlyNode;
        array = node;
    }

    public long GetLength() {
        return array.Count();
    }

    public ItemWrapper GetItem(int index) {
        return new ItemWrapper(array.GetAt(index));
    }
}
