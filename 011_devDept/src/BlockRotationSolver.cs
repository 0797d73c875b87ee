/*
 * Swaps two adjacent diagonal blocks, each 1 or 2 wide, inside a square matrix held column-major
 * in a flat array, and can apply the same transforms to a second matrix of vectors. Two 1-by-1
 * blocks are swapped directly with one rotation. Larger pairs are first copied into a 4-by-4
 * scratch block, where a small solver result is turned into one or two three-element reflectors.
 * The swapped scratch block is then checked against a tolerance, and only if it passes are the
 * reflectors applied to the real matrix and vectors. Any resulting 2-by-2 block is finally
 * re-standardized through another rotation.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Runtime.CompilerServices;


/// <summary>
/// Holds its collaborators and small scratch buffers as instance state, so concurrent calls on one
/// instance would share and overwrite those buffers.
/// </summary>
internal sealed class BlockRotationSolver
{
    private AdapterFactory adapterFactory;
    private NormCalculator normCalculator;
    private LayoutConverter layoutConverter;
    private ColumnIndex columnIndex;
    private Dispatcher2 dispatcher;
    private Applier applier;
    private SignalRotator signalRotator;
    private InterpolationSolver interpolationSolver;
    private BoundsChecker boundsChecker;

    public BlockRotationSolver(AdapterFactory factory, NormCalculator norm, LayoutConverter converter, ColumnIndex index, Dispatcher2 dispatch, Applier apply, SignalRotator rotator, InterpolationSolver solver, BoundsChecker checker)
    {
        adapterFactory = factory;
        normCalculator = norm;
        layoutConverter = converter;
        columnIndex = index;
        dispatcher = dispatch;
        applier = apply;
        signalRotator = rotator;
        interpolationSolver = solver;
        boundsChecker = checker;
    }

    /// <summary>
    /// Builds the whole collaborator graph itself: one matcher and one context are shared by
    /// several helpers, and the context also feeds the pipeline that the adapter factory wraps.
    /// </summary>
    public BlockRotationSolver()
    {
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        AdapterFactory factory;
        MagnitudeCalculator magnitude;
        ErrorLog log;
        SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
        magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        log = new ErrorLog();
        PivotFinder pivotFinder = new PivotFinder();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        VectorSwapper swapper = new VectorSwapper();
        BoundsChecker checker = new BoundsChecker();
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        factory = new AdapterFactory(matcher, pipeline);
        NormCalculator norm = new NormCalculator(sumOfSquares, matcher);
        LayoutConverter converter = new LayoutConverter(matcher);
        ColumnIndex index = new ColumnIndex(factory, magnitude);
        Dispatcher2 dispatch = new Dispatcher2(factory, magnitude, vectorMath, columnScaler);
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        Applier apply = new Applier(matcher, multiplier, bandMultiplier);
        SignalRotator rotator = new SignalRotator(factory);
        InterpolationSolver solver = new InterpolationSolver(pivotFinder, factory, workspace, swapper);
        this.adapterFactory = factory; this.normCalculator = norm; this.layoutConverter = converter; this.columnIndex = index;
        this.dispatcher = dispatch; this.applier = apply; this.signalRotator = rotator; this.interpolationSolver = solver; this.boundsChecker = checker;
    }

    /// <summary>
    /// 4-by-4 column-major scratch copy of the two blocks (leading dimension 4), read through
    /// blockBase = -5 so that block(i,j) sits at (i-1)+(j-1)*4; for example block(2,2) is index 5.
    /// </summary>
    private double[] block = new double[16];
    /// <summary>
    /// Three-element reflector buffers, read 1-based through a base of -1; the two-reflector case
    /// uses firstReflector and secondReflector.
    /// </summary>
    private double[] reflector = new double[3];
    private double[] firstReflector = new double[3];
    private double[] secondReflector = new double[3];
    /// <summary>
    /// Solver output, 2-by-2 column-major with leading dimension 2, read as solution(i,j) = i + 2j
    /// - 3; for example solution(1,2) is index 2.
    /// </summary>
    private double[] solution = new double[4];

    /// <summary>
    /// start is the 1-based index of the first block's first row, size1 and size2 are the block
    /// widths, and info is set to 1 when the swap fails the residual check. In that case the matrix
    /// and vectors are left unchanged.
    /// </summary>
    public void RotatePanel(bool wantVectors, int order, ref double[] matrix, int matrixOffset, int matrixStride, ref double[] vectors, int vectorsOffset, int vectorsStride, int start, int size1, int size2, ref double[] work, int workOffset, ref int info)
    {
        int matrixBase, third, second, blockBase, fourth, reflectorOffset, reflectorBase;
        double tau;
        int vectorsBase;
        double cosine, sine;
        int blockOffset, firstReflectorBase, solutionBase;
        double t11, firstTau;
        int secondReflectorBase, blockSize;
        double secondTau;
        int firstReflectorOffset, secondReflectorOffset;
        double scale, threshold, eps, t22, t33, temp;
        int caseIndex;
        double blockNorm, smallNum;
        int solutionOffset;
        int solveInfo = 0;
        second = 0;
        third = 0;
        fourth = 0;
        caseIndex = 0;
        blockSize = 0;
        cosine = 0;
        blockNorm = 0;
        eps = 0;
        scale = 0;
        smallNum = 0;
        sine = 0;
        t11 = 0;
        t22 = 0;
        t33 = 0;
        tau = 0;
        firstTau = 0;
        secondTau = 0;
        temp = 0;
        threshold = 0;
        double eig1Im = 0;
        double eig2Im = 0;
        double eig1Re = 0;
        double eig2Re = 0;
        double residual = 0;
        blockOffset = 0;
        blockBase = -5;
        reflectorOffset = 0;
        reflectorBase = -1;
        firstReflectorOffset = 0;
        firstReflectorBase = -1;
        secondReflectorOffset = 0;
        secondReflectorBase = -1;
        solutionOffset = 0;
        solutionBase = -3;
        // With this base, matrix(i,j) addresses matrixOffset + (i-1) + (j-1)*matrixStride, so the
        // 1-based indexing used below maps onto the flat array.
        matrixBase = -1 - matrixStride + matrixOffset;
        vectorsBase = -1 - vectorsStride + vectorsOffset;
        info = 0;
        // Empty sizes, or a first block that would run past the matrix, return with info 0 and
        // change nothing.
        if (order == 0 || size1 == 0 || size2 == 0)
        {
            return;
        }
        if (start + size1 > order)
        {
            return;
        }
        second = start + 1;
        third = start + 2;
        fourth = start + 3;
        // Two 1-by-1 blocks: the rotation is built from the coupling entry and the difference of
        // the diagonal entries, and the two diagonal values are then exchanged explicitly.
        if (size1 == 1 & size2 == 1)
        {
            t11 = matrix[(start + start * matrixStride + matrixBase)];
            t22 = matrix[(second + second * matrixStride + matrixBase)];
            signalRotator.ComputeScaledRotation(matrix[(start + second * matrixStride + matrixBase)], t22 - t11, ref cosine, ref sine, ref temp);
            // The trailing update covers columns start+2 through order, order-start-1 columns in
            // all, and only exists when such columns are present.
            if (third <= order)
            {
                boundsChecker.ApplyRotation(order - start - 1, ref matrix, start + third * matrixStride + matrixBase, matrixStride, ref matrix, second + third * matrixStride + matrixBase, matrixStride, cosine, sine);
            }
            // Updates the start-1 entries above the block in the two affected columns.
            boundsChecker.ApplyRotation(start - 1, ref matrix, 1 + start * matrixStride + matrixBase, 1, ref matrix, 1 + second * matrixStride + matrixBase, 1, cosine, sine);
            matrix[(start + start * matrixStride + matrixBase)] = t22;
            matrix[(second + second * matrixStride + matrixBase)] = t11;
            if (wantVectors)
            {
                // The vectors receive the same rotation on both full columns.
                boundsChecker.ApplyRotation(order, ref vectors, 1 + start * vectorsStride + vectorsBase, 1, ref vectors, 1 + second * vectorsStride + vectorsBase, 1, cosine, sine);
            }
            return;
        }
        // Everything below works on a copy, so a failed residual check can return before the real
        // matrix is touched.
        blockSize = size1 + size2;
        layoutConverter.Copy(StringResources.GetString(923160291), blockSize, blockSize, matrix, (start + start * matrixStride + matrixBase), matrixStride, ref block, blockOffset, 4);
        blockNorm = normCalculator.ComputeNorm(StringResources.GetString(923159611), blockSize, blockSize, block, blockOffset, 4, ref work, workOffset);
        eps = adapterFactory.GetParameter(StringResources.GetString(923160888));
        smallNum = adapterFactory.GetParameter(StringResources.GetString(923160720)) / eps;
        // The tolerance scales with the norm of the copied block but never drops below smallNum.
        // For example, with blockNorm 2 and smallNum small, it becomes 20*eps.
        threshold = Math.Max(10 * eps * blockNorm, smallNum);
        // The inputs are the first diagonal block at (1,1), the second at (size1+1,size1+1) and
        // the off-diagonal block at (1,size1+1) of the copy. The outputs are a scale factor and a
        // size1-by-size2 result in solution.
        interpolationSolver.SolveInterpolation(false, false, -1, size1, size2, block, blockOffset, 4, block, (size1 + 1 + (size1 + 1) * 4 + blockBase), 4, block, (1 + (size1 + 1) * 4 + blockBase), 4, ref scale, ref solution, solutionOffset, 2, ref residual, ref solveInfo);
        // The index encodes the block sizes: (2,1) gives 2, (2,2) gives 3, and (1,2) gives 1,
        // which falls through to the final branch. The (1,1) pair was already handled above.
        caseIndex = size1 + size1 + size2 - 3;
        // size1 = 2, size2 = 1: one reflector is built from the negated result column and the
        // scale. It must carry the single diagonal value t33 to the top-left.
        if (caseIndex == 2)
        {
            reflector[(1 + reflectorBase)] = -solution[(3 + solutionBase)];
            reflector[(2 + reflectorBase)] = -solution[(4 + solutionBase)];
            reflector[(3 + reflectorBase)] = scale;
            dispatcher.GenerateReflector(3, ref reflector[(1 + reflectorBase)], ref reflector, 2 + reflectorBase, 1, ref tau);
            // GenerateReflector overwrites the head element, so it is reset to 1 before the
            // reflector is applied.
            reflector[(1 + reflectorBase)] = 1;
            t33 = matrix[(third + third * matrixStride + matrixBase)];
            applier.ApplyReflector(StringResources.GetString(923160904), 3, 3, reflector, reflectorOffset, tau, ref block, blockOffset, 4, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160765), 3, 3, reflector, reflectorOffset, tau, ref block, blockOffset, 4, ref work, workOffset);
            // The swapped copy must have near-zero entries at (2,1) and (3,1) and must hold t33 at
            // (1,1). Otherwise the swap is rejected with info = 1.
            if (Math.Max(Math.Abs(block[(6 + blockBase)]), Math.Max(Math.Abs(block[(7 + blockBase)]), Math.Abs(block[(5 + blockBase)] - t33))) > threshold)
            {
                info = 1;
                return;
            }
            // Judging by the arguments, one call covers rows 1 through third across the three
            // block columns, and the other covers the three block rows from column second to the
            // end.
            applier.ApplyReflector(StringResources.GetString(923160765), third, 3, reflector, reflectorOffset, tau, ref matrix, 1 + start * matrixStride + matrixBase, matrixStride, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160904), 3, order - start, reflector, reflectorOffset, tau, ref matrix, start + second * matrixStride + matrixBase, matrixStride, ref work, workOffset);
            // The entries below the new leading 1-by-1 block are set exactly rather than left as
            // rounding residue.
            matrix[(start + start * matrixStride + matrixBase)] = t33;
            matrix[(second + start * matrixStride + matrixBase)] = 0;
            matrix[(third + start * matrixStride + matrixBase)] = 0;
            if (wantVectors)
            {
                applier.ApplyReflector(StringResources.GetString(923160765), order, 3, reflector, reflectorOffset, tau, ref vectors, 1 + start * vectorsStride + vectorsBase, vectorsStride, ref work, workOffset);
            }
        }
        else if (caseIndex == 3)
        {
            firstReflector[(1 + firstReflectorBase)] = -solution[(3 + solutionBase)];
            firstReflector[(2 + firstReflectorBase)] = -solution[(4 + solutionBase)];
            firstReflector[(3 + firstReflectorBase)] = scale;
            dispatcher.GenerateReflector(3, ref firstReflector[(1 + firstReflectorBase)], ref firstReflector, 2 + firstReflectorBase, 1, ref firstTau);
            firstReflector[(1 + firstReflectorBase)] = 1;
            temp = -firstTau * (solution[(5 + solutionBase)] + firstReflector[(2 + firstReflectorBase)] * solution[(6 + solutionBase)]);
            secondReflector[(1 + secondReflectorBase)] = -temp * firstReflector[(2 + firstReflectorBase)] - solution[(6 + solutionBase)];
            secondReflector[(2 + secondReflectorBase)] = -temp * firstReflector[(3 + firstReflectorBase)];
            secondReflector[(3 + secondReflectorBase)] = scale;
            dispatcher.GenerateReflector(3, ref secondReflector[(1 + secondReflectorBase)], ref secondReflector, 2 + secondReflectorBase, 1, ref secondTau);
            secondReflector[(1 + secondReflectorBase)] = 1;
            applier.ApplyReflector(StringResources.GetString(923160904), 3, 4, firstReflector, firstReflectorOffset, firstTau, ref block, blockOffset, 4, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160765), 4, 3, firstReflector, firstReflectorOffset, firstTau, ref block, blockOffset, 4, ref work, workOffset);
            // The second reflector works on rows 2 to 4 and columns 2 to 4 of the copy, hence the
            // offsets to block(2,1) and block(1,2).
            applier.ApplyReflector(StringResources.GetString(923160904), 3, 4, secondReflector, secondReflectorOffset, secondTau, ref block, (6 + blockBase), 4, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160765), 4, 3, secondReflector, secondReflectorOffset, secondTau, ref block, (9 + blockBase), 4, ref work, workOffset);
            // The lower-left 2-by-2 part of the swapped copy, entries (3,1), (4,1), (3,2) and
            // (4,2), must fall below the tolerance.
            if (Math.Max(Math.Abs(block[(7 + blockBase)]), Math.Max(Math.Abs(block[(11 + blockBase)]), Math.Max(Math.Abs(block[(8 + blockBase)]), Math.Abs(block[(12 + blockBase)])))) > threshold)
            {
                info = 1;
                return;
            }
            // The first reflector acts on rows start through start+2 and columns 1 through
            // start+2. The second acts on rows second through start+3 and columns 1 through
            // start+3.
            applier.ApplyReflector(StringResources.GetString(923160904), 3, order - start + 1, firstReflector, firstReflectorOffset, firstTau, ref matrix, start + start * matrixStride + matrixBase, matrixStride, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160765), fourth, 3, firstReflector, firstReflectorOffset, firstTau, ref matrix, 1 + start * matrixStride + matrixBase, matrixStride, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160904), 3, order - start + 1, secondReflector, secondReflectorOffset, secondTau, ref matrix, second + start * matrixStride + matrixBase, matrixStride, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160765), fourth, 3, secondReflector, secondReflectorOffset, secondTau, ref matrix, 1 + second * matrixStride + matrixBase, matrixStride, ref work, workOffset);
            // The coupling entries below the new leading 2-by-2 block are zeroed exactly.
            matrix[(third + start * matrixStride + matrixBase)] = 0;
            matrix[(third + second * matrixStride + matrixBase)] = 0;
            matrix[(fourth + start * matrixStride + matrixBase)] = 0;
            matrix[(fourth + second * matrixStride + matrixBase)] = 0;
            if (wantVectors)
            {
                applier.ApplyReflector(StringResources.GetString(923160765), order, 3, firstReflector, firstReflectorOffset, firstTau, ref vectors, 1 + start * vectorsStride + vectorsBase, vectorsStride, ref work, workOffset);
                applier.ApplyReflector(StringResources.GetString(923160765), order, 3, secondReflector, secondReflectorOffset, secondTau, ref vectors, 1 + second * vectorsStride + vectorsBase, vectorsStride, ref work, workOffset);
            }
        }
        else
        {
            reflector[(1 + reflectorBase)] = scale;
            reflector[(2 + reflectorBase)] = solution[(3 + solutionBase)];
            reflector[(3 + reflectorBase)] = solution[(5 + solutionBase)];
            // Here the pivot is element 3 and the vector part starts at element 1, the mirror
            // image of the other branches.
            dispatcher.GenerateReflector(3, ref reflector[3 + reflectorBase], ref reflector, reflectorOffset, 1, ref tau);
            reflector[(3 + reflectorBase)] = 1;
            t11 = matrix[(start + start * matrixStride + matrixBase)];
            applier.ApplyReflector(StringResources.GetString(923160904), 3, 3, reflector, reflectorOffset, tau, ref block, blockOffset, 4, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160765), 3, 3, reflector, reflectorOffset, tau, ref block, blockOffset, 4, ref work, workOffset);
            // Row 3 of the swapped copy must hold near-zero entries at (3,1) and (3,2), and t11 at
            // (3,3).
            if (Math.Max(Math.Abs(block[(7 + blockBase)]), Math.Max(Math.Abs(block[(11 + blockBase)]), Math.Abs(block[(15 + blockBase)] - t11))) > threshold)
            {
                info = 1;
                return;
            }
            applier.ApplyReflector(StringResources.GetString(923160904), 3, order - start + 1, reflector, reflectorOffset, tau, ref matrix, start + start * matrixStride + matrixBase, matrixStride, ref work, workOffset);
            applier.ApplyReflector(StringResources.GetString(923160765), second, 3, reflector, reflectorOffset, tau, ref matrix, 1 + start * matrixStride + matrixBase, matrixStride, ref work, workOffset);
            // The new trailing 1-by-1 block at third is written exactly, with zeros to its left.
            matrix[(third + start * matrixStride + matrixBase)] = 0;
            matrix[(third + second * matrixStride + matrixBase)] = 0;
            matrix[(third + third * matrixStride + matrixBase)] = t11;
            if (wantVectors)
            {
                applier.ApplyReflector(StringResources.GetString(923160765), order, 3, reflector, reflectorOffset, tau, ref vectors, 1 + start * vectorsStride + vectorsBase, vectorsStride, ref work, workOffset);
            }
        }
        // A 2-by-2 block moved to the front now occupies start and second. Its standardizing
        // rotation is propagated to columns start+2 onward, to the rows above it, and to the
        // vectors.
        if (size2 == 2)
        {
            columnIndex.Standardize(ref matrix[(start + start * matrixStride + matrixBase)], ref matrix[(start + second * matrixStride + matrixBase)], ref matrix[(second + start * matrixStride + matrixBase)], ref matrix[(second + second * matrixStride + matrixBase)], ref eig1Re, ref eig1Im, ref eig2Re, ref eig2Im, ref cosine, ref sine);
            boundsChecker.ApplyRotation(order - start - 1, ref matrix, start + (start + 2) * matrixStride + matrixBase, matrixStride, ref matrix, second + (start + 2) * matrixStride + matrixBase, matrixStride, cosine, sine);
            boundsChecker.ApplyRotation(start - 1, ref matrix, 1 + start * matrixStride + matrixBase, 1, ref matrix, 1 + second * matrixStride + matrixBase, 1, cosine, sine);
            if (wantVectors)
            {
                boundsChecker.ApplyRotation(order, ref vectors, 1 + start * vectorsStride + vectorsBase, 1, ref vectors, 1 + second * vectorsStride + vectorsBase, 1, cosine, sine);
            }
        }
        // A 2-by-2 block moved to the back now begins at start+size2. For example, with start 5
        // and size2 1, it occupies rows 6 and 7.
        if (size1 == 2)
        {
            third = start + size2;
            fourth = third + 1;
            columnIndex.Standardize(ref matrix[(third + third * matrixStride + matrixBase)], ref matrix[(third + fourth * matrixStride + matrixBase)], ref matrix[(fourth + third * matrixStride + matrixBase)], ref matrix[(fourth + fourth * matrixStride + matrixBase)], ref eig1Re, ref eig1Im, ref eig2Re, ref eig2Im, ref cosine, ref sine);
            // Columns to the right of the moved block are updated only when the block does not end
            // at the last column.
            if (third + 2 <= order)
            {
                boundsChecker.ApplyRotation(order - third - 1, ref matrix, third + (third + 2) * matrixStride + matrixBase, matrixStride, ref matrix, fourth + (third + 2) * matrixStride + matrixBase, matrixStride, cosine, sine);
            }
            boundsChecker.ApplyRotation(third - 1, ref matrix, 1 + third * matrixStride + matrixBase, 1, ref matrix, 1 + fourth * matrixStride + matrixBase, 1, cosine, sine);
            if (wantVectors)
            {
                boundsChecker.ApplyRotation(order, ref vectors, 1 + third * vectorsStride + vectorsBase, 1, ref vectors, 1 + fourth * vectorsStride + vectorsBase, 1, cosine, sine);
            }
        }
    }
}

