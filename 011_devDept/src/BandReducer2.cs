internal sealed class BandReducer2
{
    private Buffer3 buffer;
    private Dispatcher2 dispatcher;
    private TriangularMultiplier multiplier;
    private BandMatrixUpdater updater;
    private ErrorLog errorLog;
    private StringMatcher matcher;
    private VectorMath2 vectorMath;

    public BandReducer2(Buffer3 buffer, Dispatcher2 dispatcher, TriangularMultiplier multiplier, BandMatrixUpdater updater, ErrorLog errorLog, StringMatcher matcher, VectorMath2 vectorMath)
    {
        this.buffer = buffer;
        this.dispatcher = dispatcher;
        this.multiplier = multiplier;
        this.updater = updater;
        this.errorLog = errorLog;
        this.matcher = matcher;
        this.vectorMath = vectorMath;
    }
    /// <summary>
    /// Every collaborator receives the same StringMatcher and ErrorLog, and the pipeline parts
    /// share a single Context.
    /// </summary>
    public BandReducer2()
    {
        {
            StringMatcher newMatcher;
            ErrorLog newErrorLog;
            Buffer3 newBuffer = new Buffer3();
            newMatcher = new StringMatcher();
            Context context = new Context();
            MagnitudeCalculator magnitude = new MagnitudeCalculator();
            VectorMath4 vectorMath4 = new VectorMath4();
            MatrixColumnScaler scaler = new MatrixColumnScaler();
            newErrorLog = new ErrorLog();
            VectorMath2 newVectorMath = new VectorMath2();
            MachineParameters machineParameters = new MachineParameters(context);
            ArrayReader reader = new ArrayReader(context);
            LevelEstimator estimator = new LevelEstimator(context);
            Pipeline pipeline = new Pipeline(context, machineParameters, reader, estimator);
            Dispatcher2 newDispatcher = new Dispatcher2(new AdapterFactory(newMatcher, pipeline), magnitude, vectorMath4, scaler);
            TriangularMultiplier newMultiplier = new TriangularMultiplier(newMatcher, newErrorLog);
            BandMatrixUpdater newUpdater = new BandMatrixUpdater(newMatcher, newErrorLog);
            buffer = newBuffer;
            dispatcher = newDispatcher;
            multiplier = newMultiplier;
            updater = newUpdater;
            errorLog = newErrorLog;
            matcher = newMatcher;
            vectorMath = newVectorMath;
        }
    }
    public void ReduceBand(string uplo, int order, ref double[] matrix, int matrixOffset, int leadingDim, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] tau, int tauOffset, ref int info)
    {
        int index, matrixShift;
        double reflector;
        int tauShift;
        double alpha;
        int diagonalShift, offDiagonalShift;
        bool upper = false;
        index = 0;
        alpha = 0;
        reflector = 0;
        // Elements are addressed 1-based as (row i, column j) at i + j * leadingDim + matrixShift.
        // With offset 0 and leadingDim 4, (1,1) maps to 1 + 4 - 1 - 4 = 0.
        matrixShift = -1 - leadingDim + matrixOffset;
        diagonalShift = -1 + diagonalOffset;
        offDiagonalShift = -1 + offDiagonalOffset;
        tauShift = -1 + tauOffset;
        // A null or empty uplo throws here, before any validation, because Substring(0, 1) needs
        // at least one character.
        uplo = uplo.Substring(0, 1);
        info = 0;
        upper = matcher.IsSameInitial(uplo, StringResources.GetString(923160912));
        if (!upper && !matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
        {
            info = -1;
        }
        else if (order < 0)
        {
            info = -2;
        }
        else if (leadingDim < System.Math.Max(1, order))
        {
            info = -4;
        }
        // info holds the negative code of the first failing check, and the error log receives its
        // positive value.
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923158824), -info);
            return;
        }
        // Negative order was already rejected, so this only skips order 0.
        if (order <= 0)
        {
            return;
        }
        // The upper case walks columns from order - 1 down to 1, so each step only touches the
        // leading index-by-index block that earlier steps have not finalised.
        if (upper)
        {
            index = order - 1;
            for (; index >= 1; index += -1)
            {
                dispatcher.GenerateReflector(index, ref matrix[index + (index + 1) * leadingDim + matrixShift], ref matrix, 1 + (index + 1) * leadingDim + matrixShift, 1, ref reflector);
                offDiagonal[index + offDiagonalShift] = matrix[index + (index + 1) * leadingDim + matrixShift];
                if (reflector != 0.0)
                {
                    // The vector is read in place from the column, so its leading entry is set to
                    // 1.0 for the calls below and restored from offDiagonal afterwards.
                    matrix[index + (index + 1) * leadingDim + matrixShift] = 1.0;
                    // tau serves as workspace for the first index entries until the reflector is
                    // stored at line 188. That entry was part of the workspace, so it has to be
                    // written after the update.
                    multiplier.MultiplySymmetricBand(uplo, index, reflector, matrix, matrixOffset, leadingDim, matrix, 1 + (index + 1) * leadingDim + matrixShift, 1, 0.0, ref tau, tauOffset, 1);
                    // alpha = -0.5 * reflector * (workspace · vector) corrects the workspace
                    // before the symmetric update with scale -1.0.
                    alpha = -0.5 * reflector * vectorMath.DotProduct(index, tau, tauOffset, 1, matrix, 1 + (index + 1) * leadingDim + matrixShift, 1);
                    buffer.Apply(index, alpha, matrix, 1 + (index + 1) * leadingDim + matrixShift, 1, ref tau, tauOffset, 1);
                    updater.AccumulateBandProduct(uplo, index, -1.0, matrix, 1 + (index + 1) * leadingDim + matrixShift, 1, tau, tauOffset, 1, ref matrix, matrixOffset, leadingDim);
                    matrix[index + (index + 1) * leadingDim + matrixShift] = offDiagonal[index + offDiagonalShift];
                }
                // The diagonal is read only after the update, so it holds the reduced value.
                diagonal[index + 1 + diagonalShift] = matrix[index + 1 + (index + 1) * leadingDim + matrixShift];
                tau[index + tauShift] = reflector;
            }
            // The first diagonal entry is never visited by the loop and is copied last.
            diagonal[1 + diagonalShift] = matrix[1 + leadingDim + matrixShift];
            return;
        }
        index = 1;
        for (; index <= order - 1; index++)
        {
            // Min(index + 2, order) keeps the start in range on the last step, where the vector
            // has length 1 and index + 2 would exceed order.
            dispatcher.GenerateReflector(order - index, ref matrix[index + 1 + index * leadingDim + matrixShift], ref matrix, System.Math.Min(index + 2, order) + index * leadingDim + matrixShift, 1, ref reflector);
            offDiagonal[index + offDiagonalShift] = matrix[index + 1 + index * leadingDim + matrixShift];
            if (reflector != 0.0)
            {
                matrix[index + 1 + index * leadingDim + matrixShift] = 1.0;
                // The lower case works on the trailing (order - index)-square block starting at
                // (index + 1, index + 1).
                multiplier.MultiplySymmetricBand(uplo, order - index, reflector, matrix, index + 1 + (index + 1) * leadingDim + matrixShift, leadingDim, matrix, index + 1 + index * leadingDim + matrixShift, 1, 0.0, ref tau, index + tauShift, 1);
                alpha = -0.5 * reflector * vectorMath.DotProduct(order - index, tau, index + tauShift, 1, matrix, index + 1 + index * leadingDim + matrixShift, 1);
                buffer.Apply(order - index, alpha, matrix, index + 1 + index * leadingDim + matrixShift, 1, ref tau, index + tauShift, 1);
                updater.AccumulateBandProduct(uplo, order - index, -1.0, matrix, index + 1 + index * leadingDim + matrixShift, 1, tau, index + tauShift, 1, ref matrix, index + 1 + (index + 1) * leadingDim + matrixShift, leadingDim);
                matrix[index + 1 + index * leadingDim + matrixShift] = offDiagonal[index + offDiagonalShift];
            }
            diagonal[index + diagonalShift] = matrix[index + index * leadingDim + matrixShift];
            tau[index + tauShift] = reflector;
        }
        // The last diagonal entry is never visited by the lower loop.
        diagonal[order + diagonalShift] = matrix[order + order * leadingDim + matrixShift];
    }
}
