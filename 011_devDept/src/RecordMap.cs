/// <summary>
/// Reads a versioned table that maps integer keys to IntMapCodec entries from a ParameterBlock's
/// buffer, then answers lookups by key.
/// </summary>
sealed class RecordMap
{
    System.Collections.Generic.Dictionary<int, IntMapCodec> ids;
    public RecordMap(int a, System.Collections.Generic.Dictionary<int, IntMapCodec> b)
    {
        ids = b;
    }
    /// <summary>
    /// Returns null for an absent key instead of throwing.
    /// </summary>
    public IntMapCodec get(int x)
    {
        if (ids.ContainsKey(x))
            return ids[x];
        return null;
    }
    public static RecordMap Read(ParameterBlock h)
    {
        ByteBuffer buffer = h.GetSource();
        System.ArgumentException ex;

        System.Collections.Generic.Dictionary<int, IntMapCodec> ids = new System.Collections.Generic.Dictionary<int, IntMapCodec>();

        int nVersion = buffer.ReadAlignedShort();
        // Only version 1 is accepted. Any other value throws ArgumentException with the version
        // appended to the message.
        if (nVersion != 1)
        {
            ex = new System.ArgumentException(StringResources.GetString(923153188) + nVersion.ToString());
            throw (ex);
        }
        else
        {
            int count = buffer.ReadAlignedInt();
            // A count of zero or less yields an empty map. A repeated key keeps whichever entry
            // was read last.
            for (int i = 0; i < count; i++)
            {
                int inx = buffer.ReadAlignedInt();
                ids[inx] = IntMapCodec.Read(buffer);
            }
        }
        return new RecordMap(nVersion, ids);
    }
}
