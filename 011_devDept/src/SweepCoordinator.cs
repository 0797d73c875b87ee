    /// <summary>
    /// Works on an n by n eigenvector array split at cutPoint. It validates the arguments, divides
    /// work and iwork into sections of n entries, gathers the rows on either side of the cut into a
    /// z vector and passes everything to the eigen solver. If that step leaves deflatedCount
    /// nonzero, the block solver runs and the result writer merges two runs of eigenvalues into
    /// permutation. Otherwise permutation becomes the identity. Each stage reports its status
    /// through info.
    /// </summary>
    internal sealed class SweepCoordinator
    {
        private WorkspaceBuffer workspace;
        private TridiagonalEigenSolver eigenSolver;
        private BlockSolver3 blockSolver;
        private ResultWriter resultWriter;
        private ErrorLog errorLog;

        public SweepCoordinator(WorkspaceBuffer workspace, TridiagonalEigenSolver eigenSolver, BlockSolver3 blockSolver, ResultWriter resultWriter, ErrorLog errorLog)
        {
            this.workspace = workspace;
            this.eigenSolver = eigenSolver;
            this.blockSolver = blockSolver;
            this.resultWriter = resultWriter;
            this.errorLog = errorLog;
        }


        /// <summary>
        /// Builds the full object graph. One WorkspaceBuffer, ResultWriter and ErrorLog are shared
        /// by the coordinator, the eigen solver and the block solver, while one Context,
        /// StringMatcher, LayoutConverter and AdapterFactory feed several collaborators.
        /// </summary>
        public SweepCoordinator()
        {
            StringMatcher matcher;
            ErrorLog log;
            WorkspaceBuffer buffer = new WorkspaceBuffer();
            AdapterFactory adapterFactory;
            ResultWriter writer;
            LayoutConverter layoutConverter;
            PivotFinder pivotFinder = new PivotFinder();
            matcher = new StringMatcher();
            Context context = new Context();
            MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
            writer = new ResultWriter();
            BoundsChecker boundsChecker = new BoundsChecker();
            MatrixColumnScaler columnScaler = new MatrixColumnScaler();
            log = new ErrorLog();
            VectorMath4 vectorMath = new VectorMath4();
            TangentSolver tangentSolver = new TangentSolver();
            MachineParameters machineParameters = new MachineParameters(context);
            ArrayReader arrayReader = new ArrayReader(context);
            LevelEstimator levelEstimator = new LevelEstimator(context);
            Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
            adapterFactory = new AdapterFactory(matcher, pipeline);
            layoutConverter = new LayoutConverter(matcher);
            TridiagonalEigenSolver solver = new TridiagonalEigenSolver(pivotFinder, adapterFactory, magnitudeCalculator, buffer, layoutConverter, writer, boundsChecker, columnScaler, log);
            Builder builder = new Builder(matcher, log);
            ChannelSource channelSource = new ChannelSource(adapterFactory);
            SplineSolver splineSolver = new SplineSolver(adapterFactory, tangentSolver, channelSource);
            AuxiliaryRoutines auxiliaryRoutines = new AuxiliaryRoutines(matcher);
            BlockSolver3 block = new BlockSolver3(context, vectorMath, buffer, builder, layoutConverter, splineSolver, auxiliaryRoutines, log);
            workspace = buffer;
            eigenSolver = solver;
            blockSolver = block;
            resultWriter = writer;
            errorLog = log;
        }


        public void RunSweep(int n, ref double[] eigenvalues, int valuesOffset, ref double[] eigenvectors, int vectorsOffset, int leadingDim, ref int[] permutation, int permutationOffset, ref double rho, int cutPoint, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
        {
            int workBase, iworkBase;
            int columnTypeStart = 0;
            int i = 0;
            int zStart;
            int lambdaStart = 0;
            int indexCStart, q2Start, wStart, deflatedCount;
            int indexStart = 0;
            indexCStart = 0;
            int cutPlusOne;
            int indexPStart = 0;
            q2Start = 0;
            int solveStart = 0;
            wStart = 0;
            zStart = 0;
            deflatedCount = 0;
            int firstCount = 0;
            int secondCount = 0;
            cutPlusOne = 0;
            // Addressing is column-major and 1-based, so entry (r, c) sits at r + c*leadingDim +
            // vectorsBase; with leadingDim 4 and offset 0, entry (2, 3) maps to 2 + 12 - 5 = 9.
            int vectorsBase = -1 - leadingDim + vectorsOffset;
            int permutationBase = -1 + permutationOffset;
            workBase = -1 + workOffset;
            iworkBase = -1 + iworkOffset;
            info = 0;
            if (n < 0)
            {
                info = -1;
            }
            else if (leadingDim < System.Math.Max(1, n))
            {
                info = -4;
            }
            else if (System.Math.Min(1, n / 2) > cutPoint || n / 2 < cutPoint)
            {
                info = -7;
            }
            if (info != 0)
            {
                errorLog.ReportIllegalValue(StringResources.GetString(923159726), -info);
                return;
            }
            if (n == 0)
            {
                return;
            }
            // Each section is n entries long except q2, which runs to the end of work. For n = 4,
            // z is 1..4, lambda 5..8, w 9..12 and q2 starts at 13, while iwork holds index,
            // indexC, columnType and indexP at 1, 5, 9 and 13.
            zStart = 1;
            lambdaStart = zStart + n;
            wStart = lambdaStart + n;
            q2Start = wStart + n;
            indexStart = 1;
            indexCStart = indexStart + n;
            columnTypeStart = indexCStart + n;
            indexPStart = columnTypeStart + n;
            // Starting at entry (cutPoint, 1) with stride leadingDim, this gathers the last row of
            // the leading cutPoint by cutPoint block into z.
            workspace.CopyVector(cutPoint, eigenvectors, cutPoint + leadingDim + vectorsBase, leadingDim, ref work, zStart + workBase, 1);
            cutPlusOne = cutPoint + 1;
            // Appends the first row of the trailing block, starting from entry (cutPlusOne,
            // cutPlusOne), so that z holds n values.
            workspace.CopyVector(n - cutPoint, eigenvectors, cutPlusOne + cutPlusOne * leadingDim + vectorsBase, leadingDim, ref work, zStart + cutPoint + workBase, 1);
            // The same work and iwork arrays are passed several times with the section offsets
            // above, so the sections must not overlap. The call sets deflatedCount and info and
            // may change rho.
            eigenSolver.ComputeEigenvalues(ref deflatedCount, n, cutPoint, ref eigenvalues, valuesOffset, ref eigenvectors, vectorsOffset, leadingDim, ref permutation, permutationOffset, ref rho, ref work, zStart + workBase, ref work, lambdaStart + workBase, ref work, wStart + workBase, ref work, q2Start + workBase, ref iwork, indexStart + iworkBase, ref iwork, indexCStart + iworkBase, ref iwork, indexPStart + iworkBase, ref iwork, columnTypeStart + iworkBase, ref info);
            // A nonzero info from the eigen step skips every later step.
            if (info == 0)
            {
                if (deflatedCount != 0)
                {
                    // Three counts written at columnTypeStart size the q2 data. With cutPoint 2, n
                    // 5 and counts 1, 2, 1, the block solver's scratch starts 3*2 + 3*3 = 15
                    // entries past q2Start.
                    solveStart = (iwork[columnTypeStart + iworkBase] + iwork[columnTypeStart + 1 + iworkBase]) * cutPoint + (iwork[columnTypeStart + 1 + iworkBase] + iwork[columnTypeStart + 2 + iworkBase]) * (n - cutPoint) + q2Start;
                    blockSolver.SolveBlock(deflatedCount, n, cutPoint, ref eigenvalues, valuesOffset, ref eigenvectors, vectorsOffset, leadingDim, rho, ref work, lambdaStart + workBase, work, q2Start + workBase, iwork, indexCStart + iworkBase, iwork, columnTypeStart + iworkBase, ref work, wStart + workBase, ref work, solveStart + workBase, ref info);
                    if (info == 0)
                    {
                        firstCount = deflatedCount;
                        secondCount = n - deflatedCount;
                        // Merges the first deflatedCount eigenvalues with the remaining n -
                        // deflatedCount into permutation, passing strides 1 and -1 for the two
                        // runs.
                        resultWriter.MergeSorted(firstCount, secondCount, eigenvalues, valuesOffset, 1, -1, ref permutation, permutationOffset);
                        return;
                    }
                }
                else
                {
                    // When deflatedCount is zero, permutation becomes the identity 1..n.
                    i = 1;
                    for (; i <= n; i++)
                    {
                        permutation[i + permutationBase] = i;
                    }
                }
            }
        }
    }
