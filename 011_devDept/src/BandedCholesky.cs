/*
 * Runs Gaussian elimination with row interchanges, in place, on a band matrix stored column by
 * column in band. FactorBanded checks its sizes and reports a bad one to errorLog by argument
 * position. It then clears the storage rows that row swaps can fill. For each column it chooses a
 * pivot, records it in pivots, swaps rows, divides the part below the diagonal by the pivot and
 * updates the trailing columns. The parameterless constructor creates its own helpers and gives
 * its ErrorLog to the multiplier.
 */
using System;
using System.Linq;

internal sealed class BandedCholesky
{
    private PivotFinder pivotFinder;
    private BandMatrixMultiplier bandMultiplier;
    private MatrixColumnScaler columnScaler;
    private VectorSwapper swapper;
    private ErrorLog errorLog;

    public BandedCholesky(PivotFinder pivotFinder, BandMatrixMultiplier bandMultiplier, MatrixColumnScaler columnScaler, VectorSwapper swapper, ErrorLog errorLog)
    {
        this.pivotFinder = pivotFinder;
        this.bandMultiplier = bandMultiplier;
        this.columnScaler = columnScaler;
        this.swapper = swapper;
        this.errorLog = errorLog;
    }

    public BandedCholesky()
    {
        PivotFinder pivotFinder = new PivotFinder();
        ErrorLog errorLog = new ErrorLog();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        VectorSwapper swapper = new VectorSwapper();
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
        this.pivotFinder = pivotFinder;
        this.bandMultiplier = bandMultiplier;
        this.columnScaler = columnScaler;
        this.swapper = swapper;
        this.errorLog = errorLog;
    }

    public void FactorBanded(int rows, int columns, int lowerBands, int upperBands, ref double[] band, int bandOffset, int leadingDim, ref int[] pivots, int pivotOffset, ref int info)
    {
        int column;
        int bandWidth;
        int bandBase;
        int row = 0;
        column = 0;
        int pivot = 0;
        int lastColumn = 0;
        int rowCount = 0;
        bandWidth = 0;
        int columnBase = 0;
        int fillBase = 0;
        // Shifted bases allow 1-based indexing: band[r + c*leadingDim + bandBase] is element
        // bandOffset + (r-1) + (c-1)*leadingDim. The diagonal lies in band row bandWidth+1, and
        // rows 1 to lowerBands are spare room for fill-in.
        bandBase = -1 - leadingDim + bandOffset;
        int pivotBase = -1 + pivotOffset;
        bandWidth = upperBands + lowerBands;
        info = 0;
        if (rows < 0)
        {
            info = -1;
        }
        else if (columns < 0)
        {
            info = -2;
        }
        else if (lowerBands < 0)
        {
            info = -3;
        }
        else if (upperBands < 0)
        {
            info = -4;
        }
        else if (leadingDim < lowerBands + bandWidth + 1)
        {
            // Band plus fill-in takes 2*lowerBands + upperBands + 1 rows. The array itself,
            // argument 5, is not checked, so no code -5 exists.
            info = -6;
        }

        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923160680), -info);
            return;
        }

        if (rows == 0 || columns == 0)
        {
            return;
        }

        // Clear the fill-in slots above the band in columns upperBands+2 to bandWidth. With
        // lowerBands 2 and upperBands 1, only column 3 runs, and it zeroes band row 2.
        column = upperBands + 2;
        for (; column <= Math.Min(bandWidth, columns); column++)
        {
            columnBase = column * leadingDim + bandBase;
            row = bandWidth - column + 2;
            for (; row <= lowerBands; row++)
            {
                band[row + columnBase] = 0.0d;
            }
        }

        lastColumn = 1;
        column = 1;
        for (; column <= Math.Min(rows, columns); column++)
        {
            if (column + bandWidth <= columns)
            {
                // This column can receive fill-in from the swaps from this step on, so its fill-in
                // rows are zeroed first.
                fillBase = (column + bandWidth) * leadingDim + bandBase;
                row = 1;
                for (; row <= lowerBands; row++)
                {
                    band[row + fillBase] = 0.0d;
                }
            }

            rowCount = Math.Min(lowerBands, rows - column);
            pivot = pivotFinder.FindPivotIndex(rowCount + 1, band, bandWidth + 1 + column * leadingDim + bandBase, 1);
            // pivot counts from the diagonal starting at 1, so column 4 with pivot 2 stores row 5.
            pivots[column + pivotBase] = pivot + column - 1;
            if (band[bandWidth + pivot + column * leadingDim + bandBase] != 0.0d)
            {
                // lastColumn is the rightmost column touched so far. For example, column 1 with
                // upperBands 1 and pivot 3 gives min(4, columns).
                lastColumn = Math.Max(lastColumn, Math.Min(column + upperBands + pivot - 1, columns));
                if (pivot != 1)
                {
                    // A stride of leadingDim - 1 moves along one matrix row in band storage, so
                    // whole rows are exchanged from column to lastColumn.
                    swapper.SwapVectors(lastColumn - column + 1, ref band, bandWidth + pivot + column * leadingDim + bandBase, leadingDim - 1, ref band, bandWidth + 1 + column * leadingDim + bandBase, leadingDim - 1);
                }

                if (rowCount > 0)
                {
                    columnScaler.ScaleColumns(rowCount, 1.0d / band[bandWidth + 1 + column * leadingDim + bandBase], ref band, bandWidth + 2 + column * leadingDim + bandBase, 1);
                    if (lastColumn > column)
                    {
                        bandMultiplier.AccumulateBandProduct(rowCount, lastColumn - column, -1.0d, band, bandWidth + 2 + column * leadingDim + bandBase, 1, band, bandWidth + (column + 1) * leadingDim + bandBase, leadingDim - 1, ref band, bandWidth + 1 + (column + 1) * leadingDim + bandBase, leadingDim - 1);
                    }
                }
            }
            else if (info == 0)
            {
                // A zero pivot skips the scaling and the update. info keeps the first such column,
                // and later columns are still processed.
                info = column;
            }
        }
    }
}
