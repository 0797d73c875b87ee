/*
 * Runs a staged solve on banded matrix storage by calling eight collaborator components, which are
 * either supplied to one constructor or built and wired together by the other. ComputeBlock first
 * validates sizes and leading dimensions, reports the first bad argument through the error log,
 * and works out the workspace it needs, answering a size query without solving. It then calls the
 * mesh solver, the finalizer, two solves through the boundary checker, a matrix multiply and the
 * finish step in a fixed order, passing x, y, b and parts of work between them. Finally it records
 * the workspace used in work's first slot.
 */
using System;

#nullable disable
/// <summary>
/// Drives a refinement step on a banded linear system using the injected solver components.
/// </summary>
internal sealed class SolverHost2
{
  /// <summary>
  /// The eight collaborators are fixed at construction and used only by ComputeBlock; the error log
  /// receives argument errors.
  /// </summary>
  private WorkspaceBuffer workspaceBuffer;
  private MatrixMultiplier matrixMultiplier;
  private MeshSolver2 meshSolver;
  private Finalizer finalizer;
  private FinishStep finishStep;
  private BoundaryChecker boundaryChecker;
  private ErrorLog errorLog;
  private BufferPool2 bufferPool;

  public SolverHost2(
    WorkspaceBuffer lapackFunctions,
    MatrixMultiplier blasFunctions,
    MeshSolver2 cholesky,
    Finalizer ldlt,
    FinishStep lu,
    BoundaryChecker trtri,
    ErrorLog berr,
    BufferPool2 berr2)
  {
    // Stores each supplied component as given; nothing is checked or created here.
    this.workspaceBuffer = lapackFunctions;
    this.matrixMultiplier = blasFunctions;
    this.meshSolver = cholesky;
    this.finalizer = ldlt;
    this.finishStep = lu;
    this.boundaryChecker = trtri;
    this.errorLog = berr;
    this.bufferPool = berr2;
  }

  public SolverHost2()
  {
    // Builds the whole component graph, sharing one string matcher, one error log, one context,
    // one workspace buffer and one buffer pool among the components that take them. The log kept
    // in the field is therefore the same one the sub-solvers receive.
    WorkspaceBuffer workspace = new WorkspaceBuffer();
    StringMatcher matcher = new StringMatcher();
    ErrorLog log = new ErrorLog();
    Context context = new Context();
    MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
    VectorMath4 vectorMath = new VectorMath4();
    MatrixColumnScaler columnScaler = new MatrixColumnScaler();
    ArrayPool arrayPool = new ArrayPool();
    TimerSource timerSource = new TimerSource();
    MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
    BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
    MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
    MachineParameters machineParameters = new MachineParameters(context);
    ArrayReader arrayReader = new ArrayReader(context);
    LevelEstimator levelEstimator = new LevelEstimator(context);
    Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
    Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitudeCalculator, vectorMath, columnScaler);
    DecompositionDriver decomposition = new DecompositionDriver(updater, dispatcher, log);
    Builder builder = new Builder(matcher, log);
    GradientCalc gradient = new GradientCalc(matcher, log);
    Assembler2 assembler = new Assembler2(matcher, workspace, builder, gradient);
    TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
    ColumnSolver columnSolver = new ColumnSolver(multiplier, triangularSolver, matcher);
    BufferPool2 pool = new BufferPool2(arrayPool, timerSource);
    BandCalc bandCalc = new BandCalc(decomposition, assembler, columnSolver, log, pool);
    BlockedSolver blockedSolver = new BlockedSolver(new BlockSolverCore(updater, dispatcher, log), assembler, columnSolver, log, pool);
    Balancer balancer = new Balancer(matcher, updater, log);
    Finalizer finalizerStep = new Finalizer(matcher, pool, assembler, columnSolver, balancer, log);
    MeshSolver2 solver = new MeshSolver2(bandCalc, blockedSolver, finalizerStep, log, pool);
    TriangularSolverDriver triangularDriver = new TriangularSolverDriver(matcher, updater, log);
    FinishStep finish = new FinishStep(matcher, pool, assembler, columnSolver, triangularDriver, log);
    SplitHelper splitHelper = new SplitHelper(matcher, log);
    BoundaryChecker checker = new BoundaryChecker(matcher, splitHelper, log);
    this.workspaceBuffer = workspace;
    this.matrixMultiplier = multiplier;
    this.meshSolver = solver;
    this.finalizer = finalizerStep;
    this.finishStep = finish;
    this.boundaryChecker = checker;
    this.errorLog = log;
    this.bufferPool = pool;
  }

  public void ComputeBlock(
    int n,
    int kl,
    int ku,
    ref double[] ab,
    int abIndex,
    int ldab,
    ref double[] afb,
    int afbIndex,
    int ldafb,
    ref double[] x,
    int xIndex,
    ref double[] b,
    int bIndex,
    ref double[] y,
    int yIndex,
    ref double[] work,
    int workIndex,
    int lengthworkBerr,
    ref int info)
  {
    bool workQuery = false;
    int usedWork = 0;
    int minimumWork = 0;
    int blockSize = 0;
    int optimalWork = 0;
    // The offsets let 1-based positions index arrays that start at the given index; for example,
    // xIndex 5 gives xOffset 4, so x[1 + xOffset] is x[5]. afbOffset also subtracts one leading
    // dimension, so row 1 of column 1 lands on afbIndex.
    int afbOffset = -1 - ldafb + afbIndex;
    int xOffset = -1 + xIndex;
    int yOffset = -1 + yIndex;
    int workOffset = -1 + workIndex;
    info = 0;
    // bandWidth is the smaller of n and ku; for example, n = 10 and ku = 4 give 4.
    int bandWidth = Math.Min(n, ku);
    // A length of −1 marks a workspace query: arguments are checked and the optimal size is
    // written, but nothing is solved.
    workQuery = lengthworkBerr == -1;
    // info becomes the negated position of the first bad argument in the checked order; for
    // example, kl greater than n gives −2.
    if (n < 0)
      info = -1;
    else if (kl < 0 || kl > n)
      info = -2;
    else if (ku < 0 || ku < n - kl)
      info = -3;
    else if (ldab < Math.Max(1, n))
      info = -5;
    else if (ldafb < Math.Max(1, n))
      info = -7;
    if (info == 0)
    {
      if (n == 0)
      {
        minimumWork = 1;
        optimalWork = 1;
      }
      else
      {
        int firstBlock = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160361), StringResources.GetString(923160859), n, kl, -1, -1);
        int secondBlock = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160226), StringResources.GetString(923160859), n, kl, -1, -1);
        int thirdBlock = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160348), StringResources.GetString(923160859), n, kl, ku, -1);
        int fourthBlock = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160213), StringResources.GetString(923160859), n, kl, ku, -1);
        // The block size is the largest of four values from ResolveParameter, each keyed by
        // resource strings and by n and kl, with ku added for the last two.
        blockSize = Math.Max(firstBlock, Math.Max(secondBlock, Math.Max(thirdBlock, fourthBlock)));
        // Example: n = 10, kl = 3, ku = 7 and block size 32 give a minimum of 20 and an optimum of
        // 3 + 7 + 10·32 = 330.
        minimumWork = kl + n + ku;
        optimalWork = kl + bandWidth + Math.Max(n, ku) * blockSize;
      }
      // The optimum is written before the length check, so queries and too-short calls both
      // receive it.
      work[1 + workOffset] = (double) optimalWork;
      if (lengthworkBerr < minimumWork && !workQuery)
        info = -12;
    }
    if (info != 0)
    {
      // The positive argument position is reported and the method returns with info still
      // negative.
      this.errorLog.ReportIllegalValue(StringResources.GetString(923159920), -info);
    }
    else
    {
      if (workQuery)
        return;
      if (n == 0)
        return;
      // work is split into positions 1..kl, the next bandWidth positions from kl + 1, and the
      // remainder from kl + bandWidth + 1, whose length is the given length minus kl + bandWidth
      // and which serves as scratch. After each call the scratch's first slot holds a size, and
      // the largest is kept in usedWork.
      this.meshSolver.Solve(n, kl, ku, ref ab, abIndex, ldab, ref work, workIndex, ref afb, afbIndex, ldafb, ref work, kl + 1 + workOffset, ref work, kl + bandWidth + 1 + workOffset, lengthworkBerr - kl - bandWidth, ref info);
      usedWork = (int) work[kl + bandWidth + 1 + workOffset];
      this.finalizer.ApplyFilter(StringResources.GetString(923160654), StringResources.GetString(923160564), n, 1, kl, ref ab, abIndex, ldab, work, workIndex, ref x, xIndex, Math.Max(1, n), ref work, kl + bandWidth + 1 + workOffset, lengthworkBerr - kl - bandWidth, ref info);
      usedWork = Math.Max(usedWork, Convert.ToInt32(Math.Truncate(work[kl + bandWidth + 1 + workOffset])));
      if (n > kl)
      {
        // When n exceeds kl, the trailing n − kl entries of x are solved against a block of afb. A
        // positive info is replaced by 1 and the method returns, leaving the outputs partly
        // written.
        this.boundaryChecker.CheckAndSolve(StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923159907), n - kl, 1, afb, kl + 1 + (kl + ku - n + 1) * ldafb + afbOffset, ldafb, ref x, kl + 1 + xOffset, n - kl, ref info);
        if (info > 0)
        {
          info = 1;
          return;
        }
        // The solved entries are copied into y starting at position kl + ku − n + 1.
        this.workspaceBuffer.CopyVector(n - kl, x, kl + 1 + xOffset, 1, ref y, kl + ku - n + 1 + yOffset, 1);
      }
      // Zeroes the leading kl + ku − n entries of y, which the copy does not fill. With n = 10, kl
      // = 3 and ku = 8 only the first entry is cleared, and none are when kl + ku equals n.
      int index = 1;
      while (index <= kl + ku - n)
      {
        y[index + yOffset] = 0.0;
        ++index;
      }
      // Combines a kl by n − kl block of afb with the filled part of y into x's first kl entries,
      // using the scale factors −1.0 and 1.0.
      this.matrixMultiplier.Multiply(StringResources.GetString(923160699), kl, n - kl, -1.0, afb, 1 + (kl + ku - n + 1) * ldafb + afbOffset, ldafb, y, kl + ku - n + 1 + yOffset, 1, 1.0, ref x, xIndex, 1);
      if (kl > 0)
      {
        // The first kl entries are then solved against ab; a positive info is replaced by 2 and
        // the method returns.
        this.boundaryChecker.CheckAndSolve(StringResources.GetString(923160591), StringResources.GetString(923159892), StringResources.GetString(923159907), kl, 1, ab, abIndex, ldab, ref x, xIndex, kl, ref info);
        if (info > 0)
        {
          info = 2;
          return;
        }
        // The first kl entries of x are copied into b.
        this.workspaceBuffer.CopyVector(kl, x, xIndex, 1, ref b, bIndex, 1);
      }
      this.finishStep.MultiplyBlocked(StringResources.GetString(923160654), StringResources.GetString(923160564), ku, 1, bandWidth, ref afb, Math.Max(1, n - ku + 1) + ldafb + afbOffset, ldafb, work, kl + 1 + workOffset, ref y, yIndex, Math.Max(1, ku), ref work, kl + bandWidth + 1 + workOffset, lengthworkBerr - kl - bandWidth, ref info);
      // The final size is kl + bandWidth plus the largest scratch use any step reported; for
      // example, kl 3, bandWidth 7 and scratch 40 give 50.
      work[1 + workOffset] = (double) (kl + bandWidth + Math.Max(usedWork, Convert.ToInt32(Math.Truncate(work[kl + bandWidth + 1 + workOffset]))));
    }
  }
}
