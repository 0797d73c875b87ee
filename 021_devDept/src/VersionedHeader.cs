/*
 * Reads a small header whose first 4-byte count becomes the version; only that count is stored.
 */
using System;

internal sealed class VersionedHeader : RecordBase {
    private int version;
    public VersionedHeader(int bXCount, int iPitch, long iSliceColor) {
        version = bXCount;
    }

    public int GetVersion() {
        return version;
    }


    public static VersionedHeader ReadHeader(EntitySnapshot bi) {
        ByteBuffer buffer = bi.GetSource();
        int iXCount = buffer.ReadCount();
        int iPitch = -1;

        // Snapshots with a scale of 9.0 or higher carry an extra 16-bit field that must equal 1,
        // followed by two bytes that are skipped.
        if (bi.GetScale() >= 9.0) {
            iPitch = buffer.ReadUShortCount();
            if (iPitch != 1) {
                throw new ArgumentException(StringResolver.Lookup(966225575) + iPitch);
            }
            buffer.ReadByteArray(2);
        }

        // Read as unsigned 32-bit, so the stream advances four bytes.
        long texSlice = buffer.ReadUInt32();
        return new VersionedHeader(iXCount, iPitch, texSlice);
    }
}
