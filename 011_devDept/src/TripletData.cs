using System.Collections.Generic;

internal sealed class TripletData {
    private IList<double> values;
    public TripletData(int header, int channelCount, TriangleVertices vertices, IList<IList<int>> highParts, IList<IList<int>> lowParts, IList<IList<int>> combined, long trailer, IList<double> values) {
        this.values = values;
    }
    public IList<double> GetValues() {
        return values;
    }
    public static TripletData ReadMatrixData(ParameterBlock block) {
        ByteBuffer buffer = block.GetSource();
        int header = buffer.ReadAlignedInt();
        int channelCount = buffer.ReadAlignedByte();
        TriangleVertices vertices = TriangleVertices.Create(block);
        IList<IList<int>> highParts = new List<IList<int>>();
        IList<IList<int>> lowParts = new List<IList<int>>();
        IList<IList<int>> combined = new List<IList<int>>();
        IList<double> values = new List<double>();
        int bits = vertices.GetCount();
        if (bits == 0) {
            for (int channel = 0; channel < channelCount; channel++) {
                IList<int> high = IndexReader.ReadMappedIndices(block, ElementKind.Value);
                IList<int> low = IndexReader.ReadMappedIndices(block, ElementKind.Value);
                IList<int> merged = new List<int>();
                for (int i = 0; i < high.Count; i++) {
                    // high fills the bits from 23 upward and low the 23 bits below, so a low value
                    // wider than 23 bits would overlap high's bits. The high and low lists must
                    // have equal length, or low[i] throws.
                    merged.Add(high[i] << 23 | low[i]);
                }
                highParts.Add(high);
                lowParts.Add(low);
                combined.Add(merged);
            }
            // Channels 0, 1 and 2 are used as x, y and z, so fewer than three channels throws
            // here. Values are interleaved as x, y, z per point.
            IList<int> xs = combined[0];
            IList<int> ys = combined[1];
            IList<int> zs = combined[2];
            for (int i = 0; i < xs.Count; i++) {
                values.Add(Codec.ReinterpretFloat(xs[i]));
                values.Add(Codec.ReinterpretFloat(ys[i]));
                values.Add(Codec.ReinterpretFloat(zs[i]));
            }
        } else if (bits > 0) {
            combined.Add(IndexReader.ReadMappedIndices(block, ElementKind.Value));
            combined.Add(IndexReader.ReadMappedIndices(block, ElementKind.Value));
            combined.Add(IndexReader.ReadMappedIndices(block, ElementKind.Value));
            IList<double> xs = Codec.Dequantize(combined[0], vertices.GetFirstCoords(), bits);
            IList<double> ys = Codec.Dequantize(combined[1], vertices.GetSecondCoords(), bits);
            IList<double> zs = Codec.Dequantize(combined[2], vertices.GetThirdCoords(), bits);
            for (int i = 0; i < xs.Count; i++) {
                values.Add(xs[i]);
                values.Add(ys[i]);
                values.Add(zs[i]);
            }
        } else {
            // A negative bit count is rejected.
            throw new System.ArgumentException(StringResources.GetString(923153380) + bits.ToString());
        }
        // The trailer follows the coordinates, so this read must stay last.
        long trailer = buffer.ReadAlignedUInt();
        return new TripletData(header, channelCount, vertices, highParts, lowParts, combined, trailer, values);
    }
}
