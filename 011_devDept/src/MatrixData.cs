internal sealed class MatrixData
{
    private global::System.Collections.Generic.IList<double> values;
    public MatrixData(int header, int componentCount, int bits, global::System.Collections.Generic.IList<global::System.Collections.Generic.IList<int>> highParts, global::System.Collections.Generic.IList<global::System.Collections.Generic.IList<int>> lowParts, global::System.Collections.Generic.IList<global::System.Collections.Generic.IList<int>> quantized, SegmentEndpoints endpoints, global::System.Collections.Generic.IList<double> data)
    {
        values = data;
    }
    public global::System.Collections.Generic.IList<double> GetValues()
    {
        return values;
    }

    /// <summary>
    /// Decodes two coordinate components from block. bits == 0 means 32-bit patterns split into
    /// high and low lists. bits &gt; 0 means values quantized to that many bits, dequantized with
    /// the endpoints read first.
    /// </summary>
    public static MatrixData Read(ParameterBlock block)
    {
        int bits;
        global::System.Collections.Generic.IList<double> result;
        int pairIndex, valueIndex, quantizedIndex;
        ByteBuffer buffer = block.GetSource();
        int componentCount;
        global::System.Collections.Generic.IList<global::System.Collections.Generic.IList<int>> quantized;
        SegmentEndpoints endpoints;
        global::System.Collections.Generic.IList<global::System.Collections.Generic.IList<int>> combined;
        int component;
        global::System.Collections.Generic.IList<int> highPart;
        int quantizedComponent;
        global::System.Collections.Generic.IList<global::System.Collections.Generic.IList<int>> highParts, lowParts;
        global::System.Collections.Generic.IList<int> lowPart, merged, firstMerged;
        global::System.Collections.Generic.IList<double> firstValues;
        int header = buffer.ReadAlignedInt();
        componentCount = buffer.ReadAlignedByte();
        bits = buffer.ReadAlignedByte();
        highParts = new global::System.Collections.Generic.List<global::System.Collections.Generic.IList<int>>();
        lowParts = new global::System.Collections.Generic.List<global::System.Collections.Generic.IList<int>>();
        combined = new global::System.Collections.Generic.List<global::System.Collections.Generic.IList<int>>();
        quantized = new global::System.Collections.Generic.List<global::System.Collections.Generic.IList<int>>();
        endpoints = null;
        result = new global::System.Collections.Generic.List<double>();
        switch (bits)
        {
            case 0:
            for (component = 0; component < componentCount; component++)
            {
                highPart = IndexReader.ReadMappedIndices(block, (ElementKind)8);
                lowPart = IndexReader.ReadMappedIndices(block, (ElementKind)8);
                merged = new global::System.Collections.Generic.List<int>();
                for (pairIndex = 0; pairIndex < highPart.Count; pairIndex++)
                {
                    // lowPart fills bits 0..22 and highPart starts at bit 23. The parts are ORed,
                    // so a lowPart wider than 23 bits would spill into highPart's bits. Example:
                    // 127 << 23 | 0 = 0x3F800000, the IEEE 754 single-precision pattern of 1.0.
                    merged.Add(highPart[pairIndex] << 23 | lowPart[pairIndex]);
                }
                highParts.Add(highPart);
                lowParts.Add(lowPart);
                combined.Add(merged);
            }
            // Only the first two components are kept, interleaved as first, second, first, second,
            // and so on. componentCount must be at least 2, and each second list must be at least
            // as long as the first. Further components are still read so the block position moves
            // past them.
            firstMerged = combined[0];
            global::System.Collections.Generic.IList<int> secondMerged = combined[1];
            for (valueIndex = 0; valueIndex < firstMerged.Count; valueIndex++)
            {
                result.Add(Codec.ReinterpretFloat(firstMerged[valueIndex]));
                result.Add(Codec.ReinterpretFloat(secondMerged[valueIndex]));
            }
            break;
            case > 0:
            // The block is read as a sequential stream, so endpoints must come before the
            // quantized lists.
            endpoints = SegmentEndpoints.CreateFromSource(block, componentCount);
            for (quantizedComponent = 0; quantizedComponent < componentCount; quantizedComponent++)
            {
                quantized.Add(IndexReader.ReadMaskedIndices(block, (ElementKind)0));
            }
            firstValues = Codec.Dequantize(quantized[0], endpoints.GetFirstCoords(), bits);
            global::System.Collections.Generic.IList<double> secondValues = Codec.Dequantize(quantized[1], endpoints.GetSecondCoords(), bits);
            for (quantizedIndex = 0; quantizedIndex < firstValues.Count; quantizedIndex++)
            {
                result.Add(firstValues[quantizedIndex]);
                result.Add(secondValues[quantizedIndex]);
            }
            // Reads and discards a trailing field so the buffer ends up positioned after this
            // record.
            buffer.ReadAlignedUInt();
            break;
            default:
            // Any other bits value is rejected, with the value included in the message.
            throw new global::System.ArgumentException(StringResources.GetString(923153380) + bits.ToString());
        }
        return new MatrixData(header, componentCount, bits, highParts, lowParts, quantized, endpoints, result);
    }
}
