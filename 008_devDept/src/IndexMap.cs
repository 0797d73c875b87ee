/*
 * Translates an index in one of two ways: unchanged when built with no arguments, or through a
 * table decoded from big-endian byte pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class IndexMap
{
    private readonly System.Boolean isIdentity;

    private readonly int[] map;

    public IndexMap()
    {
        isIdentity = true;
        map = null;
    }

    public IndexMap(System.Collections.Generic.IReadOnlyList<System.Byte> a)
    {
        var count = a.Count / 2;
        map = new int[count];
        var position = 0;
        for (var i = 0; i < count; i++)
        {
            // The high byte comes first, so the pair 0x01, 0x2C gives 300. A trailing odd byte is
            // dropped by the halved count.
            var entry = a[position] << 8 | a[position + 1];
            map[i] = entry;
            position += 2;
        }
    }

    public System.Nullable<System.Int32> Lookup(System.Int32 a)
    {
        if (isIdentity)
        {
            return a;
        }
        // An index outside the table gives 0 instead of throwing.
        if (a >= map.Length || a < 0)
        {
            return 0;
        }
        return map[a];
    }
}
