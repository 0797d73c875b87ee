/*
 * Stores a vector of doubles and uses its entries as per-index weights for pairwise work on series
 * taken from a Geometry2. For two indices it extracts the series at each index's offset and pairs
 * each series with this vector's value at that index. It then hands both to a DimensionTag, either
 * to score them (ComputeCorrelation, summarised over a mesh by ComputeStatistics) or to integrate
 * them through Solver. Other members read, write, copy or reorder entries through the inherited
 * indexed accessors. Solver must be set before any ApplyTransform call, and only the constructors
 * that take a DimensionTag set it.
 */
using System;

internal sealed class BoundedWork : IDoubleVector
{
    public DimensionTag Solver;
    /// <summary>
    /// Series length for the second ApplyTransform; correlation always uses
    /// DimensionTag.DefaultSampleCount, and the first ApplyTransform uses 3.
    /// </summary>
    public uint Mode = DimensionTag.DefaultSampleCount;

    public BoundedWork() { }
    public BoundedWork(uint dimension)
    {
        // Sizes the vector to dimension with every entry 0.0.
        ClearAt(dimension);
    }

    public BoundedWork(IDoubleVector x, DimensionTag metric)
    {
        CopyState(x);
        this.Solver = metric;
    }
    public BoundedWork(IDoubleVector x)
    {
        CopyState(x);
    }

    public BoundedWork(DimensionTag metric)
    {
        this.Solver = metric;
    }

    public bool IsUnset()
    {
        return false;
    }

    public bool ClearAt(uint dimension)
    {
        return ResizeFill(dimension, 0.0);
    }
    public BoundedWork Slice2(uint start, uint end)
    {
        return new BoundedWork(Slice(start, end));
    }
    public void CopyValueTo(uint index, Sample dWritable)
    {
        double d = this[index];
        dWritable.Assign(d);
    }

    public void SetValue(uint index, double val)
    {
        double d = val;
        SetAt(index, d);
    }

    public void SetValue(uint index, BoundedWork _dSource, uint sourceIndex)
    {
        double d = _dSource[sourceIndex];
        SetValue(index, d);
    }

    public void FillSelection(UIntVector indices, double val)
    {
        // Walks the offsets of indices, not positions in this vector; the value stored at each
        // offset is the target index that receives val. The loop stops only on equality, so the
        // end offset must be reachable by counting up from the base offset.
        for (uint i = indices.GetBaseOffset(); i != indices.GetEndOffset(); i++)
        {
            uint targetIndex = indices.GetValueAt(i);
            SetValue(targetIndex, val);
        }
    }

    public override bool Add(double val)
    {
        double d = val;
        return base.Add(d);
    }

    public bool IsEqualTo(BoundedWork v)
    {
        if (!VectorKernels.AppendCopy(v, this))
        {
            return false;
        }
        return true;
    }

    public void Normalize(double mul)
    {
        Last();
    }

    public bool IsPositiveAt(uint index)
    {
        return this[index] > 0.0;
    }

    /// <summary>
    /// Walks min(src length, dst length) positions in step from each start index. Only source
    /// values above 0 are written, so zero or negative entries leave dst's entry as it was.
    /// </summary>
    public void CopyFrom(IDoubleVector src, BoundedWork dst)
    {
        uint length = Math.Min(src.GetLength(), dst.GetLength());
        uint dstIndex = dst.GetStartIndex();
        uint srcIndex = src.GetStartIndex();
        uint position = 0u;
        while (position < length)
        {
            if (src.GetAt(srcIndex) > 0.0)
            {
                dst.SetAt(dstIndex, src.GetAt(srcIndex));
            }
            position++;
            srcIndex++;
            dstIndex++;
        }
    }

    public double ComputeCorrelation(Geometry2 _d, uint i1, uint i2, bool bSigned)
    {
        // Both series start at the offset _d gives for each index, so i1 and i2 pick the two
        // series and also their weights from this vector.
        double[] a = ArrayOps.ExtractSeries(_d.ToOffset(i1), _d, DimensionTag.DefaultSampleCount);
        double[] b = ArrayOps.ExtractSeries(_d.ToOffset(i2), _d, DimensionTag.DefaultSampleCount);
        double w = this[i1];
        double w2 = this[i2];
        return DimensionTag.EvaluateWithBounds(a, b, w, w2, bSigned);
    }

    public double ComputeCorrelation(double[] l1, double[] l2, double w1, double w2, bool bSigned)
    {
        return DimensionTag.EvaluateWithBounds(l1, l2, w1, w2, bSigned);
    }

    public void ApplyTransform(Geometry2 _d, uint i1, uint i2, double tValue, bool signed, uint first, uint second, Geometry2 _dMin, BoundedWork _dWTMin)
    {
        double w = this[i1];
        double w2 = this[i2];
        // Unlike the overload below, the series here are three values long, and nothing is
        // returned.
        Solver.IntegrateSamples(ArrayOps.ExtractSeries(_d.ToOffset(i1), _d, 3u), ArrayOps.ExtractSeries(_d.ToOffset(i2), _d, 3u), w, w2, tValue, signed, first, second, _dMin, _dWTMin);
    }

    public bool ApplyTransform(Geometry2 _d, uint i1, uint i2, double time, double[] lineEvalPoint, Sample t)
    {
        Sample first = new Sample();
        Sample second = new Sample();
        double value = 0.0;
        CopyValueTo(i1, first);
        CopyValueTo(i2, second);
        // The weights pass through Sample copies and are cast back to double; value is stored into
        // t even when TryIntegrate returns false.
        bool result = Solver.TryIntegrate(ArrayOps.ExtractSeries(_d.ToOffset(i1), _d, Mode), ArrayOps.ExtractSeries(_d.ToOffset(i2), _d, Mode), (double)first, (double)second, time, lineEvalPoint, ref value);
        t.Assign(value);
        return result;
    }

    public bool TryMergeRule(double[] lineEvalPoint, uint ix1, uint ix2, uint ix3, uint ix4, Sample ls)
    {
        // Both merge variants differ only in the Sample routine they call. The four indexed values
        // are first copied into fresh Sample objects, in argument order.
        Sample s1 = new Sample();
        Sample s2 = new Sample();
        Sample s3 = new Sample();
        Sample s4 = new Sample();
        CopyValueTo(ix1, s1);
        CopyValueTo(ix2, s2);
        CopyValueTo(ix3, s3);
        CopyValueTo(ix4, s4);
        return Sample.Merge(lineEvalPoint, s1, s2, s3, s4, ls);
    }

    public bool TryMergeAlternate(double[] lineEvalPoint, uint ix1, uint ix2, uint ix3, uint ix4, Sample ls)
    {
        Sample s1 = new Sample();
        Sample s2 = new Sample();
        Sample s3 = new Sample();
        Sample s4 = new Sample();
        CopyValueTo(ix1, s1);
        CopyValueTo(ix2, s2);
        CopyValueTo(ix3, s3);
        CopyValueTo(ix4, s4);
        return Sample.MergeAlternate(lineEvalPoint, s1, s2, s3, s4, ls);
    }

    public void AssignFromSelection(UIntVector indices, uint endpoints)
    {
        // Walks indices and this vector in step: slot counts from 0, while sourceIndex starts at
        // this vector's start index. An entry equal to uint.MaxValue, or equal to its own slot,
        // copies nothing; any other entry receives the value at sourceIndex. For indices [0,
        // MaxValue, 1], only slot 2 writes, copying the value at start+2 into position 1.
        uint ub = indices.GetBaseOffset();
        uint sourceIndex = GetStartIndex();
        uint slot = 0u;
        if (!IsEmpty())
        {
            while (ub < indices.GetEndOffset())
            {
                uint target = indices.GetValueAt(ub);
                if (target != uint.MaxValue && target != slot)
                {
                    uint _ix = indices.GetValueAt(ub);
                    SetAt(_ix, GetAt(sourceIndex));
                }
                ub++;
                sourceIndex++;
                slot++;
            }
            // After the moves, the vector is resized through ResizeFill to endpoints entries with
            // fill 0.0; an empty vector skips both the moves and this step.
            ClearAt(endpoints);
        }
    }

    public void ComputeStatistics(Geometry2 _d, PixelGrid mesh, ref double min, ref double avg, ref double max, bool bSigned)
    {
        // min and max start at opposite extremes so the first row replaces both. With zero rows
        // they stay there and avg becomes 0/0, which is NaN.
        min = double.MaxValue;
        max = double.MinValue;
        avg = 0.0;
        uint rowCount = mesh.GetHeight();
        for (uint row = 0u; row < rowCount; row++)
        {
            // Each row adds one score, comparing the mesh elements in columns 0 and 1 of that row.
            uint firstIndex = mesh.ElementIndex(0u, row);
            uint secondIndex = mesh.ElementIndex(1u, row);
            double correlation = ComputeCorrelation(_d, firstIndex, secondIndex, bSigned);
            min = Math.Min(min, correlation);
            max = Math.Max(max, correlation);
            avg += correlation;
        }
        avg /= (double)rowCount;
    }
}
