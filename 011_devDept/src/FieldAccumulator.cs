/*
 * Keeps one Cell per index, holding Scale, Target and Current values, and fills them by walking
 * PixelGrid rows. Each row holds NBR_BOUNDARIES cell indices, and uint.MaxValue marks an empty
 * slot. Build resets the cells to the geometry's column count, then adds nuv to Scale and
 * MinimumRadius to Target of each referenced cell in rows the tag view accepts.
 * AddSignedBoundaries adds or removes further MinimumRadius amounts in Target.
 * ComputeAdjustedStats resets Current for chosen cells, applies signed grids to Current and
 * reports statistics from GetCurrentRatio. Minimum results never exceed 1.
 */
using System;
using devDept;

#nullable disable

internal sealed class FieldAccumulator
{
    /// <summary>
    /// This is the only state; every method reads or grows it.
    /// </summary>
    private DataSlice cells = new DataSlice();

    public FieldAccumulator()
    {
    }

    public FieldAccumulator(Geometry2 geometry, PixelGrid grid, DomainGraph.TagView tags) => this.Build(geometry, grid, tags);

    public FieldAccumulator(MeshBuilder2 builder) => this.Build(builder);

    public bool Build(Geometry2 geometry, PixelGrid grid, DomainGraph.TagView tags)
    {
        uint height = grid.GetHeight();
        uint pitch = grid.GetPitch();
        uint offset = grid.GetOffset();
        // The same per-row slot count is used by all three grid walks.
        uint boundaryCount = Convert.ToUInt32((object)TetraElement.TetraTopology.NBR_BOUNDARIES);
        this.cells.ClearCount();
        // The cells are cleared before the empty check, so an empty grid leaves the accumulator
        // empty and still reports success.
        if (grid.IsEmpty())
            return true;
        this.cells.EnsureCapacity(geometry.ril(), 1U);
        // A failed resize returns false with the cells already cleared.
        if (!this.cells.ResizeFill(geometry.GetColumns(), new Cell(0.0f, 0.0f)))
            return false;
        for (uint index = 0; index < geometry.GetColumns(); ++index)
            this.cells.SetItem(index, new Cell(0.0f, 0.0f));
        for (uint row = 0; row < height; ++row)
        {
            // Rejected rows still advance offset by pitch, so row r always starts at GetOffset() +
            // r·pitch. With offset 10 and pitch 4, row 2 starts at 18.
            if (tags.Accepts(row))
            {
                for (uint boundary = 0; boundary < boundaryCount; ++boundary)
                {
                    uint cellIndex = grid.GetValueAt(offset + boundary);
                    // Any value other than uint.MaxValue is used directly as a cell index, so it
                    // must be below the column count.
                    if (cellIndex != uint.MaxValue)
                    {
                        this.cells[cellIndex].Scale += (float)TetraElement.nuv(geometry, offset, grid, boundary);
                        this.cells[cellIndex].Target += (float)TetraElement.MinimumRadius<uint>(offset, boundary);
                    }
                }
            }
            offset += pitch;
        }
        return true;
    }

    public bool Build(MeshBuilder2 builder)
    {
        DomainGraph.TagView tags = new DomainGraph.TagView(builder.GetTags());
        return this.Build((Geometry2)builder.GetPoints(), (PixelGrid)builder.GetAdjacency(), tags);
    }

    public void Reset() => this.cells.ClearCount();

    public bool IsValid() => this.cells.IsEmpty();

    public bool SetPoint(uint index, double value, bool useFullAngle, double weight)
    {
        bool flag = true;
        // The caller's value is replaced by 4π, or by 2π when the reference dimension is 2.
        if (useFullAngle)
            value = FieldAccumulator.GetFullAngle();
        if (index >= this.cells.ElementCount())
        {
            // Capacity is rounded up to a power of two from index+1; for example, index 5 gives
            // capacity 8. The count then becomes exactly index+1, and the new slots are zero
            // cells.
            this.cells.EnsureCapacity(MeshUtilities2.NextPowerOfTwo(index + 1U), 1U);
            flag = this.cells.ResizeFill(index + 1U, new Cell(0.0f, 0.0f));
        }
        // If the resize fails, nothing is written and false is returned.
        if (flag)
            this.cells[index].Initialize((float)value, (float)weight);
        return flag;
    }

    /// <summary>
    /// Does not grow the storage, so the index must already exist.
    /// </summary>
    public void ClearPoint(uint index) => this.cells[index].Reset();

    public void GetMinAndAverage(UIntVector indices, ref double minimum, ref double average, bool normalized)
    {
        uint length = indices.GetLength();
        uint position = indices.GetBaseOffset();
        // The minimum starts at 1, so it never comes out above 1, and an empty list yields 1 for
        // both outputs. Ratios 0.4 and 1.6 give a minimum of 0.4 and an average of 1.0.
        minimum = 1.0;
        average = 0.0;
        if (length == 0U)
        {
            average = 1.0;
        }
        else
        {
            for (uint count = 0; count < length; ++count)
            {
                uint cellIndex = indices.GetValueAt(position);
                double value = this.cells[cellIndex].GetTargetRatio(normalized);
                minimum = Math.Min(minimum, value);
                average += value;
                ++position;
            }
            average /= (double)length;
        }
    }

    /// <summary>
    /// Walks every row with no tag filtering: it subtracts the negative grid first, then adds the
    /// positive one into Target.
    /// </summary>
    public void AddSignedBoundaries(PixelGrid negative, PixelGrid positive)
    {
        this.AccumulateBoundaries(-1.0, negative);
        this.AccumulateBoundaries(1.0, positive);
    }

    public void ComputeAdjustedStats(PixelGrid negative, PixelGrid positive, UIntVector indices, ref double minimum, ref double average, bool normalized)
    {
        uint length = indices.GetLength();
        minimum = 1.0;
        average = 0.0;
        if (length == 0U)
        {
            average = 1.0;
        }
        else
        {
            uint count = 0;
            uint position = indices.GetBaseOffset();
            for (; count < length; ++count)
            {
                // The listed cells are first reset through SyncCurrentToTarget so the adjusted
                // values start fresh before the signed grids are added.
                this.cells.GetItem(indices.GetValueAt(position)).SyncCurrentToTarget();
                ++position;
            }
            // Every cell referenced by these grids has its Current changed, but only the listed
            // cells are reported below.
            this.AccumulateAdjusted(1.0, positive);
            this.AccumulateAdjusted(-1.0, negative);
            uint counter = 0;
            uint current = indices.GetBaseOffset();
            while (counter < length)
            {
                // The second pass starts again from the base offset and reads the same indices in
                // the same order.
                double value = this.cells.GetItem(indices.GetValueAt(current)).GetCurrentRatio(normalized);
                minimum = Math.Min(minimum, value);
                average += value;
                ++counter;
                ++current;
            }
            average /= (double)length;
        }
    }

    private void AccumulateBoundaries(double sign, PixelGrid grid)
    {
        uint height = grid.GetHeight();
        uint pitch = grid.GetPitch();
        uint offset = grid.GetOffset();
        uint boundaryCount = Convert.ToUInt32((object)TetraElement.TetraTopology.NBR_BOUNDARIES);
        for (uint row = 0; row < height; ++row)
        {
            for (uint boundary = 0; boundary < boundaryCount; ++boundary)
            {
                uint cellIndex = grid.GetValueAt(offset + boundary);
                if (cellIndex != uint.MaxValue)
                    this.cells[cellIndex].Target += (float)(sign * TetraElement.MinimumRadius<uint>(offset, boundary));
            }
            offset += pitch;
        }
    }

    private void AccumulateAdjusted(double sign, PixelGrid grid)
    {
        uint height = grid.GetHeight();
        uint pitch = grid.GetPitch();
        uint offset = grid.GetOffset();
        uint boundaryCount = Convert.ToUInt32((object)TetraElement.TetraTopology.NBR_BOUNDARIES);
        for (uint row = 0; row < height; ++row)
        {
            for (uint boundary = 0; boundary < boundaryCount; ++boundary)
            {
                // The cell index is read with GetValueAt when the grid base is zero, and with the
                // indexer otherwise.
                uint cellIndex = grid.GetBase() == 0U ? grid.GetValueAt(offset + boundary) : grid[offset + boundary];
                if (cellIndex != uint.MaxValue)
                    this.cells[cellIndex].Current += (float)(sign * TetraElement.MinimumRadius<uint>(offset, boundary));
            }
            offset += pitch;
        }
    }

    private static double GetFullAngle()
    {
        return System.Convert.ToUInt32((object)ConfigHost.DimensionSettings.REFERENCE_DIM) != 2U ? 12.566370614359172 : 6.2831853071795862;
    }
}
