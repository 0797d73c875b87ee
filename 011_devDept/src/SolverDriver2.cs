/// <summary>
/// Validates arguments, brings a diagonal d and off-diagonal e into the single shape that
/// core.Solve is called with, then sorts the results into ascending order. Rotations from the
/// rotator reshape d and e, and their cosines and sines are kept in work so the helper can apply
/// the same rotations to vt, u and c. The swapper later keeps rows or columns of those arrays in
/// step with the reordered d. Collaborators come either from the caller or from the parameterless
/// constructor, which builds the whole object graph itself.
/// </summary>
internal sealed class SolverDriver2 : System.Object
{
    private SolverCore core;
    private SignalRotator rotator;
    private SolverHelper helper;
    private VectorSwapper swapper;
    private ErrorLog errorLog;
    private StringMatcher matcher;

    public SolverDriver2(SolverCore core, SignalRotator rotator, SolverHelper helper, VectorSwapper swapper, ErrorLog errorLog, StringMatcher matcher) {
        this.core = core;
        this.rotator = rotator;
        this.helper = helper;
        this.swapper = swapper;
        this.errorLog = errorLog;
        this.matcher = matcher;
    }
    /// <summary>
    /// Builds every dependency locally, sharing one StringMatcher, Context, ErrorLog and
    /// AdapterFactory among them; only six objects become fields, and the rest stay reachable only
    /// through core and the others.
    /// </summary>
    public SolverDriver2() {
        AdapterFactory adapterFactory;
        ErrorLog log;
        StringMatcher stringMatcher = new StringMatcher();
        Context context = new Context();
        BlasRoutines blas = new BlasRoutines();
        VectorSwapper vectorSwapper;
        SignalRotator signalRotator;
        Normalizer normalizer;
        SolverHelper solverHelper;
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        log = new ErrorLog();
        RandomFactory randomFactory = new RandomFactory();
        LimitSet limits = new LimitSet();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        BoundsChecker boundsChecker = new BoundsChecker();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        vectorSwapper = new VectorSwapper();
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, levelEstimator);
        adapterFactory = new AdapterFactory(stringMatcher, pipeline);
        signalRotator = new SignalRotator(adapterFactory);
        Initializer initializer = new Initializer(stringMatcher, adapterFactory, log);
        SplineCoefficientCalculator splineCalculator = new SplineCoefficientCalculator(adapterFactory);
        Evaluator2 evaluator = new Evaluator2(randomFactory, splineCalculator, limits, adapterFactory);
        normalizer = new Normalizer(stringMatcher, log);
        BufferPool2 bufferPool = new BufferPool2(arrayPool, timer);
        Processor processor = new Processor(evaluator, normalizer, log, adapterFactory, bufferPool);
        EigenSolver eigenSolver = new EigenSolver(workspace, blas, initializer, processor, normalizer, log, adapterFactory);
        solverHelper = new SolverHelper(stringMatcher, log);
        Adapter adapter = new Adapter(adapterFactory);
        SolverCore solverCore = new SolverCore(stringMatcher, adapterFactory, signalRotator, blas, eigenSolver, solverHelper, adapter, boundsChecker, columnScaler, vectorSwapper, log);
        core = solverCore;
        rotator = signalRotator;
        helper = solverHelper;
        swapper = vectorSwapper;
        errorLog = log;
        matcher = stringMatcher;
    }
    public void SolveTridiagonalEigen(string uplo, int sqre, int n, int ncvt, int nru, int ncc, ref double[] d, int dOffset, ref double[] e, int eOffset, ref double[] vt, int vtOffset, int ldvt, ref double[] u, int uOffset, int ldu, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, ref int info) {
        // Arrays are addressed 1-based through these bases: d[i + dBase] is d[dOffset + i - 1],
        // and matrix entry (row r, column c) sits at r + c * ld + base, column-major, so with
        // vtOffset 0 and ldvt 4 entry (2, 3) is vt[9].
        int dBase = dOffset - 1;
        int eBase = eOffset - 1;
        int vtBase = vtOffset - 1 - ldvt;
        int uBase = uOffset - 1 - ldu;
        int cBase = cOffset - 1 - ldc;
        int workBase = workOffset - 1;
        double cs = 0d;
        double sn = 0d;
        double r = 0d;
        int triangle = 0;

        // Only the first character of uplo is used; an empty uplo throws from Substring before any
        // check.
        uplo = uplo.Substring(0, 1);
        info = 0;
        if (matcher.IsMatch(uplo, "U")) {
            triangle = 1;
        }
        if (matcher.IsMatch(uplo, "L")) {
            triangle = 2;
        }

        // Only the first failing check sets info, and the error log receives its positive value.
        if (triangle == 0) {
            info = -1;
        } else if (sqre < 0 || sqre > 1) {
            info = -2;
        } else if (n < 0) {
            info = -3;
        } else if (ncvt < 0) {
            info = -4;
        } else if (nru < 0) {
            info = -5;
        } else if (ncc < 0) {
            info = -6;
        } else if (ncvt == 0 && ldvt < 1 || ncvt > 0 && ldvt < System.Math.Max(1, n)) {
            info = -10;
        } else if (ldu < System.Math.Max(1, nru)) {
            info = -12;
        } else if (ncc == 0 && ldc < 1 || ncc > 0 && ldc < System.Math.Max(1, n)) {
            info = -14;
        }
        if (info != 0) {
            errorLog.ReportIllegalValue("ArmpackMlib.DBTRANS", -info);
            return;
        }
        // With n zero the call returns after validation without touching any array.
        if (n == 0) {
            return;
        }

        // Rotations are recorded only when some vector set is requested: cosines go to work[1..n]
        // and sines to work[n+1..2n], so work needs 2n entries from workOffset.
        bool rotate = ncvt > 0 || nru > 0 || ncc > 0;
        int np1 = n + 1;
        int nonSquare = sqre;

        // Each rotation built from d[i] and e[i] sets d[i] = r, e[i] = sn * d[i+1] and scales
        // d[i+1] by cs; the last uses d[n] and e[n], sets d[n] = r and zeroes e[n]. vt takes these
        // rotations from the left over n + 1 rows. The flags then switch to the other shape
        // without the extra column, so the next block also runs and overwrites work after the
        // rotations have been applied.
        if (triangle == 1 && nonSquare == 1) {
            for (int i = 1; i <= n - 1; i++) {
                rotator.ComputeScaledRotation(d[i + dBase], e[i + eBase], ref cs, ref sn, ref r);
                d[i + dBase] = r;
                e[i + eBase] = sn * d[i + 1 + dBase];
                d[i + 1 + dBase] *= cs;
                if (rotate) {
                    work[i + workBase] = cs;
                    work[n + i + workBase] = sn;
                }
            }
            rotator.ComputeScaledRotation(d[n + dBase], e[n + eBase], ref cs, ref sn, ref r);
            d[n + dBase] = r;
            e[n + eBase] = 0d;
            if (rotate) {
                work[n + workBase] = cs;
                work[n + n + workBase] = sn;
            }
            triangle = 2;
            nonSquare = 0;
            if (ncvt > 0) {
                helper.ApplyPlaneRotations("L", "N", "B", np1, ncvt, work, 1 + workBase, work, np1 + workBase, ref vt, vtOffset, ldvt);
            }
        }

        // Same sweep for this shape; with an extra column, one more rotation sets d[n] from d[n]
        // and e[n]. u takes the rotations from the right over n or n + 1 columns, and c from the
        // left over n or n + 1 rows.
        if (triangle == 2) {
            for (int i = 1; i <= n - 1; i++) {
                rotator.ComputeScaledRotation(d[i + dBase], e[i + eBase], ref cs, ref sn, ref r);
                d[i + dBase] = r;
                e[i + eBase] = sn * d[i + 1 + dBase];
                d[i + 1 + dBase] *= cs;
                if (rotate) {
                    work[i + workBase] = cs;
                    work[n + i + workBase] = sn;
                }
            }
            if (nonSquare == 1) {
                rotator.ComputeScaledRotation(d[n + dBase], e[n + eBase], ref cs, ref sn, ref r);
                d[n + dBase] = r;
                if (rotate) {
                    work[n + workBase] = cs;
                    work[n + n + workBase] = sn;
                }
            }
            if (nru > 0) {
                int columns = nonSquare == 0 ? n : np1;
                helper.ApplyPlaneRotations("R", "N", "B", nru, columns, work, 1 + workBase, work, np1 + workBase, ref u, uOffset, ldu);
            }
            if (ncc > 0) {
                int rows = nonSquare == 0 ? n : np1;
                helper.ApplyPlaneRotations("L", "N", "B", rows, ncc, work, 1 + workBase, work, np1 + workBase, ref c, cOffset, ldc);
            }
        }

        // core.Solve is always called with "U"; the blocks above convert the other input shapes
        // first, while square input already of that shape comes straight here.
        core.Solve("U", n, ncvt, nru, ncc, ref d, dOffset, ref e, eOffset, ref vt, vtOffset, ldvt, ref u, uOffset, ldu, ref c, cOffset, ldc, ref work, workOffset, ref info);

        // Selection sort into ascending order with at most one swap per position: d = [3, 1, 2]
        // becomes [1, 3, 2] and then [1, 2, 3].
        for (int i = 1; i <= n; i++) {
            int smallest = i;
            double smallestValue = d[i + dBase];
            for (int j = i + 1; j <= n; j++) {
                if (d[j + dBase] < smallestValue) {
                    smallest = j;
                    smallestValue = d[j + dBase];
                }
            }
            if (smallest == i) {
                continue;
            }
            d[smallest + dBase] = d[i + dBase];
            d[i + dBase] = smallestValue;
            // Matching vectors move with each value: row i of vt and of c, stepping by ldvt or ldc
            // across the columns, and column i of u, which is contiguous.
            if (ncvt > 0) {
                swapper.SwapVectors(ncvt, ref vt, smallest + ldvt + vtBase, ldvt, ref vt, i + ldvt + vtBase, ldvt);
            }
            if (nru > 0) {
                swapper.SwapVectors(nru, ref u, 1 + smallest * ldu + uBase, 1, ref u, 1 + i * ldu + uBase, 1);
            }
            if (ncc > 0) {
                swapper.SwapVectors(ncc, ref c, smallest + ldc + cBase, ldc, ref c, i + ldc + cBase, ldc);
            }
        }
    }
}
