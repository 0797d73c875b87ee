/*
 * Parses a block record from a ParameterBlock and serves its data through Indices, Weights, Values
 * and Scales. Read consumes the source buffer in a fixed order and builds the instance, filling
 * one of dataSet and subset depending on the header. Each accessor reads from dataSet when it is
 * present and from subset otherwise. The constructor keeps only the indices and whichever of the
 * two sources was read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal sealed class MatrixBlock
{

    private IList<int> indices;
    private MeshDataSet dataSet;
    private IndexedGeometrySubset subset;

    public MatrixBlock(int version, int mode, int layout, int encoding, QuadrupleInt header, IList<int> indices, MeshDataSet dataSet, IndexedGeometrySubset subset)
    {
        this.indices = indices;
        this.dataSet = dataSet;
        this.subset = subset;
    }

    public IList<int> Indices()
    {
        return indices;
    }

    public IList<double> Weights()
    {
        // Read sets exactly one of dataSet and subset, so this subset branch runs for Read's
        // instances only when the header's first value was non-zero.
        if (dataSet != null)
        {
            return dataSet.GetOffsets();
        }

        return subset.GetFilteredVertices();
    }

    public IList<double> Values()
    {
        if (dataSet != null)
        {
            return dataSet.GetValues();
        }

        return subset.GetFilteredCoordinates();
    }

    public IList<float> Scales()
    {
        if (dataSet != null)
        {
            return dataSet.GetSinglePoints();
        }

        return subset.GetFilteredTextureCoords();
    }

    public static MatrixBlock Read(ParameterBlock block)
    {
        ByteBuffer buffer = block.GetSource();
        int mode;
        int layout;
        int encoding;
        QuadrupleInt header;
        MeshDataSet dataSet;
        IndexedGeometrySubset subset;
        // The buffer holds a short version, then mode, layout and encoding bytes, each allowed 0
        // to 3, then the header and the indices. A value out of range throws ArgumentException
        // with the value appended.
        int version = buffer.ReadAlignedShort();
        mode = buffer.ReadAlignedByte();
        if (mode < 0 || mode > 3)
        {
            throw new ArgumentException(StringResources.GetString(923152772) + mode.ToString());
        }

        layout = buffer.ReadAlignedByte();
        if (layout < 0 || layout > 3)
        {
            throw new ArgumentException(StringResources.GetString(923152735) + layout.ToString());
        }

        encoding = buffer.ReadAlignedByte();
        if (encoding < 0 || encoding > 3)
        {
            throw new ArgumentException(StringResources.GetString(923152686) + encoding.ToString());
        }

        header = QuadrupleInt.ReadFrom(block);
        IList<int> indices = IndexReader.ReadMappedIndices(block, ElementKind.Index);
        dataSet = null;
        subset = null;
        // A first header value of 0 selects the data-set form; any other value selects the indexed
        // subset.
        if (header.GetFirstValue() == 0)
        {
            dataSet = MeshDataSet.Read(block, layout, encoding, mode);
        }
        else
        {
            subset = IndexedGeometrySubset.Create(block, layout, encoding, mode);
        }

        return new MatrixBlock(version, mode, layout, encoding, header, indices, dataSet, subset);
    }
}
