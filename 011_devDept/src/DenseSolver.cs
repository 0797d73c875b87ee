using System;

/// <summary>
/// Applies a sequence of elementary reflectors to a matrix from the left or right, optionally
/// transposed. Arrays are addressed 1-based with column-major strides: element (i, j) sits at i + j
/// * stride + base.
/// </summary>
internal sealed class DenseSolver
{
    private StringMatcher stringMatcher;
    private MatrixUpdater matrixUpdater;
    private ErrorLog errorLog;

    public DenseSolver(StringMatcher matcher, MatrixUpdater updater, ErrorLog log)
    {
        stringMatcher = matcher; matrixUpdater = updater; errorLog = log;
    }

    public DenseSolver()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        this.stringMatcher = matcher; this.matrixUpdater = updater; this.errorLog = log;
    }

    public void Compute(String side, String transpose, int rows, int cols, int count, ref double[] reflectors, int reflectorsOffset, int reflectorsStride, double[] tau, int tauOffset, ref double[] matrix, int matrixOffset, int matrixStride, ref double[] work, int workOffset, ref int info)
    {
        int index;
        bool isLeft = false;
        int order;
        bool isNoTranspose = false;
        index = 0;
        int last, step, reflectorsBase;
        int first = 0;
        last = 0;
        step = 0;
        int updateRows = 0;
        int updateCols = 0;
        order = 0;
        double saved = 0;
        // With base = offset - 1 - stride, element (1, 1) lands at the offset. For example, offset
        // 0 and stride 5 give 1 + 5 - 6 = 0.
        reflectorsBase = -1 - reflectorsStride + reflectorsOffset;
        int tauBase = -1 + tauOffset;
        // Only the first character of each option string is compared, so an empty string throws
        // here, before any validation runs.
        side = side.Substring(0, 1);
        transpose = transpose.Substring(0, 1);
        info = 0;
        isLeft = stringMatcher.IsSameInitial(side, StringResources.GetString(923160904));
        isNoTranspose = stringMatcher.IsSameInitial(transpose, StringResources.GetString(923160896));
        if (isLeft)
        {
            order = rows;
        }
        else
        {
            order = cols;
        }
        // The checks run in argument order and the first failure wins. The negative code is the
        // position of the offending argument, and it is reported as a positive number.
        if (!isLeft && !stringMatcher.IsSameInitial(side, StringResources.GetString(923160765)))
        {
            info = -1;
        }
        else
         if (!isNoTranspose && !stringMatcher.IsSameInitial(transpose, StringResources.GetString(923160620)))
        {
            info = -2;
        }
        else
         if (rows < 0)
        {
            info = -3;
        }
        else
         if (cols < 0)
        {
            info = -4;
        }
        else
         if (count < 0 || count > order)
        {
            info = -5;
        }
        else
         if (reflectorsStride < Math.Max(1, order))
        {
            info = -7;
        }
        else
         if (matrixStride < Math.Max(1, rows))
        {
            info = -10;
        }
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923159084), -info);
            return;
        }
        // Degenerate sizes return only after the arguments have been validated, so bad strides are
        // still reported for empty inputs.
        if (rows == 0 || cols == 0 || count == 0)
        {
            return;
        }
        // Left with no transpose, or right with transpose, applies the reflectors first to last.
        // The other two combinations must run last to first, otherwise the product comes out in
        // the wrong order.
        if (isLeft & isNoTranspose || !isLeft && !isNoTranspose)
        {
            first = 1;
            last = count;
            step = 1;
        }
        else
        {
            first = count;
            last = 1;
            step = -1;
        }
        if (isLeft)
        {
            updateCols = cols;
        }
        else
        {
            updateRows = rows;
        }
        index = first;
        while (step >= 0 ? index <= last : index >= last)
        {
            // Reflector index affects only the leading rows - count + index rows (left) or columns
            // (right). For example, rows 10, count 3 and index 1 touch 8 rows.
            if (isLeft)
            {
                updateRows = rows - count + index;
            }
            else
            {
                updateCols = cols - count + index;
            }
            // The reflector's leading entry is stored implicitly. The diagonal slot is set to 1
            // for the update and then restored, so the caller's array comes back unchanged.
            saved = reflectors[(order - count + index) + index * reflectorsStride + reflectorsBase];
            reflectors[(order - count + index) + index * reflectorsStride + reflectorsBase] = 1;
            matrixUpdater.ApplyUpdate(side, updateRows, updateCols, reflectors, 1 + index * reflectorsStride + reflectorsBase, 1, tau[index + tauBase], ref matrix, matrixOffset, matrixStride, ref work, workOffset);
            reflectors[(order - count + index) + index * reflectorsStride + reflectorsBase] = saved;
            index += step;
        }
    }
}
