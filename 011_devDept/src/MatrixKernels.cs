/*
 * Appends rows of one Geometry2 or PixelGrid onto another, either as a whole block or as rows
 * picked by an index vector. Also copies one whole container into another and adds alpha times a
 * matrix product into an existing result. Each operation has one overload per container type with
 * the same logic, using that type's own accessors for counts, pitch and start offset. Appends grow
 * the target first and copy only if resizing succeeds. Copies use a single bulk call when the
 * layout is packed, and otherwise go row by row or block cursor by block cursor.
 */
using System;

/// <summary>
/// Row-block copy and matrix accumulation kernels.
/// </summary>
internal static class MatrixKernels
{
    /// <summary>
    /// Appends every source row after the target's current rows. The width is the larger of the two
    /// GetRows values, and the row counts come from GetColumns. When the combined count exceeds
    /// GetUsedElements, TryReshapeFast is asked for room for targetRows + max(sourceRows,
    /// targetRows) rows. Its result is ANDed with Reshape's, so a false from either one skips the
    /// copy and is returned.
    /// </summary>
    public static bool MultiplyBlocks(Geometry2 source, Geometry2 target)
    {
        uint sourceRows = source.GetColumns();
        uint targetRows = target.GetColumns();
        uint sourcePitch = source.GetStride();
        uint columns = Math.Max(source.GetRows(), target.GetRows());
        uint sourceOffset = source.GetStartIndex();
        bool ok = true;

        if (targetRows + sourceRows > target.GetUsedElements())
        {
            ok = target.TryReshapeFast(columns, targetRows + Math.Max(sourceRows, targetRows), 1u);
        }
        ok &= target.Reshape(columns, targetRows + sourceRows);

        if (ok)
        {
            uint targetPitch = target.GetStride();
            // Writing starts right after the existing rows; for example, with start 0, pitch 8 and
            // 3 rows already present, the first copied element goes to offset 24.
            uint targetOffset = target.GetStartIndex() + targetPitch * targetRows;
            // When both pitches equal the width, the rows are packed and one call copies width *
            // sourceRows elements; otherwise each row is copied separately and each offset
            // advances by its own pitch.
            if (sourcePitch == columns && targetPitch == columns)
            {
                VectorKernels.CopyStrided(sourceOffset, source, targetOffset, target, columns * sourceRows);
            }
            else
            {
                for (uint row = 0; row < sourceRows; row++)
                {
                    VectorKernels.CopyStrided(sourceOffset, source, targetOffset, target, columns);
                    sourceOffset += sourcePitch;
                    targetOffset += targetPitch;
                }
            }
        }
        return ok;
    }

    /// <summary>
    /// Same append as the Geometry2 overload, with height as the row count, the larger width as the
    /// column count, and CanExpandInPlace and Resize for growth.
    /// </summary>
    public static bool MultiplyBlocks(PixelGrid source, PixelGrid target)
    {
        uint sourceRows = source.GetHeight();
        uint targetRows = target.GetHeight();
        uint sourcePitch = source.GetPitch();
        uint columns = Math.Max(source.GetWidth(), target.GetWidth());
        uint sourceOffset = source.GetOffset();
        bool ok = true;

        if (targetRows + sourceRows > target.GetLogicalCount())
        {
            ok = target.CanExpandInPlace(columns, targetRows + Math.Max(sourceRows, targetRows), 1u);
        }
        ok &= target.Resize(columns, targetRows + sourceRows);

        if (ok)
        {
            uint targetPitch = target.GetPitch();
            uint targetOffset = target.GetOffset() + targetPitch * targetRows;
            if (sourcePitch == columns && targetPitch == columns)
            {
                VectorKernels.CopyStrided(sourceOffset, source, targetOffset, target, columns * sourceRows);
            }
            else
            {
                for (uint row = 0; row < sourceRows; row++)
                {
                    VectorKernels.CopyStrided(sourceOffset, source, targetOffset, target, columns);
                    sourceOffset += sourcePitch;
                    targetOffset += targetPitch;
                }
            }
        }
        return ok;
    }

    /// <summary>
    /// Gathers the source rows in the order given by indices and appends them to the target; a
    /// repeated index copies that row again. Here only Reshape's result decides whether rows are
    /// copied.
    /// </summary>
    public static bool MultiplyIndexed(Geometry2 source, UIntVector indices, Geometry2 target)
    {
        uint count = indices.GetLength();
        uint targetRows = target.GetColumns();
        uint columns = Math.Max(source.GetRows(), target.GetRows());

        if (targetRows + count > target.GetUsedElements())
        {
            target.TryReshapeFast(columns, targetRows + Math.Max(count, targetRows), 1u);
        }
        bool ok = target.Reshape(columns, targetRows + count);

        if (ok)
        {
            uint targetPitch = target.GetStride();
            uint targetOffset = target.GetStartIndex() + targetPitch * targetRows;
            for (uint i = 0; i < count; i++)
            {
                uint row = indices[i];
                // ToOffset turns a source row number into its element offset, so the picked rows
                // can lie anywhere in the source.
                VectorKernels.CopyStrided(source.ToOffset(row), source, targetOffset, target, columns);
                targetOffset += targetPitch;
            }
        }
        return ok;
    }

    public static bool MultiplyIndexed(PixelGrid source, UIntVector indices, PixelGrid target)
    {
        uint count = indices.GetLength();
        uint targetRows = target.GetHeight();
        uint columns = Math.Max(source.GetWidth(), target.GetWidth());

        if (targetRows + count > target.GetLogicalCount())
        {
            target.CanExpandInPlace(columns, targetRows + Math.Max(count, targetRows), 1u);
        }
        bool ok = target.Resize(columns, targetRows + count);

        if (ok)
        {
            uint targetPitch = target.GetPitch();
            uint targetOffset = target.GetOffset() + targetPitch * targetRows;
            for (uint i = 0; i < count; i++)
            {
                uint row = indices[i];
                VectorKernels.CopyStrided(source.RowOffset(row), source, targetOffset, target, columns);
                targetOffset += targetPitch;
            }
        }
        return ok;
    }

    /// <summary>
    /// The target must hold at least as much as the source: the packed path copies
    /// source.GetLength() elements, and the cursor path advances the target cursor once per source
    /// block until the source end cursor.
    /// </summary>
    public static void CopyBlock(Geometry2 source, Geometry2 target)
    {
        if (source.IsContiguous() && target.IsContiguous())
        {
            VectorKernels.CopyElements((IDoubleVector)source, (IDoubleVector)target, source.GetLength());
            return;
        }

        Geometry2.BlockCursor end = source.GetEndCursor();
        Geometry2.BlockCursor from = source.GetCursor();
        Geometry2.BlockCursor to = target.GetCursor();
        while (from.IsBefore(end))
        {
            VectorKernels.CopyVectorAll(from, to);
            from.MoveNext();
            to.MoveNext();
        }
    }

    public static void CopyBlock(PixelGrid source, PixelGrid target)
    {
        if (source.HasContiguousRows() && target.HasContiguousRows())
        {
            VectorKernels.CopyElements(source, target, source.GetLength());
            return;
        }

        PixelGrid.PixelCursor end = source.CreateEndCursor();
        PixelGrid.PixelCursor from = source.CreateCursor();
        PixelGrid.PixelCursor to = target.CreateCursor();
        while (from.IsBefore(end))
        {
            VectorKernels.CopyVectorAll(from, to);
            from.MoveNext();
            to.MoveNext();
        }
    }

    public static void CopyBlocks(Geometry2 source, Geometry2 target)
    {
        CopyBlock(source, target);
    }

    public static void CopyBlocks(PixelGrid source, PixelGrid target)
    {
        CopyBlock(source, target);
    }

    public static void CopyBlocksOffset(Geometry2 source, uint offset, Geometry2 target)
    {
        CopyBlocks(source, target);
    }

    public static void CopyBlocksOffset(PixelGrid source, uint offset, PixelGrid target)
    {
        CopyBlocks(source, target);
    }

    /// <summary>
    /// Does nothing for an empty source; otherwise copies the whole source through
    /// CopyBlocksOffset.
    /// </summary>
    public static void CopyIfNotEmpty(Geometry2 source, Geometry2 target)
    {
        if (source.IsEmpty())
            return;
        CopyBlocksOffset(source, 0u, target);
    }

    public static void CopyIfNotEmpty(PixelGrid source, PixelGrid target)
    {
        if (source.IsEmpty())
            return;
        CopyBlocksOffset(source, 0u, target);
    }

    /// <summary>
    /// Computes result += alpha * left * right in place; alpha 0 or an empty right matrix leaves
    /// result unchanged.
    /// </summary>
    public static void AccumulateScaled(double alpha, Matrix2 left, Matrix2 right, Matrix2 result, uint options, int mode)
    {
        if (alpha == 0.0 || right.IsEmpty())
            return;

        // Every product takes the full update, whatever its number of multiply steps.
        AccumulateFull(alpha, left, right, result);
    }

    public static void AccumulateScaled(Matrix2 left, Matrix2 right, Matrix2 result, uint options, int mode)
    {
        AccumulateScaled(1.0, left, right, result, options, mode);
    }

    /// <summary>
    /// Plain triple loop. inner comes from left's column count and must match right's row count,
    /// and result must already have left's rows and right's columns. Each cell keeps its old value
    /// plus alpha times the dot product of a left row and a right column; for example, alpha 2, row
    /// (1, 2), column (3, 4) and old value 1 give 1 + 2 * 11 = 23.
    /// </summary>
    public static void AccumulateFull(double alpha, Matrix2 left, Matrix2 right, Matrix2 result)
    {
        uint inner = left.ColumnCount();
        uint rows = left.RowCount();
        uint columns = right.ColumnCount();
        for (uint col = 0; col < columns; col++)
        {
            for (uint row = 0; row < rows; row++)
            {
                double sum = 0.0;
                for (uint k = 0; k < inner; k++)
                {
                    double l = left.Get(row, k);
                    double r = right.Get(k, col);
                    sum += l * r;
                }
                result.Set(row, col, result.Get(row, col) + alpha * sum);
            }
        }
    }
}
