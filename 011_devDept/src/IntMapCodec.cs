/*
 * Holds an int-to-int map that callers read and update in place, and builds one from a ByteBuffer
 * by reading aligned key/value int pairs.
 */
using System.Collections.Generic;

internal sealed class IntMapCodec {
    private Dictionary<int, int> entries;
    public IntMapCodec(Dictionary<int, int> a) {
        entries = a;
    }

    public Dictionary<int, int> Entries() {
        return entries;
    }

    public void SetEntry(int a, int b) {
        entries[a] = b;
    }

    public static IntMapCodec Read(ByteBuffer a) {
        Dictionary<int, int> dictionary = new Dictionary<int, int>();
        int num;
        // A zero key ends the list, so 0 is never stored as a key, and a repeated key keeps its
        // last value.
        while ((num = a.ReadAlignedInt()) != 0)
        {
            dictionary[num] = a.ReadAlignedInt();
        }

        return new IntMapCodec(dictionary);
    }
}
