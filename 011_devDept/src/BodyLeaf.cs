using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

internal sealed class BodyLeaf
{
    private IList<double> values;

    public BodyLeaf(int version, int componentCount, int compressionLevel, IList<IList<int>> highWords, IList<IList<int>> lowWords, ValueSet ranges, IList<int> xCodes, IList<int> yCodes, IList<int> zCodes, IList<int> extraCodes, IList<IList<int>> combinedWords, long trailer, IList<double> values)
    {
        // Only the decoded coordinates are kept; every other argument is dropped.
        this.values = values;
    }

    public IList<double> GetValues()
    {
        return values;
    }

    public static BodyLeaf Read(ParameterBlock block)
    {
        ByteBuffer buffer = block.GetSource();
        int version = buffer.ReadAlignedInt();
        int componentCount = buffer.ReadAlignedByte();
        int compressionLevel = buffer.ReadAlignedByte();
        IList<IList<int>> highWords = new List<IList<int>>();
        IList<IList<int>> lowWords = new List<IList<int>>();
        IList<IList<int>> combinedWords = new List<IList<int>>();
        ValueSet ranges = null;
        IList<int> xCodes = new List<int>();
        IList<int> yCodes = new List<int>();
        IList<int> zCodes = new List<int>();
        IList<int> extraCodes = new List<int>();
        IList<double> coordinates = new List<double>();
        int index;
        if (compressionLevel == 0)
        {
            int component = 0;
            while (component < componentCount)
            {
                IList<int> high = IndexReader.ReadMappedIndices(block, ElementKind.Default);
                IList<int> low = IndexReader.ReadMappedIndices(block, ElementKind.Default);
                IList<int> combined = new List<int>();
                int word = 0;
                while (word < high.Count)
                {
                    // low must stay below 2^23 or its bits overlap high's: high 3 and low 5 give
                    // 25165824 + 5 = 25165829. high and low must have equal counts.
                    combined.Add((high[word] << 23) | low[word]);
                    word++;
                }

                highWords.Add(high);
                lowWords.Add(low);
                combinedWords.Add(combined);
                component++;
            }

            // At least three components are required or indexing throws; the point count follows
            // the x list, so y and z must be at least as long.
            IList<int> xWords = combinedWords[0];
            IList<int> yWords = combinedWords[1];
            IList<int> zWords = combinedWords[2];
            int point = 0;
            while (point < xWords.Count)
            {
                coordinates.Add(Codec.ReinterpretFloat(xWords[point]));
                coordinates.Add(Codec.ReinterpretFloat(yWords[point]));
                coordinates.Add(Codec.ReinterpretFloat(zWords[point]));
                point++;
            }
        }
        else
        {
            if (compressionLevel <= 0)
            {
                throw new ArgumentException("VsVortexData.DecodeWithCompressionLevel - unsupported compression: " + compressionLevel.ToString());
            }

            ranges = ValueSet.Read(block);
            // The four code lists are read in stream order; the extra codes must be read to
            // advance past them even though no coordinate uses them.
            xCodes = IndexReader.ReadMappedIndices(block, ElementKind.Default);
            yCodes = IndexReader.ReadMappedIndices(block, ElementKind.Default);
            zCodes = IndexReader.ReadMappedIndices(block, ElementKind.Default);
            extraCodes = IndexReader.ReadMappedIndices(block, ElementKind.Default);
            IList<double> xValues = Codec.Dequantize(xCodes, ranges.GetFirstCoords(), compressionLevel);
            IList<double> yValues = Codec.Dequantize(yCodes, ranges.GetSecondCoords(), compressionLevel);
            IList<double> zValues = Codec.Dequantize(zCodes, ranges.GetThirdCoords(), compressionLevel);
            index = 0;
            while (index < xValues.Count)
            {
                coordinates.Add(xValues[index]);
                coordinates.Add(yValues[index]);
                coordinates.Add(zValues[index]);
                index++;
            }
        }

        // The trailer is read in both branches so that the stream position ends after the record.
        long trailer = buffer.ReadAlignedUInt();
        return new BodyLeaf(version, componentCount, compressionLevel, highWords, lowWords, ranges, xCodes, yCodes, zCodes, extraCodes, combinedWords, trailer, coordinates);
    }
}
