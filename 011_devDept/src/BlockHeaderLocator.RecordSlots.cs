internal sealed partial class BlockHeaderLocator
{
    /// <summary>
    /// Builds a chunk slot, binds c into it, then finishes and finalizes it; b is assigned only
    /// after every step.
    /// </summary>
    public static void WriteRecord(FontFile a, ref RecordHandle b, string c)
    {
        RecordHandle d = null;
        BeginHeaderSlot(a, ref d);
        BindEnumValue(c, a, ref d);
        ObjectFactory.Finish(ref d);
        FinalizeRecord(ref d);
        b = d;
    }

    public static void WriteSizedRecord(FontFile a, RecordBlock b, ref RecordHandle c, string d)
    {
        int       e = 0;
        RecordHandle f = null;
        RecordHandle g = null;
        // e starts at zero and is passed by ref; the returned entry's size sets the primary
        // channel allocation below.
        g = ResolveEntry((IResourceProvider)b, ref e);
        BeginSlot(a, ref f);
        ReadNode(d, a, ref f);
        f.Entries.Channel.Primary = ObjectFactory.Allocate(a, 5L, (ulong)g.Details.Size, f);
        ObjectFactory.Finish(ref f);
        FinalizeRecord(ref f);
        // Only char map versions below 15 bump the glyph count: version 14 increments it, 15 does
        // not.
        if ((int)a.CharMap.Version < 15)
        {
            a.VerticalData.GlyphCount++;
        }
        // The record is attached to block b only after it has been finalized.
        AttachRecord(b, f);
        c = f;
    }

    public static void BeginSlot(FontFile a, ref RecordHandle b)
    {
        // The slot index is read from Checksum before the free-slot check and any growth.
        int       num = (int)a.Checksum;
        if (DwgReader.FindFreeSlot(a) < 0)
        {
            DwgReader.GrowRecords(a);
        }
        b = a.Records[num];
        // Magic is incremented once per slot begun.
        a.Magic++;
        b.Kind = SlotKind.Channel;
        b.Entries.Channel = new ChannelData();
        // The channel takes its identifier from the slot's own Checksum.
        b.Entries.Channel.Identifier = b.Checksum;
        b.Entries.Channel.Header        = a;
    }

    /// <summary>
    /// Same steps as BeginSlot, but marks the slot as a chunk and stores the slot's Checksum as the
    /// chunk length.
    /// </summary>
    public static void BeginHeaderSlot(FontFile a, ref RecordHandle b)
    {
        b = new RecordHandle();
        long      num = a.Checksum;
        if (DwgReader.FindFreeSlot(a) < 0)
        {
            DwgReader.GrowRecords(a);
        }
        b = a.Records[num];
        a.Magic++;
        b.Kind                              = SlotKind.Chunk;
        b.Entries.Chunk                         = new ChunkData();
        b.Entries.Chunk.Length = b.Checksum;
        b.Entries.Chunk.Header       = a;
    }
}
