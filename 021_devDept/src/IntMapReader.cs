/*
 * Wraps an int-to-int dictionary without copying it. ReadFrom fills one from ReadCount values
 * taken as key and value pairs until it reads a zero key. As a result, 0 cannot be a key, and a
 * repeated key keeps its last value.
 */
using System.Collections.Generic;

internal sealed class IntMapReader
{
    // map table
    private Dictionary<int, int> entries;
    #region Constructors

    public IntMapReader(Dictionary<int, int> map)
    {
        entries = map;
    }

    public Dictionary<int, int> GetEntries()
    {
        return entries;
    }

    public void SetEntry(int key, int value)
    {
        entries[key] = value;
    }

    public static IntMapReader ReadFrom(ByteBuffer buffer)
    {
        Dictionary<int, int> map = new Dictionary<int, int>();
        while (true)
        {
            int key = buffer.ReadCount();
            if (key == 0)
            {
                break;
            }
            else
            {
                map[key] = buffer.ReadCount();
            }
        }
        return new IntMapReader(map);
    }
    #endregion
}
