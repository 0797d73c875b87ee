/*
 * Solves a problem held in d and e, with n rows and n + sqre columns, by divide and conquer. The
 * same file also has a parameter-scaled surface wrapper, a console front end and a line-search
 * fitter. BandSolver3 has its workspace lay out a tree of subproblems in iwork and solves both
 * halves of each leaf with the solver driver. It then merges nodes level by level, bottom-up, with
 * the solver host, and every step works in place on d, e, u, vt and the shared work arrays.
 * ScaledSurface multiplies surface parameters by per-direction factors going out and divides
 * coming in. SurfaceFitter minimizes an objective along a line through a triangle and writes the
 * best point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using devDept.Geometry;

/// <summary>
/// Holds the four collaborators SolveBand drives; it keeps no per-call state of its own.
/// </summary>
internal sealed class BandSolver3
{
    /// <summary>
    /// Merges two solved child blocks and their centre row during the bottom-up pass.
    /// </summary>
    private SolverHost solverHost;

    /// <summary>
    /// Solves the whole problem when n is at most smlsiz, and otherwise each leaf's two halves.
    /// </summary>
    private SolverDriver2 solverDriver;

    /// <summary>
    /// Its call fills the iwork regions that SolveBand reads the node tree from.
    /// </summary>
    private Workspace workspace;

    /// <summary>
    /// Receives the argument position of a rejected input.
    /// </summary>
    private ErrorLog errorLog;

    public BandSolver3(SolverHost a, SolverDriver2 b, Workspace c, ErrorLog d)
    {
        solverHost = a;
        solverDriver = b;
        workspace = c;
        errorLog = d;
    }

    /// <summary>
    /// Builds the dependency graph by hand, creating each object before anything that takes it.
    /// Single instances of Context, StringMatcher, AdapterFactory, WorkspaceBuffer, BoundsChecker
    /// and ErrorLog are shared by many components. The same log becomes errorLog here, so every
    /// layer reports through one instance.
    /// </summary>
    public BandSolver3()
    {
        ResultWriter resultWriter = new ResultWriter();
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        ErrorLog log = new ErrorLog();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        WorkspaceBuffer buffer = new WorkspaceBuffer();
        BoundsChecker boundsChecker = new BoundsChecker();
        VectorMath4 vectorMath = new VectorMath4();
        EigenPairSolver eigenPairSolver = new EigenPairSolver();
        BlasRoutines blas = new BlasRoutines();
        RandomFactory randomFactory = new RandomFactory();
        LimitSet limits = new LimitSet();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        VectorSwapper swapper = new VectorSwapper();
        Workspace newWorkspace = new Workspace();
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
        Initializer initializer = new Initializer(matcher, adapterFactory, log);
        LayoutConverter layoutConverter = new LayoutConverter(matcher);
        AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(matcher);
        Stepper stepper = new Stepper(adapterFactory, magnitude, buffer, layoutConverter, resultWriter, auxiliary, boundsChecker, log);
        Builder builder = new Builder(matcher, log);
        Driver driver = new Driver(new ChannelSource(adapterFactory), eigenPairSolver, adapterFactory);
        Refiner refiner = new Refiner(context, vectorMath, buffer, builder, layoutConverter, initializer, driver, log);
        SolverHost host = new SolverHost(resultWriter, initializer, stepper, refiner, log);
        SignalRotator rotator = new SignalRotator(adapterFactory);
        SplineCoefficientCalculator splineCalculator = new SplineCoefficientCalculator(adapterFactory);
        Evaluator2 evaluator = new Evaluator2(randomFactory, splineCalculator, limits, adapterFactory);
        Normalizer normalizer = new Normalizer(matcher, log);
        BufferPool2 bufferPool = new BufferPool2(arrayPool, timer);
        Processor processor = new Processor(evaluator, normalizer, log, adapterFactory, bufferPool);
        EigenSolver eigenSolver = new EigenSolver(buffer, blas, initializer, processor, normalizer, log, adapterFactory);
        SolverHelper helper = new SolverHelper(matcher, log);
        Adapter adapter = new Adapter(adapterFactory);
        // SolverCore is reachable only through the driver; the rotator, helper, swapper and log it
        // receives are the same instances the driver gets.
        SolverDriver2 driver2 = new SolverDriver2(new SolverCore(matcher, adapterFactory, rotator, blas, eigenSolver, helper, adapter, boundsChecker, columnScaler, swapper, log), rotator, helper, swapper, log, matcher);
        solverHost = host;
        solverDriver = driver2;
        workspace = newWorkspace;
        errorLog = log;
    }

    public void SolveBand(int n, int sqre, ref double[] d, int dOffset, ref double[] e, int eOffset, ref double[] u, int uOffset, int ldu, ref double[] vt, int vtOffset, int ldvt, int smlsiz, ref int[] iwork, int iworkOffset, ref double[] work, int workOffset, ref int info)
    {
        // The shifts allow 1-based indexing: element k of d is d[k + dShift], that is d[dOffset +
        // k - 1], and e and iwork work the same way.
        int dShift = -1 + dOffset;
        int eShift = -1 + eOffset;
        // Matrices are column-major: 1-based entry (r, c) of u is u[r + c*ldu + uShift] =
        // u[uOffset + (r-1) + (c-1)*ldu], so (1, 1) is u[uOffset]. vt uses ldvt the same way.
        int uShift = -1 - ldu + uOffset;
        int vtShift = -1 - ldvt + vtOffset;
        int iworkShift = -1 + iworkOffset;
        int levelCount = 0;
        int nodeCount = 0;
        // The checks only set info; the codes are -1 for n, -2 for sqre, -6 for ldu, -8 for ldvt
        // and -9 for smlsiz.
        info = 0;
        if (n < 0)
        {
            info = -1;
        }
        else if (sqre < 0 || sqre > 1)
        {
            info = -2;
        }

        // m is the column count: with sqre = 1 there is one more column than rows, so ldvt must be
        // at least n + 1.
        int m = n + sqre;
        if (ldu < n)
        {
            info = -6;
        }
        else if (ldvt < m)
        {
            info = -8;
        }
        else if (smlsiz < 3)
        {
            info = -9;
        }

        if (info != 0)
        {
            // Reports the positive argument position and returns without touching d, e, u or vt.
            errorLog.ReportIllegalValue(StringResources.GetString(923159349), -info);
            return;
        }

        // Small problems skip the tree: one call handles all n rows, with ncc as 0 and u passed
        // for both matrix slots.
        if (n <= smlsiz)
        {
            solverDriver.SolveTridiagonalEigen(StringResources.GetString(923160912), sqre, n, m, n, 0, ref d, dOffset, ref e, eOffset, ref vt, vtOffset, ldvt, ref u, uOffset, ldu, ref u, uOffset, ldu, ref work, workOffset, ref info);
            return;
        }

        // iwork holds five consecutive n-long regions from position 1: node centres, left sizes,
        // right sizes, per-row index lists, and merge scratch. For n = 10 they start at 1, 11, 21,
        // 31 and 41.
        int inode = 1;
        int ndiml = inode + n;
        int ndimr = ndiml + n;
        int idxq = ndimr + n;
        int iwk = idxq + n;
        // After this call the loops read levelCount and nodeCount, and for node i its centre row
        // and its left and right sizes, from the first three regions.
        workspace.aadu(n, ref levelCount, ref nodeCount, ref iwork, inode + iworkShift, ref iwork, ndiml + iworkShift, ref iwork, ndimr + iworkShift, smlsiz);
        // Nodes are numbered like a heap, so the upper half are leaves: nodeCount = 7 gives
        // firstLeaf = 4 and leaves 4 to 7.
        int firstLeaf = (nodeCount + 1) / 2;
        int ncc = 0;
        int i;
        for (i = firstLeaf; i <= nodeCount; i++)
        {
            int index = i - 1;
            int center = iwork[inode + index + iworkShift];
            int leftSize = iwork[ndiml + index + iworkShift];
            int leftColumns = leftSize + 1;
            int rightSize = iwork[ndimr + index + iworkShift];
            int rightColumns = rightSize + 1;
            // The left block is rows center - leftSize to center - 1 and the right block is rows
            // center + 1 to center + rightSize. The centre row is in neither and joins them at the
            // merge.
            int leftFirst = center - leftSize;
            int rightFirst = center + 1;
            // Every left block gets one extra column so it can couple to the centre row.
            int subSqre = 1;
            // Each block is solved in place in its diagonal window of u and vt starting at
            // (leftFirst, leftFirst); every call reuses work from workOffset.
            solverDriver.SolveTridiagonalEigen(StringResources.GetString(923160912), subSqre, leftSize, leftColumns, leftSize, ncc, ref d, leftFirst + dShift, ref e, leftFirst + eShift, ref vt, leftFirst + leftFirst * ldvt + vtShift, ldvt, ref u, leftFirst + leftFirst * ldu + uShift, ldu, ref u, leftFirst + leftFirst * ldu + uShift, ldu, ref work, workOffset, ref info);
            if (info != 0)
            {
                return;
            }

            // Row r maps to iwork[idxq + r - 1], so this loop numbers rows leftFirst onward from 1
            // to leftSize as the block's starting order.
            int start = idxq + leftFirst - 2;
            for (int j = 1; j <= leftSize; j++)
            {
                iwork[start + j + iworkShift] = j;
            }

            // Only the last leaf, which ends at row n, takes the caller's sqre; other right blocks
            // border the next centre row and need the extra column.
            if (i == nodeCount)
            {
                subSqre = sqre;
            }
            else
            {
                subSqre = 1;
            }

            rightColumns = rightSize + subSqre;
            solverDriver.SolveTridiagonalEigen(StringResources.GetString(923160912), subSqre, rightSize, rightColumns, rightSize, ncc, ref d, rightFirst + dShift, ref e, rightFirst + eShift, ref vt, rightFirst + rightFirst * ldvt + vtShift, ldvt, ref u, rightFirst + rightFirst * ldu + uShift, ldu, ref u, rightFirst + rightFirst * ldu + uShift, ldu, ref work, workOffset, ref info);
            if (info != 0)
            {
                return;
            }

            // Right rows start at center + 1, which maps to idxq + center, and are again numbered
            // from 1.
            start = idxq + center;
            for (int j = 1; j <= rightSize; j++)
            {
                iwork[start + j - 1 + iworkShift] = j;
            }
        }

        // Merges run from the deepest level up to the root, so every child is finished before its
        // parent uses it.
        for (int level = levelCount; level >= 1; level += -1)
        {
            int first;
            int last;
            if (level == 1)
            {
                first = 1;
                last = 1;
            }
            else
            {
                // Level L holds nodes 2^(L-1) to 2^L - 1, so level 3 gives nodes 4 to 7; level 1
                // is the root alone, which the formula would also give.
                first = (int)Math.Pow(2d, level - 1);
                last = 2 * first - 1;
            }

            for (i = first; i <= last; i++)
            {
                int index = i - 1;
                int center = iwork[inode + index + iworkShift];
                int leftSize = iwork[ndiml + index + iworkShift];
                int rightSize = iwork[ndimr + index + iworkShift];
                int leftFirst = center - leftSize;
                int subSqre;
                // With sqre = 0, the rightmost node of each level ends at row n and keeps the
                // square shape; every other node has a neighbouring column.
                if (sqre == 0 && i == last)
                {
                    subSqre = sqre;
                }
                else
                {
                    subSqre = 1;
                }

                // The merged node's index list starts at the slot of its first row.
                int permutation = idxq + leftFirst - 1;
                // alpha and beta are the centre row's entries from d and e that link the two
                // halves; they are copied into locals and passed by reference.
                double alpha = d[center + dShift];
                double beta = e[center + eShift];
                solverHost.SolveSystem(leftSize, rightSize, subSqre, ref d, leftFirst + dShift, ref alpha, ref beta, ref u, leftFirst + leftFirst * ldu + uShift, ldu, ref vt, leftFirst + leftFirst * ldvt + vtShift, ldvt, ref iwork, permutation + iworkShift, ref iwork, iwk + iworkShift, ref work, workOffset, ref info);
                // A failure stops the pass at once, leaving the blocks merged so far in place.
                if (info != 0)
                {
                    return;
                }
            }
        }
    }
}

/// <summary>
/// Presents a surface in stretched parameter coordinates: a scaled parameter equals the surface's
/// own parameter times ScaleU or ScaleV.
/// </summary>
internal sealed class ScaledSurface
{
    public devDept.Eyeshot.Entities.Surface Surface;

    public double ScaleU;

    public double ScaleV;

    public ScaledSurface(devDept.Eyeshot.Entities.Surface a, double b, double c)
    {
        Surface = a;
        ScaleU = b;
        ScaleV = c;
    }

    public Interval GetDomainU()
    {
        // A surface domain of [0, 1] with ScaleU = 2 is reported as [0, 2].
        return new Interval(Surface.DomainU.Low * ScaleU, Surface.DomainU.High * ScaleU);
    }

    public Interval GetDomainV()
    {
        return new Interval(Surface.DomainV.Low * ScaleV, Surface.DomainV.High * ScaleV);
    }

    public Point3D PointAt(double u, double v)
    {
        // Divides to undo the stretch, so with ScaleU = 2 PointAt(2, v) evaluates the surface at u
        // = 1.
        return Surface.PointAt(u / ScaleU, v / ScaleV);
    }

    public Point3D PointAt(Point2D a)
    {
        return PointAt(a.X, a.Y);
    }

    public bool TryProject(Point3D point, double tolerance, out Point2D result)
    {
        // Passes the point straight to the surface; result is returned as the surface gives it,
        // with no scale factors applied.
        return Surface.LiesOnSide(point, tolerance, out result);
    }

    public bool IsValid()
    {
        return Surface.aeww();
    }

    public bool ProjectScaled(Point3D point, double tolerance, bool flag, Point2D guess, out Point2D result)
    {
        // The guess is converted into surface parameters and the answer back into scaled ones, so
        // callers stay in scaled coordinates; the flag passes through unchanged.
        bool found = Surface.Project(point, tolerance, flag, new Point2D(guess.X / ScaleU, guess.Y / ScaleV), out result);
        result.X *= ScaleU;
        result.Y *= ScaleV;
        return found;
    }

    public Transformation GetScaling()
    {
        // Maps scaled parameters to the surface's own, the same division PointAt performs; the
        // third axis is left unscaled.
        return new Scaling(1.0 / ScaleU, 1.0 / ScaleV, 1.0);
    }
}

internal sealed class CommandLine
{
    public CommandLine()
    {
    }

    /// <summary>
    /// Copied into the Height of the FontFile that Convert builds.
    /// </summary>
    private static int defaultLevel = 1;

    /// <summary>
    /// Writes one formatted line and returns 1, as PrintVersion does.
    /// </summary>
    public static int PrintBanner()
    {
        System.Console.WriteLine(StringResources.GetString(922963430), (object)StringResources.GetString(922963356));
        return 1;
    }

    public static int PrintVersion()
    {
        System.Console.WriteLine(StringResources.GetString(922963342), (object)DefaultSettings.DefaultLabel01);
        return 1;
    }

    /// <summary>
    /// DefaultSetting13 decides which twelve-part block is printed; it returns 0 either way.
    /// </summary>
    public static int PrintUsage()
    {
        System.Console.Write(StringResources.GetString(922963322));
        System.Console.Write(StringResources.GetString(922963266));
        if (DefaultSettings.DefaultSetting13 == 1)
        {
            System.Console.Write(StringResources.GetString(922963193));
            System.Console.Write(StringResources.GetString(922963148));
            System.Console.Write(StringResources.GetString(922963097));
            System.Console.Write(StringResources.GetString(922963063));
            System.Console.Write(StringResources.GetString(922963017));
            System.Console.Write(StringResources.GetString(922962981));
            System.Console.Write(StringResources.GetString(922962913));
            System.Console.Write(StringResources.GetString(922962862));
            System.Console.Write(StringResources.GetString(922962793));
            System.Console.Write(StringResources.GetString(922962757));
            System.Console.Write(StringResources.GetString(922962697));
            System.Console.Write(StringResources.GetString(922962635));
        }
        else
        {
            System.Console.Write(StringResources.GetString(922962564));
            System.Console.Write(StringResources.GetString(922962533));
            System.Console.Write(StringResources.GetString(922962496));
            System.Console.Write(StringResources.GetString(922962459));
            System.Console.Write(StringResources.GetString(922962410));
            System.Console.Write(StringResources.GetString(922962371));
            System.Console.Write(StringResources.GetString(922962300));
            System.Console.Write(StringResources.GetString(922962264));
            System.Console.Write(StringResources.GetString(922962192));
            System.Console.Write(StringResources.GetString(922962172));
            System.Console.Write(StringResources.GetString(922962126));
            System.Console.Write(StringResources.GetString(922962078));
        }

        return 0;
    }

    /// <summary>
    /// args[1] is the input path and args[0] the output path; argCount, not args.Length, decides
    /// whether args[1] is read.
    /// </summary>
    public static int Convert(int argCount, string[] args)
    {
        string inputPath = string.Empty;
        string versionName = string.Empty;
        string outputPath = string.Empty;
        WriteContext context = new WriteContext();
        FormatVersion defaultVersion = FormatVersion.Release2000;
        int argIndex = 1;
        aay.abd options = default(aay.abd);
        new aay();
        if (argIndex < argCount)
        {
            inputPath = args[argIndex].ToString();
            if (versionName != string.Empty && versionName != null && DefaultSettings.DefaultSetting24 == 1)
            {
                if (inputPath.Contains(StringResources.GetString(922961930)) || inputPath.Contains(StringResources.GetString(922961918)))
                {
                    versionName = StringResources.GetString(922930527);
                }
                else if (inputPath.Contains(StringResources.GetString(922961906)) || inputPath.Contains(StringResources.GetString(922961894)))
                {
                    versionName = StringResources.GetString(922961882);
                }
                else if (inputPath.Contains(StringResources.GetString(922961871)) || inputPath.Contains(StringResources.GetString(922961860)))
                {
                    versionName = StringResources.GetString(922961849);
                }
            }
        }

        FontFile font = new FontFile();
        font.Height = defaultLevel;
        // The stream and its length go into the write context for later steps; with no input path
        // nothing is opened.
        if (inputPath != string.Empty && inputPath != null)
        {
            context.vwk = File.OpenRead(inputPath);
            context.vwf = context.vwk.Length;
        }

        // All remaining work, including reading args[0], happens only when DefaultSetting24 is 0.
        if (DefaultSettings.DefaultSetting24 == 0)
        {
            // CompareTo here uses culture-sensitive ordering. Depending on how the version name or
            // input path sorts against the resource strings, the context and font go to
            // ArgumentDecoder.yax, or the stream is closed.
            if ((versionName != string.Empty && versionName != null && versionName.CompareTo(StringResources.GetString(922930527)) > 0) || (inputPath != string.Empty && inputPath != null && inputPath.CompareTo(StringResources.GetString(922961930)) > 0))
            {
                ArgumentDecoder.yax(context, font);
            }
            else if (!((versionName != string.Empty && versionName != null && versionName.CompareTo(StringResources.GetString(922961882)) > 0) || (inputPath != string.Empty && inputPath != null && versionName.CompareTo(StringResources.GetString(922961882)) > 0))
                && !((versionName != string.Empty && versionName != null && versionName.CompareTo(StringResources.GetString(922961849)) > 0) || (inputPath != string.Empty && inputPath != null && inputPath.CompareTo(StringResources.GetString(922961871)) > 0))
                && inputPath != string.Empty && inputPath != null)
            {
                context.vwk.Close();
            }

            FormatVersion version;
            // Char-map values from 21 to 24 are kept and any other value falls back to
            // Release2000; the chosen version is stored in both the char map and the context.
            if ((int)font.CharMap.dje_zGBEFT5XBRRTX6UQ_ejd < 21 || (int)font.CharMap.dje_zGBEFT5XBRRTX6UQ_ejd >= 25)
            {
                font.CharMap.dje_zSSJR9MXT_ejd = version = defaultVersion;
                context.vwl = version;
            }
            else
            {
                font.CharMap.dje_zSSJR9MXT_ejd = version = font.CharMap.dje_zGBEFT5XBRRTX6UQ_ejd;
                context.vwl = version;
            }

            // args[0] is read here even when no input path was given.
            outputPath = args[0].ToString();
            ObjectFactory.nbi(outputPath, font);
        }

        return 0;
    }
}

internal sealed class SurfaceFitter
{
    public SurfaceFitter()
    {
    }

    /// <summary>
    /// Finds the parameter along the triangle's line that minimizes the curve's objective and
    /// writes that point into c.
    /// </summary>
    public void Fit(Geometry2 a, Triangle4 b, double[] c, double d, double e)
    {
        double low = 0.0;
        double mid = 0.0;
        double high = 0.0;
        double minimum = 0.0;
        SurfaceFitter.ParametricCurve curve = new SurfaceFitter.ParametricCurve(a, b);
        Triangle4.ComputeCotangents(a, 0u, b.ipc(), ref low, ref mid, ref high);
        double smallest = MeshUtilities2.Min3(low, mid, high);
        double largest = MeshUtilities2.Max3(low, mid, high);
        // The search bracket starts at sqrt(2/3 · smallest) and sqrt(largest); for example, values
        // 6 and 16 give 2 and 4.
        low = Math.Sqrt(0.6666666666666666 * smallest);
        high = Math.Sqrt(largest);
        // The first pass, limited by 10, refines low, minimum and high in place. The second pass
        // then uses -e and e times the updated bracket width, so the call order matters. d is
        // threaded through both by reference.
        Minimizer.FindMinimumByHandle(ref low, ref minimum, ref high, curve, 10u, ref d);
        Minimizer.FindMinimumBrent(ref low, ref minimum, ref high, curve, -e, e * (high - low), ref d);
        // The uint argument is ignored, and c must hold at least three entries.
        curve.Evaluate(minimum, 0u, c);
    }

    /// <summary>
    /// A line through a triangle, used by the minimizers as a one-variable objective.
    /// </summary>
    internal sealed class ParametricCurve : ProductIntegrator.LogLikelihoodTerm
    {
        /// <summary>
        /// Local copy of the triangle's three nodes, one per row, so evaluation reads only this
        /// copy.
        /// </summary>
        private Matrix2 vertices = new Matrix2(3u, 3u);

        private double[] origin = new double[3];

        private double[] direction = new double[3];

        private Triangle4 triangle = new Triangle4();

        public ParametricCurve(Geometry2 a, Triangle4 b)
        {
            for (uint num = 0u; num < 3u; num++)
            {
                // Copies node num of b, as located in a, into row num of vertices.
                VectorKernels.CopyThree(a.rif(b.NodeAt(num)), a, vertices.uxz(num), vertices);
            }

            // Refers to the local rows 0, 1 and 2 instead of the source node numbers.
            triangle = new Triangle4(0u, 1u, 2u);
            triangle.AverageValues(vertices, origin);
            triangle.ComputeUnitGradient(vertices, ref direction);
            // The swap comes after origin and direction are computed, so those use the 0, 1, 2
            // order while Evaluate(double) sees the swapped order.
            triangle.SwapFirstLast();
        }

        public void Evaluate(double a, uint __, double[] c)
        {
            for (uint num = 0u; num < 3u; num++)
            {
                // Point = origin + a·direction, so a = 0 yields the origin itself.
                c[num] = origin[num] + a * direction[num];
            }
        }

        public override double Evaluate(double a)
        {
            // A fresh array per call keeps evaluations independent; the returned value comes from
            // the local vertices, the triangle's nodes and that point.
            double[] array = new double[3];
            Evaluate(a, 0u, array);
            return TetraElement.__n6557424cd8b74f629c45ed5a(vertices, 0u, triangle.ipc(), 0u, array);
        }
    }
}

