/*
 * Decodes a count-prefixed list of integers from a ParameterBlock's byte buffer. The list is in
 * one of four encodings: raw ints, packed residuals, delta blocks, or a high/low split whose two
 * halves are themselves encoded lists read recursively from the same buffer. The public readers
 * pass the decoded list through ChannelDecoder.ApplyPrediction for the given ElementKind, and the
 * masked reader then keeps only the low 16 bits. Reads consume the buffer strictly in order, so
 * nested lists must follow their header fields exactly.
 */
using System;
using System.Collections.Generic;

internal sealed class IndexReader {
    public IndexReader() {
    }

    private static IList<int> ReadIndices(ParameterBlock block) {
        IList<int> result;
        int word;
        ByteBuffer buffer = block.GetSource();
        int encoding;
        byte[] bits, bytes;
        int index;
        // A count of zero or less yields an empty list without reading an encoding byte.
        int count = buffer.ReadAlignedInt();
        if (count <= 0) {
            return new List<int>();
        }
        encoding = buffer.ReadAlignedByte();
        if (encoding != 0 && encoding != 1 && encoding != 3 && encoding != 4) {
            throw new ArgumentException(StringResources.Resolve(923153916) + encoding.ToString());
        }
        IList<int> residuals;
        int position, bitCount, shift;
        IList<int> high;
        int wordCount;
        CodingBlockSet blocks;
        BitBlock bitBlock;
        if (encoding == 4) {
            shift = buffer.ReadAlignedByte();
            if (shift == 0) {
                // A zero shift means no split, and the next list in the stream is the whole
                // result.
                return ReadIndices(block);
            }
            int offset = buffer.ReadAlignedInt();
            int totalBits = buffer.ReadAlignedByte();
            high = ReadIndices(block);
            IList<int> low = ReadIndices(block);
            // Extra low entries are ignored, and only high.Count values are rebuilt.
            if (low.Count < high.Count) {
                throw new ArgumentException("Index list length mismatch: " + low.Count.ToString() + " / " + high.Count.ToString());
            }
            result = new List<int>();
            for (index = 0; index < high.Count; index++) {
                // Example: totalBits 16, shift 4, high 3, low 5 and offset 10 give (5 | 3 << 12) +
                // 10 = 12303.
                result.Add((low[index] | high[index] << (totalBits - shift)) + offset);
            }
            return result;
        }
        if (encoding == 0) {
            result = new List<int>();
            // The prefix is a byte size, so 12 bytes read three ints, and count is not compared on
            // this path.
            int length = buffer.ReadAlignedInt() / 4;
            for (position = 0; position < length; position++) {
                result.Add(buffer.ReadAlignedInt());
            }
            return result;
        }
        bitCount = buffer.ReadAlignedInt();
        if (bitCount < 0) {
            throw new ArgumentException("Invalid bit count: " + bitCount.ToString());
        }
        // Rounds up to whole 32-bit words: 1 bit gives 1 word, 32 gives 1, 33 gives 2 and 0 gives
        // 0.
        wordCount = (int)(bitCount / 32d + 0.99);
        List<byte> bitList = new List<byte>();
        for (word = 0; word < wordCount; word++) {
            bytes = buffer.ReadAlignedBytes(4);
            // Each word lands in little-endian byte order whatever order the buffer reads in.
            if (buffer.GetByteOrder() == ByteBuffer.ByteOrder.BigEndian) {
                bitList.Add(bytes[3]);
                bitList.Add(bytes[2]);
                bitList.Add(bytes[1]);
                bitList.Add(bytes[0]);
            } else {
                bitList.Add(bytes[0]);
                bitList.Add(bytes[1]);
                bitList.Add(bytes[2]);
                bitList.Add(bytes[3]);
            }
        }
        bits = bitList.ToArray();
        blocks = null;
        residuals = null;
        if (encoding == 3) {
            blocks = CodingBlockSet.ReadFromBits(block);
            residuals = ReadIndices(block);
            // With no packed bits and a residual list that is already count long, the residuals
            // are the result.
            if (bitCount == 0 && residuals.Count == count) {
                return residuals;
            }
        }
        bitBlock = new BitBlock(bits, new int?(bitCount), new int?(count), default(int?), blocks, residuals);
        result = new List<int>();
        switch (encoding) {
            case 1:
                result = ResidualDecoder.ReadPackedValues(bitBlock);
                break;
            case 3:
                result = DeltaDecoder.Decode(bitBlock);
                break;
        }
        // Both decoders must produce exactly count values.
        if (result.Count != count) {
            throw new ArgumentException(StringResources.Resolve(923153883) + result.Count.ToString() + StringResources.Resolve(923172826) + count.ToString());
        }
        return result;
    }

    public static IList<int> ReadMappedIndices(ParameterBlock block, ElementKind kind) {
        return ChannelDecoder.ApplyPrediction(ReadIndices(block), kind);
    }

    public static IList<int> ReadMaskedIndices(ParameterBlock block, ElementKind kind) {
        IList<int> values = ChannelDecoder.ApplyPrediction(ReadIndices(block), kind);
        for (int index = 0; index < values.Count; index++) {
            // Example: 70000 becomes 4464, and -1 becomes 65535.
            values[index] = values[index] & 65535;
        }
        return values;
    }
}
