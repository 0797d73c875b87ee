/*
 * Reads a list of integer indices from an entity snapshot's buffer, choosing the layout from a
 * type byte. The layouts are plain 32-bit values, a base-and-mask form built from two nested
 * lists, or bit-packed words handed to a block decoder or an arithmetic decoder. Nested lists are
 * read by recursive calls on the same buffer, so their order in the stream is the order of the
 * calls. The public entry points pass the result through SequenceDecoder.ApplyPredictor.
 */
using System;
using System.Collections.Generic;

internal sealed class IndexReader {
    public IndexReader() {
    }


    private static IList<int> ReadIndices(EntitySnapshot bi) {
        ByteBuffer buffer = bi.GetSource();
        int i;
        // A count of zero or less ends the record here, before any type byte, and yields an empty
        // list.
        int count = buffer.ReadCount();
        if (count <= 0) {
            return new List<int>();
        }

        int compressionType;
        IList<int> data;
        compressionType = buffer.ReadByteValue();
        // Only types 0, 1, 3 and 4 are accepted; any other type throws with the type appended to
        // the message.
        if (compressionType != 0 && compressionType != 1 && compressionType != 3 && compressionType != 4) {
            throw new ArgumentException(StringResolver.Lookup(966225311) + compressionType);
        } else if (compressionType == 4) {
            int matchSize = buffer.ReadByteValue();

            // no matching
            if (matchSize == 0)
                return ReadIndices(bi);

            int matchBase = buffer.ReadCount();

            int bitOffset = buffer.ReadByteValue();

            // values is read before masks. The result length comes from values, so masks must be
            // at least as long.
            IList<int> values = ReadIndices(bi);
            IList<int> masks = ReadIndices(bi);

            data = new List<int>();
            for (i = 0; i < values.Count; i++) {
                // Shift binds more loosely than subtraction, so values[i] is shifted by bitOffset
                // - matchSize. Example: values 3, masks 5, bitOffset 8, matchSize 4 and matchBase
                // 100 give (5 | 48) + 100 = 153.
                data.Add(((masks[i] | (values[i] << bitOffset - matchSize)) + matchBase));
            }

            return data;
        } else if (compressionType == 0) {

            data = new List<int>();
            // The stored size is in bytes, so dividing by 4 gives the number of ints; the count
            // read earlier is not compared here.
            int dataCount = buffer.ReadCount() / 4;
            for (i = 0; i < dataCount; i++) {
                data.Add(buffer.ReadCount());
            }
            return data;
        }


        int bitSize = buffer.ReadCount();

        // Rounds bitSize up to whole 32-bit words: 32 gives 1.99 and so 1, 33 gives 2.02 and so 2,
        // and 0 gives 0. Any nonzero remainder is at least 1/32, so adding 0.99 always reaches the
        // next whole number.
        int compIntLength = (int)(bitSize / 32d + 0.99);
        if (compIntLength > 0) {
            buffer.EnsureAvailable(compIntLength * sizeof(int));
        }
        byte[] compData = new byte[compIntLength * sizeof(int)];
        for (i = 0; i < compIntLength; i++) {
            byte[] bytes = buffer.ReadByteArray(4);
            // On a little-endian host each 4-byte group is stored in reverse order; otherwise it
            // is copied as read.
            if (buffer.GetEndianness() == ByteBuffer.Endianness.Little) {
                compData[i * sizeof(int)] = bytes[3];
                compData[i * sizeof(int) + 1] = bytes[2];
                compData[i * sizeof(int) + 2] = bytes[1];
                compData[i * sizeof(int) + 3] = bytes[0];
            } else {
                compData[i * sizeof(int)] = bytes[0];
                compData[i * sizeof(int) + 1] = bytes[1];
                compData[i * sizeof(int) + 2] = bytes[2];
                compData[i * sizeof(int) + 3] = bytes[3];
            }
        }
        EntityGroupReader cbits = null;
        IList<int> audata = null;
        // Type 3 carries group data and a nested index list after the packed words. When there are
        // no packed bits and the nested list already has count entries, that list is returned as
        // the result.
        if (compressionType == 3) {
            cbits = EntityGroupReader.ReadGroups(bi);
            audata = ReadIndices(bi);
            if (bitSize == 0 && audata.Count == count) {
                return audata;
            }
        }

        BitStreamReader comphabu = new BitStreamReader(compData, bitSize, count, null, cbits, audata);
        data = new List<int>();
        switch (compressionType) {
            case 1:
                data = IntegerListDecoder.DecodeBlockValues(comphabu);
                break;
            case 3:
                data = ArithmeticDecoder.DecodeSymbols(comphabu);
                break;
        }

        // Both decoders must produce exactly count values; otherwise an exception reports both
        // counts.
        if (data.Count != count) {
            throw new ArgumentException(StringResolver.Lookup(966225264) + data.Count + StringResolver.Lookup(966179966) + count);
        }
        return data;
    }

    public static IList<int> ReadMappedIndices(EntitySnapshot bi, ElementKind2 remap) {
        return SequenceDecoder.ApplyPredictor(ReadIndices(bi), remap);
    }

    /// <summary>
    /// Same as ReadMappedIndices, then keeps only the low 16 bits of each value: 70000 becomes 4464
    /// and -1 becomes 65535. The list returned by ApplyPredictor is changed in place.
    /// </summary>
    public static IList<int> ReadMasked16Indices(EntitySnapshot bi, ElementKind2 remap) {
        IList<int> data = SequenceDecoder.ApplyPredictor(ReadIndices(bi), remap);

        for (int i = 0; i < data.Count; i++) {
            data[i] = data[i] & 0xFFFF;
        }
        return data;
    }
}
