internal sealed class MatrixUpdater {
    private MatrixMultiplier multiplier;
    private BandMatrixMultiplier bandMultiplier;
    private StringMatcher matcher;
    public MatrixUpdater(MatrixMultiplier multiplier, BandMatrixMultiplier bandMultiplier, StringMatcher matcher) {
        this.multiplier = multiplier;
        this.bandMultiplier = bandMultiplier;
        this.matcher = matcher;
    }
    public MatrixUpdater() {
        StringMatcher stringMatcher = new StringMatcher();
        ErrorLog errorLog = new ErrorLog();
        MatrixMultiplier matrixMultiplier = new MatrixMultiplier(stringMatcher, errorLog);
        BandMatrixMultiplier bandMatrixMultiplier = new BandMatrixMultiplier(errorLog);
        multiplier = matrixMultiplier;
        bandMultiplier = bandMatrixMultiplier;
        matcher = stringMatcher;
    }
    /// <summary>
    /// Applies the reflector H = I - tau * v * v' to the matrix from the side chosen by the first
    /// character of side. A tau of zero means H is the identity and the matrix is left unchanged.
    /// work must hold cols (or rows) entries for the intermediate product.
    /// </summary>
    public void ApplyUpdate(string side, int rows, int cols, double[] vector, int vectorOffset, int increment, double tau, ref double[] matrix, int matrixOffset, int leadingDim, ref double[] work, int workOffset) {
        // Only the first character of side is compared, so longer side names are accepted.
        side = side.Substring(0, 1);
        if (matcher.IsSameInitial(side, StringResources.GetString(923160904))) {
            if (tau != 0d) {
                // Two steps: first the product of the matrix with v is formed into work, then the
                // rank-one update -tau * v * work' is accumulated into the matrix. This order must
                // be kept, because work has to be complete before the matrix is changed.
                multiplier.Multiply(StringResources.GetString(923160564), rows, cols, 1d, matrix, matrixOffset, leadingDim, vector, vectorOffset, increment, 0d, ref work, workOffset, 1);
                bandMultiplier.AccumulateBandProduct(rows, cols, -tau, vector, vectorOffset, increment, work, workOffset, 1, ref matrix, matrixOffset, leadingDim);
                return;
            }
        } else if (tau != 0d) {
            multiplier.Multiply(StringResources.GetString(923160699), rows, cols, 1d, matrix, matrixOffset, leadingDim, vector, vectorOffset, increment, 0d, ref work, workOffset, 1);
            // On this side the operands of the rank-one update are swapped, so the update is work
            // * v' instead of v * work'.
            bandMultiplier.AccumulateBandProduct(rows, cols, -tau, work, workOffset, 1, vector, vectorOffset, increment, ref matrix, matrixOffset, leadingDim);
        }
    }
}
