/*
 * Splits a problem given by a diagonal d and an off-diagonal e of order n into small subproblems,
 * solves each one directly and merges the results back up a binary tree. SolveRecurrence checks
 * its arguments first. When n is at most smallSize it solves everything in one driver call;
 * otherwise it asks the workspace for node centres and left/right sizes in iwork, solves the
 * bottom nodes with the driver, then merges level by level through the computation pipeline. job 0
 * keeps only compact merge data in fixed places, while job 1 also fills u, vt and per-level
 * tables.
 */
using System;

internal sealed class SolverSetup
{
	private WorkspaceBuffer buffer;

	private ComputationPipeline pipeline;

	private SolverDriver2 driver;

	private Workspace workspace;

	private AuxiliaryRoutines auxiliary;

	private ErrorLog errorLog;

	/// <summary>
	/// Takes already built collaborators; SolveRecurrence calls into each of the six.
	/// </summary>
	public SolverSetup(WorkspaceBuffer buffer, ComputationPipeline pipeline, SolverDriver2 driver, Workspace workspace, AuxiliaryRoutines auxiliary, ErrorLog errorLog)
	{
		this.buffer = buffer;
		this.pipeline = pipeline;
		this.driver = driver;
		this.workspace = workspace;
		this.auxiliary = auxiliary;
		this.errorLog = errorLog;
	}

	public SolverSetup()
	{
		// Wires a complete object graph in which one Context, StringMatcher, ErrorLog,
		// WorkspaceBuffer and AdapterFactory are each handed to many collaborators, so those
		// collaborators share them. Of everything built here, only six objects are kept in fields.
		WorkspaceBuffer workspaceBuffer = new WorkspaceBuffer();
		ResultWriter resultWriter = new ResultWriter();
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		ErrorLog log = new ErrorLog();
		BoundsChecker boundsChecker = new BoundsChecker();
		MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
		EigenPairSolver eigenPairSolver = new EigenPairSolver();
		VectorMath2 vectorMath2 = new VectorMath2();
		VectorMath4 vectorMath4 = new VectorMath4();
		BlasRoutines blas = new BlasRoutines();
		RandomFactory randomFactory = new RandomFactory();
		LimitSet limitSet = new LimitSet();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timerSource = new TimerSource();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		VectorSwapper swapper = new VectorSwapper();
		Workspace treeWorkspace = new Workspace();
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline basePipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, basePipeline);
		Initializer initializer = new Initializer(matcher, adapterFactory, log);
		TransientSolver transientSolver = new TransientSolver(workspaceBuffer, resultWriter, boundsChecker, log, adapterFactory, magnitudeCalculator);
		Driver baseDriver = new Driver(new ChannelSource(adapterFactory), eigenPairSolver, adapterFactory);
		AuxiliaryRoutines auxiliaryRoutines = new AuxiliaryRoutines(matcher);
		ResultProcessor resultProcessor = new ResultProcessor(workspaceBuffer, initializer, baseDriver, auxiliaryRoutines, log, vectorMath2, context, vectorMath4);
		ComputationPipeline computationPipeline = new ComputationPipeline(workspaceBuffer, resultWriter, initializer, transientSolver, resultProcessor, log);
		SignalRotator rotator = new SignalRotator(adapterFactory);
		SplineCoefficientCalculator splineCalculator = new SplineCoefficientCalculator(adapterFactory);
		Evaluator2 evaluator = new Evaluator2(randomFactory, splineCalculator, limitSet, adapterFactory);
		Normalizer normalizer = new Normalizer(matcher, log);
		BufferPool2 bufferPool = new BufferPool2(arrayPool, timerSource);
		Processor processor = new Processor(evaluator, normalizer, log, adapterFactory, bufferPool);
		EigenSolver eigenSolver = new EigenSolver(workspaceBuffer, blas, initializer, processor, normalizer, log, adapterFactory);
		SolverHelper helper = new SolverHelper(matcher, log);
		Adapter adapter = new Adapter(adapterFactory);
		SolverDriver2 solverDriver = new SolverDriver2(new SolverCore(matcher, adapterFactory, rotator, blas, eigenSolver, helper, adapter, boundsChecker, columnScaler, swapper, log), rotator, helper, swapper, log, matcher);
		buffer = workspaceBuffer;
		pipeline = computationPipeline;
		driver = solverDriver;
		workspace = treeWorkspace;
		auxiliary = auxiliaryRoutines;
		errorLog = log;
	}

	/// <summary>
	/// Arrays come paired with offsets, and table-like arrays also take a leading dimension (ldu or
	/// ldgcol) and are addressed column by column with 1-based row and column numbers. work and
	/// iwork serve as scratch and also carry vf, vl and idxq from the leaf phase into the merges.
	/// </summary>
	public void SolveRecurrence(int job, int smallSize, int n, int sqre, ref double[] d, int dOffset, ref double[] e, int eOffset, ref double[] u, int uOffset, int ldu, ref double[] vt, int vtOffset, ref int[] k, int kOffset, ref double[] difl, int diflOffset, ref double[] difr, int difrOffset, ref double[] z, int zOffset, ref double[] poles, int polesOffset, ref int[] givptr, int givptrOffset, ref int[] givcol, int givcolOffset, int ldgcol, ref int[] perm, int permOffset, ref double[] givnum, int givnumOffset, ref double[] c, int cOffset, ref double[] s, int sOffset, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
	{
		int levels = 0;
		int nodes = 0;
		int dShift = -1 + dOffset;
		int eShift = -1 + eOffset;
		// Two-dimensional shifts remove one row and one column, so row r, column c maps to offset
		// + (r - 1) + (c - 1) * ldu; for example, leftFirst + ldu + uShift is row leftFirst of
		// column 1.
		int uShift = -1 - ldu + uOffset;
		int vtShift = -1 - ldu + vtOffset;
		int kShift = -1 + kOffset;
		int diflShift = -1 - ldu + diflOffset;
		int difrShift = -1 - ldu + difrOffset;
		int zShift = -1 - ldu + zOffset;
		int polesShift = -1 - ldu + polesOffset;
		int givptrShift = -1 + givptrOffset;
		int givcolShift = -1 - ldgcol + givcolOffset;
		int permShift = -1 - ldgcol + permOffset;
		int givnumShift = -1 - ldu + givnumOffset;
		int cShift = -1 + cOffset;
		int sShift = -1 + sOffset;
		int workShift = -1 + workOffset;
		int iworkShift = -1 + iworkOffset;
		info = 0;
		// A failing check stores minus the position of the bad argument, counting each array with
		// its offsets as one: job is 1, ldu is 8 and ldgcol is 17. Only the first failing check is
		// reported.
		if (job < 0 || job > 1)
		{
			info = -1;
		}
		else if (smallSize < 3)
		{
			info = -2;
		}
		else if (n < 0)
		{
			info = -3;
		}
		else if (sqre < 0 || sqre > 1)
		{
			info = -4;
		}
		else if (ldu < n + sqre)
		{
			info = -8;
		}
		else if (ldgcol < n)
		{
			info = -17;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159258), -info);
			return;
		}
		int size = n + sqre;
		// Small problems skip the tree. The two calls differ only in the counts after n: job 0
		// passes 0, 0 where job 1 passes size and n.
		if (n <= smallSize)
		{
			if (job == 0)
			{
				driver.SolveTridiagonalEigen(StringResources.GetString(923160912), sqre, n, 0, 0, 0, ref d, dOffset, ref e, eOffset, ref vt, vtOffset, ldu, ref u, uOffset, ldu, ref u, uOffset, ldu, ref work, workOffset, ref info);
				return;
			}
			driver.SolveTridiagonalEigen(StringResources.GetString(923160912), sqre, n, size, n, 0, ref d, dOffset, ref e, eOffset, ref vt, vtOffset, ldu, ref u, uOffset, ldu, ref u, uOffset, ldu, ref work, workOffset, ref info);
			return;
		}
		// iwork areas begin at inode = 1, ndiml = 1 + n, ndimr = 1 + 2n, idxq = 1 + 3n and iwk = 1
		// + 4n. work holds vf and vl, each size long, then a square block at nwork1 with side
		// smallSize + 1, then scratch at nwork2. For n = 10, sqre = 0 and smallSize = 3 this gives
		// vf = 1, vl = 11, nwork1 = 21 and nwork2 = 37.
		int inode = 1;
		int ndiml = inode + n;
		int ndimr = ndiml + n;
		int idxq = ndimr + n;
		int iwk = idxq + n;
		int ncc = 0;
		int nru = 0;
		int smallSizePlus1 = smallSize + 1;
		int vf = 1;
		int vl = vf + size;
		int nwork1 = vl + size;
		int nwork2 = nwork1 + smallSizePlus1 * smallSizePlus1;
		workspace.BuildTreeLevels(n, ref levels, ref nodes, ref iwork, inode + iworkShift, ref iwork, ndiml + iworkShift, ref iwork, ndimr + iworkShift, smallSize);
		// Nodes (nodes + 1) / 2 to nodes are solved directly, for example 4 to 7 when there are 7
		// nodes. A node's left block covers rows center - leftSize to center - 1 and its right
		// block starts at center + 1, while row center is left for the merge.
		for (int node = (nodes + 1) / 2; node <= nodes; node++)
		{
			int nodeIndex = node - 1;
			int center = iwork[inode + nodeIndex + iworkShift];
			int leftSize = iwork[ndiml + nodeIndex + iworkShift];
			int leftSizePlus1 = leftSize + 1;
			int rightSize = iwork[ndimr + nodeIndex + iworkShift];
			int leftFirst = center - leftSize;
			int rightFirst = center + 1;
			int idxqIndex = idxq + leftFirst - 2;
			int vfIndex = vf + leftFirst - 1;
			int vlIndex = vl + leftFirst - 1;
			// Every left block uses sqrei = 1, so its block at nwork1 or in u and vt has side
			// leftSize + 1.
			int sqrei = 1;
			if (job == 0)
			{
				auxiliary.FillBand(StringResources.GetString(923160851), leftSizePlus1, leftSizePlus1, 0.0, 1.0, ref work, nwork1 + workShift, smallSizePlus1);
				driver.SolveTridiagonalEigen(StringResources.GetString(923160912), sqrei, leftSize, leftSizePlus1, nru, ncc, ref d, leftFirst + dShift, ref e, leftFirst + eShift, ref work, nwork1 + workShift, smallSizePlus1, ref work, nwork2 + workShift, leftSize, ref work, nwork2 + workShift, leftSize, ref work, nwork2 + workShift, ref info);
				// itemp points at the last of the leftSize + 1 columns of the block, whose leading
				// dimension is smallSize + 1. The block's first and last columns are saved into vf
				// and vl at the rows of this node.
				int itemp = nwork1 + leftSize * smallSizePlus1;
				buffer.CopyVector(leftSizePlus1, work, nwork1 + workShift, 1, ref work, vfIndex + workShift, 1);
				buffer.CopyVector(leftSizePlus1, work, itemp + workShift, 1, ref work, vlIndex + workShift, 1);
			}
			else
			{
				auxiliary.FillBand(StringResources.GetString(923160851), leftSize, leftSize, 0.0, 1.0, ref u, leftFirst + ldu + uShift, ldu);
				auxiliary.FillBand(StringResources.GetString(923160851), leftSizePlus1, leftSizePlus1, 0.0, 1.0, ref vt, leftFirst + ldu + vtShift, ldu);
				driver.SolveTridiagonalEigen(StringResources.GetString(923160912), sqrei, leftSize, leftSizePlus1, leftSize, ncc, ref d, leftFirst + dShift, ref e, leftFirst + eShift, ref vt, leftFirst + ldu + vtShift, ldu, ref u, leftFirst + ldu + uShift, ldu, ref u, leftFirst + ldu + uShift, ldu, ref work, nwork1 + workShift, ref info);
				buffer.CopyVector(leftSizePlus1, vt, leftFirst + ldu + vtShift, 1, ref work, vfIndex + workShift, 1);
				// With job 1 the two columns come from vt itself: column 1 and column leftSize +
				// 1, both starting at row leftFirst.
				buffer.CopyVector(leftSizePlus1, vt, leftFirst + leftSizePlus1 * ldu + vtShift, 1, ref work, vlIndex + workShift, 1);
			}
			// A failing subproblem returns at once with the driver's info, and later nodes are
			// left unsolved.
			if (info != 0)
			{
				return;
			}
			// idxq gets 1 to leftSize for this block, a local order that the merge later reads
			// from iwork at idxq.
			for (int index = 1; index <= leftSize; index++)
			{
				iwork[idxqIndex + index + iworkShift] = index;
			}
			// Only the right block of the last node drops the extra column, and only when sqre is
			// 0; every other right block is solved with rightSize + 1.
			sqrei = ((node == nodes && sqre == 0) ? 0 : 1);
			// Advancing by leftSize + 1 moves idxq, vf and vl past the left block and row center,
			// to the position of rightFirst.
			idxqIndex += leftSizePlus1;
			vfIndex += leftSizePlus1;
			vlIndex += leftSizePlus1;
			int rightSizePlus1 = rightSize + sqrei;
			if (job == 0)
			{
				auxiliary.FillBand(StringResources.GetString(923160851), rightSizePlus1, rightSizePlus1, 0.0, 1.0, ref work, nwork1 + workShift, smallSizePlus1);
				driver.SolveTridiagonalEigen(StringResources.GetString(923160912), sqrei, rightSize, rightSizePlus1, nru, ncc, ref d, rightFirst + dShift, ref e, rightFirst + eShift, ref work, nwork1 + workShift, smallSizePlus1, ref work, nwork2 + workShift, rightSize, ref work, nwork2 + workShift, rightSize, ref work, nwork2 + workShift, ref info);
				int itemp = nwork1 + (rightSizePlus1 - 1) * smallSizePlus1;
				buffer.CopyVector(rightSizePlus1, work, nwork1 + workShift, 1, ref work, vfIndex + workShift, 1);
				buffer.CopyVector(rightSizePlus1, work, itemp + workShift, 1, ref work, vlIndex + workShift, 1);
			}
			else
			{
				auxiliary.FillBand(StringResources.GetString(923160851), rightSize, rightSize, 0.0, 1.0, ref u, rightFirst + ldu + uShift, ldu);
				auxiliary.FillBand(StringResources.GetString(923160851), rightSizePlus1, rightSizePlus1, 0.0, 1.0, ref vt, rightFirst + ldu + vtShift, ldu);
				driver.SolveTridiagonalEigen(StringResources.GetString(923160912), sqrei, rightSize, rightSizePlus1, rightSize, ncc, ref d, rightFirst + dShift, ref e, rightFirst + eShift, ref vt, rightFirst + ldu + vtShift, ldu, ref u, rightFirst + ldu + uShift, ldu, ref u, rightFirst + ldu + uShift, ldu, ref work, nwork1 + workShift, ref info);
				buffer.CopyVector(rightSizePlus1, vt, rightFirst + ldu + vtShift, 1, ref work, vfIndex + workShift, 1);
				buffer.CopyVector(rightSizePlus1, vt, rightFirst + rightSizePlus1 * ldu + vtShift, 1, ref work, vlIndex + workShift, 1);
			}
			if (info != 0)
			{
				return;
			}
			for (int index = 1; index <= rightSize; index++)
			{
				iwork[idxqIndex + index + iworkShift] = index;
			}
		}
		// Merging runs from the deepest level upward: level l covers nodes 2^(l-1) to 2^l - 1, so
		// with 3 levels it merges nodes 4 to 7, then 2 and 3, then node 1.
		int slot = (int)Math.Pow(2.0, levels);
		for (int level = levels; level >= 1; level += -1)
		{
			int level2 = level * 2 - 1;
			int first;
			int last;
			if (level == 1)
			{
				first = 1;
				last = 1;
			}
			else
			{
				first = (int)Math.Pow(2.0, level - 1);
				last = 2 * first - 1;
			}
			for (int node = first; node <= last; node++)
			{
				int nodeIndex = node - 1;
				int center = iwork[inode + nodeIndex + iworkShift];
				int leftSize = iwork[ndiml + nodeIndex + iworkShift];
				int rightSize = iwork[ndimr + nodeIndex + iworkShift];
				int leftFirst = center - leftSize;
				int sqrei;
				// Only the last node of each level carries the caller's sqre; all other nodes
				// merge with sqrei = 1.
				if (node == last)
				{
					sqrei = sqre;
				}
				else
				{
					sqrei = 1;
				}
				int vfIndex = vf + leftFirst - 1;
				int vlIndex = vl + leftFirst - 1;
				int idxqIndex = idxq + leftFirst - 1;
				// alpha and beta are the d and e entries at row center, which joins the left and
				// right blocks.
				double alpha = d[center + dShift];
				double beta = e[center + eShift];
				if (job == 0)
				{
					// With job 0, every merge writes perm, givptr, givcol, givnum, poles, difl,
					// difr, z, k, c and s at the same places, so after the loop only the results
					// of the final merge at node 1 remain.
					pipeline.RunSimulation(job, leftSize, rightSize, sqrei, ref d, leftFirst + dShift, ref work, vfIndex + workShift, ref work, vlIndex + workShift, ref alpha, ref beta, ref iwork, idxqIndex + iworkShift, ref perm, permOffset, ref givptr[1 + givptrShift], ref givcol, givcolOffset, ldgcol, ref givnum, givnumOffset, ldu, ref poles, polesOffset, ref difl, diflOffset, ref difr, difrOffset, ref z, zOffset, ref k[1 + kShift], ref c[1 + cShift], ref s[1 + sShift], ref work, nwork1 + workShift, ref iwork, iwk + iworkShift, ref info);
				}
				else
				{
					// With job 1, slot counts down from 2^levels - 1 to 1, one per merge, and
					// indexes givptr, k, c and s; with 3 levels the seven merges use slots 7 down
					// to 1. perm, difl and z use column level of their tables, and givcol, givnum,
					// poles and difr use column 2 * level - 1.
					slot--;
					pipeline.RunSimulation(job, leftSize, rightSize, sqrei, ref d, leftFirst + dShift, ref work, vfIndex + workShift, ref work, vlIndex + workShift, ref alpha, ref beta, ref iwork, idxqIndex + iworkShift, ref perm, leftFirst + level * ldgcol + permShift, ref givptr[slot + givptrShift], ref givcol, leftFirst + level2 * ldgcol + givcolShift, ldgcol, ref givnum, leftFirst + level2 * ldu + givnumShift, ldu, ref poles, leftFirst + level2 * ldu + polesShift, ref difl, leftFirst + level * ldu + diflShift, ref difr, leftFirst + level2 * ldu + difrShift, ref z, leftFirst + level * ldu + zShift, ref k[slot + kShift], ref c[slot + cShift], ref s[slot + sShift], ref work, nwork1 + workShift, ref iwork, iwk + iworkShift, ref info);
				}
				if (info != 0)
				{
					return;
				}
			}
		}
	}
}
