/*
 * Parses a shape record from a ParameterBlock: a MeshRange, a version that must be 1, and a 64-bit
 * header. When the header's top bit is set, a counted list of entries follows, each made of an
 * identifier, a code byte, index lists and an int trailer. Fields are read in sequence, so
 * reordering the calls changes which data each field gets. GetBaseData returns the parsed
 * MeshRange.
 */
using System.Collections.Generic;
using devDept.Geometry;
using System;
using System.Collections;

internal sealed class SymbolicShape
{
    private MeshRange baseData;
    /// <summary>
    /// Used for records without entries: count is -1 and every list is null.
    /// </summary>
    public SymbolicShape(MeshRange data, int version, long header) : this(data, version, header, -1, (Identifier[])null, (int[])null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (int[])null)
    {
    }
    public SymbolicShape(MeshRange data, int version, long header, int count, Identifier[] identifiers, int[] codes, IList<IList<int>> fIndices, IList<IList<int>> fIndicesA, IList<IList<int>> fIndicesB, IList<IList<int>> otherIndices, IList<IList<int>> otherIndicesA, IList<IList<int>> otherIndicesB, int[] tails)
    {
        baseData = data;
    }
    public MeshRange GetBaseData()
    {
        return baseData;
    }
    public static SymbolicShape Read(ParameterBlock block, bool option)
    {
        string label;
        int i;
        ByteBuffer buffer = block.GetSource();
        int count;
        int[] codes;
        int version;
        ulong header;
        int j;
        MeshRange range = MeshRange.ReadRecord(block, option);
        version = buffer.ReadAlignedShort();
        if (version != 1)
        {
            // Any other version ends the read with an ArgumentException that names the version
            // read.
            throw new ArgumentException(StringResources.GetString(923153188) + version.ToString());
        }
        header = (ulong)buffer.ReadAlignedLongLow();
        // When bit 63 of the header is clear, no entries follow and the record ends here.
        if ((header & 9223372036854775808uL) == 0L)
        {
            return new SymbolicShape(range, version, (long)header);
        }
        // The checked cast throws OverflowException for counts above int.MaxValue instead of
        // wrapping to a negative value.
        count = checked((int)buffer.ReadAlignedUInt());
        List<Identifier> identifiers = new List<Identifier>();
        List<int> codeList = new List<int>();
        List<IList<int>> fIndices = new List<IList<int>>();
        List<IList<int>> fIndicesA = new List<IList<int>>();
        List<IList<int>> fIndicesB = new List<IList<int>>();
        List<IList<int>> otherIndices = new List<IList<int>>();
        List<IList<int>> otherIndicesA = new List<IList<int>>();
        List<IList<int>> otherIndicesB = new List<IList<int>>();
        List<int> tails = new List<int>();
        for (i = 0; i < count; i++)
        {
            identifiers.Add(Identifier.Read(block));
            int code = buffer.ReadAlignedByte();
            codeList.Add(code);
            // Codec turns each code byte into a repeat count and a label. For each repeat, the
            // label decides which lists follow, and they are read in the order main, A, B.
            int repeat = Codec.GetValue(code);
            for (j = 0; j < repeat; j++)
            {
                label = Codec.GetLabel(code);
                // Labels starting with 'F' fill the F lists; one such label adds both an A and a B
                // list, another adds only B.
                if (label[0] == 'F')
                {
                    fIndices.Add(IndexReader.ReadMaskedIndices(block, ElementKind.Index));
                    if (label.Equals(StringResources.GetString(923152832)))
                    {
                        fIndicesA.Add(IndexReader.ReadMaskedIndices(block, ElementKind.Index));
                    }
                    if (label.Equals(StringResources.GetString(923152822)) || label.Equals(StringResources.GetString(923152832)))
                    {
                        fIndicesB.Add(IndexReader.ReadMaskedIndices(block, ElementKind.Index));
                    }
                }
                else
                {
                    otherIndices.Add(IndexReader.ReadMaskedIndices(block, ElementKind.Index));
                    // Four labels add an A list and two of them also add a B list, so one repeat
                    // reads one to three lists.
                    if (label.Equals(StringResources.GetString(923152812)) || label.Equals(StringResources.GetString(923152802)) || label.Equals(StringResources.GetString(923152792)) || label.Equals(StringResources.GetString(923152782)))
                    {
                        otherIndicesA.Add(IndexReader.ReadMaskedIndices(block, ElementKind.Index));
                    }
                    if (label.Equals(StringResources.GetString(923152792)) || label.Equals(StringResources.GetString(923152782)))
                    {
                        otherIndicesB.Add(IndexReader.ReadMaskedIndices(block, ElementKind.Index));
                    }
                }
            }
            tails.Add(buffer.ReadAlignedInt());
        }
        // Lists from all entries are appended to shared lists in read order, so positions there do
        // not match entry indices once repeats or optional lists vary.
        codes = codeList.ToArray();
        return new SymbolicShape(range, version, (long)header, count, identifiers.ToArray(), codes, fIndices, fIndicesA, fIndicesB, otherIndices, otherIndicesA, otherIndicesB, tails.ToArray());
    }
}
