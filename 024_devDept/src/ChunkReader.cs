/*
 * Reads an indexed block of byte chunks from font data. ReadOffsets consumes a 16-bit count, an
 * offset-size byte and count+1 offsets. ReadChunks turns consecutive offset differences into chunk
 * lengths and then reads the chunk bytes one after another from the reader's current position.
 */
using System;

internal static class ChunkReader
{
    public static ReadOnlyByteRowList ReadChunks(FontDataReader reader)
    {
        int[] offsets = ReadOffsets(reader);
        // A zero count returns an empty list built from null, and no offset-size byte is read.
        if (offsets.Length == 0)
        {
            return new ReadOnlyByteRowList(null);
        }

        // The last offset only closes the final chunk, so there is one chunk fewer than offsets.
        int count = offsets.Length - 1;
        byte[][] chunks = new byte[count][];
        for (int i = 0; i < count; i++)
        {
            // Offsets 1, 4 and 9 give chunks of 3 and 5 bytes; only the differences matter,
            // because the bytes are read in sequence rather than by seeking.
            int length = offsets[i + 1] - offsets[i];
            if (length < 0)
            {
                throw new InvalidOperationException(string.Format(StringTable.GetString(873872592), length, i, reader.GetPosition()));
            }

            // A length larger than the unread data is rejected before any bytes are taken.
            if (length > reader.GetRemaining())
            {
                throw new InvalidOperationException(string.Format(StringTable.GetString(873872656), length, reader.GetRemaining()));
            }

            chunks[i] = reader.ReadBytes(length);
        }

        return new ReadOnlyByteRowList(chunks);
    }

    public static int[] ReadOffsets(FontDataReader reader)
    {
        ushort count = reader.ReadUInt16();
        if (count == 0)
        {
            return EmptyArray<int>.Get();
        }

        byte offsetSize = reader.ReadByte();
        // One more offset than the count, since the final entry marks the end of the last chunk.
        int[] offsets = new int[count + 1];
        for (int i = 0; i < offsets.Length; i++)
        {
            offsets[i] = reader.ReadOffset(offsetSize);
        }

        return offsets;
    }
}
