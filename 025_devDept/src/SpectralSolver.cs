using System;

internal sealed class SpectralSolver
{
	private WorkspaceBuffer scratch;

	private MatrixMultiplier multiplier;

	private SubproblemSolver subproblemSolver;

	private TreeBuilder treeBuilder;

	private ErrorSink errorSink;

	public SpectralSolver(WorkspaceBuffer scratchBuffer, MatrixMultiplier matrixMultiplier, SubproblemSolver solver, TreeBuilder builder, ErrorSink sink)
	{
		scratch = scratchBuffer;
		multiplier = matrixMultiplier;
		subproblemSolver = solver;
		treeBuilder = builder;
		errorSink = sink;
	}

	public SpectralSolver()
	{
		WorkspaceBuffer buffer = new WorkspaceBuffer();
		FirstLetterComparer comparer = new FirstLetterComparer();
		ErrorSink sink = new ErrorSink();
		SettingsStore settings = new SettingsStore();
		RotationKit rotations = new RotationKit();
		ArrayScaler scaler = new ArrayScaler();
		NormHelper norms = new NormHelper();
		TreeBuilder builder = new TreeBuilder();
		MatrixMultiplier matrixMultiplier = new MatrixMultiplier(comparer, sink);
		Pipeline pipeline = new Pipeline(comparer, sink);
		ArrayCopier copier = new ArrayCopier(comparer);
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 evaluator = new Evaluator2(comparer, topology);
		SecularSolver secular = new SecularSolver(comparer, evaluator, sink);
		SubproblemSolver solver = new SubproblemSolver(buffer, pipeline, copier, secular, rotations, scaler, sink, settings, norms);
		scratch = buffer;
		multiplier = matrixMultiplier;
		subproblemSolver = solver;
		treeBuilder = builder;
		errorSink = sink;
	}

	/// <summary>
	/// Applies the stored divide-and-conquer factors to the right-hand sides in b, one tree node at
	/// a time. Mode 0 undoes the left side: leaf blocks first, then the merges from the deepest
	/// level up to the root. Mode 1 applies the right side: merges from the root down, then the
	/// leaf blocks.
	/// </summary>
	public void ComputeBlocks(int mode, int minSize, int size, int rhsCount, ref double[] b, int bOffset, int ldb, ref double[] bx, int bxOffset, int ldbx, double[] u, int uOffset, int ldu, double[] vt, int vtOffset, int[] k, int kOffset, double[] difl, int diflOffset, double[] difr, int difrOffset, double[] z, int zOffset, double[] poles, int polesOffset, int[] givptr, int givptrOffset, int[] givcol, int givcolOffset, int ldgcol, int[] perm, int permOffset, double[] givnum, int givnumOffset, double[] c, int cOffset, double[] s, int sOffset, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
	{
		// The shifts turn the 1-based (row, column) indexing used below into flat 0-based array
		// positions. For example, element (i, j) of b sits at i + j*ldb + bShift.
		int bShift = -1 - ldb + bOffset;
		int bxShift = -1 - ldbx + bxOffset;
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
		int iworkShift = -1 + iworkOffset;
		info = 0;
		// The negative codes name the offending argument by its position. They run -1 to -4, then
		// -6, -8, -10 and -19, so the gaps are arguments that are not checked here.
		if (mode < 0 || mode > 1)
		{
			info = -1;
		}
		else if (minSize < 3)
		{
			info = -2;
		}
		else if (size < minSize)
		{
			info = -3;
		}
		else if (rhsCount < 1)
		{
			info = -4;
		}
		else if (ldb < size)
		{
			info = -6;
		}
		else if (ldbx < size)
		{
			info = -8;
		}
		else if (ldu < size)
		{
			info = -10;
		}
		else if (ldgcol < size)
		{
			info = -19;
		}
		if (info != 0)
		{
			errorSink.Report(StringLookup.GetString(1159773038), -info);
			return;
		}
		// The three tree arrays are stored back to back in iwork: node centres, left sizes and
		// right sizes, each size entries long.
		int inodeStart = 1;
		int ndimlStart = inodeStart + size;
		int ndimrStart = ndimlStart + size;
		int levelCount = 0;
		int nodeCount = 0;
		treeBuilder.BuildTree(size, ref levelCount, ref nodeCount, ref iwork, inodeStart + iworkShift, ref iwork, ndimlStart + iworkShift, ref iwork, ndimrStart + iworkShift, minSize);
		// With nodeCount = 2^levels - 1 in a complete binary tree, nodes from (nodeCount+1)/2
		// onward are the leaves. For example, 7 nodes put the leaves at 4..7.
		int firstLeaf = (nodeCount + 1) / 2;
		if (mode != 1)
		{
			for (int node = firstLeaf; node <= nodeCount; node++)
			{
				int center = iwork[inodeStart + node - 1 + iworkShift];
				int leftSize = iwork[ndimlStart + node - 1 + iworkShift];
				int rightSize = iwork[ndimrStart + node - 1 + iworkShift];
				int leftFirst = center - leftSize;
				int rightFirst = center + 1;
				// Each leaf's left and right blocks of b are multiplied by their own square block
				// of u, and the product goes into bx.
				multiplier.Multiply(StringLookup.GetString(1159766264), StringLookup.GetString(1159766508), leftSize, rhsCount, leftSize, 1.0, u, leftFirst + ldu + uShift, ldu, b, leftFirst + ldb + bShift, ldb, 0.0, ref bx, leftFirst + ldbx + bxShift, ldbx);
				multiplier.Multiply(StringLookup.GetString(1159766264), StringLookup.GetString(1159766508), rightSize, rhsCount, rightSize, 1.0, u, rightFirst + ldu + uShift, ldu, b, rightFirst + ldb + bShift, ldb, 0.0, ref bx, rightFirst + ldbx + bxShift, ldbx);
			}
			// The centre row of every node belongs to neither child block, so it is copied to bx
			// unchanged.
			for (int node = 1; node <= nodeCount; node++)
			{
				int center = iwork[inodeStart + node - 1 + iworkShift];
				scratch.CopyVector(rhsCount, b, center + ldb + bShift, ldb, ref bx, center + ldbx + bxShift, ldbx);
			}
			// position starts one past the last node index and is decremented before use. Nodes
			// are therefore visited in reverse storage order, and k, c, s and givptr have to be
			// laid out in that same order.
			int position = (int)Math.Pow(2.0, levelCount);
			int sqre = 0;
			// Levels run bottom-up here, so each merge sees its children already transformed. Note
			// that bx and b swap roles relative to the leaf step.
			for (int level = levelCount; level >= 1; level--)
			{
				// Per-level data keeps two columns for each level; odd columns (2*level-1) hold
				// the poles, givcol, givnum and difr.
				int levelIndex = 2 * level - 1;
				int levelFirst;
				int levelLast;
				if (level == 1)
				{
					levelFirst = 1;
					levelLast = 1;
				}
				else
				{
					// Level L holds nodes 2^(L-1) .. 2^L-1. For example, level 3 is nodes 4..7.
					levelFirst = (int)Math.Pow(2.0, level - 1);
					levelLast = 2 * levelFirst - 1;
				}
				for (int node = levelFirst; node <= levelLast; node++)
				{
					int center = iwork[inodeStart + node - 1 + iworkShift];
					int leftSize = iwork[ndimlStart + node - 1 + iworkShift];
					int rightSize = iwork[ndimrStart + node - 1 + iworkShift];
					int leftFirst = center - leftSize;
					position--;
					subproblemSolver.Solve(mode, leftSize, rightSize, sqre, rhsCount, ref bx, leftFirst + ldbx + bxShift, ldbx, ref b, leftFirst + ldb + bShift, ldb, perm, leftFirst + level * ldgcol + permShift, givptr[position + givptrShift], givcol, leftFirst + levelIndex * ldgcol + givcolShift, ldgcol, givnum, leftFirst + levelIndex * ldu + givnumShift, ldu, poles, leftFirst + levelIndex * ldu + polesShift, difl, leftFirst + level * ldu + diflShift, difr, leftFirst + levelIndex * ldu + difrShift, z, leftFirst + level * ldu + zShift, k[position + kShift], c[position + cShift], s[position + sShift], ref work, workOffset, ref info);
				}
			}
		}
		else
		{
			// position counts up from 0, visiting nodes in the order in which they are numbered
			// within each level.
			int position = 0;
			for (int level = 1; level <= levelCount; level++)
			{
				int levelIndex = 2 * level - 1;
				int levelFirst;
				int levelLast;
				if (level == 1)
				{
					levelFirst = 1;
					levelLast = 1;
				}
				else
				{
					levelFirst = (int)Math.Pow(2.0, level - 1);
					levelLast = 2 * levelFirst - 1;
				}
				// Inside a level, nodes go from last to first. Only the last node of a level gets
				// sqre = 0; every other node carries one extra column.
				for (int node = levelLast; node >= levelFirst; node--)
				{
					int center = iwork[inodeStart + node - 1 + iworkShift];
					int leftSize = iwork[ndimlStart + node - 1 + iworkShift];
					int rightSize = iwork[ndimrStart + node - 1 + iworkShift];
					int leftFirst = center - leftSize;
					int sqre;
					if (node == levelLast)
					{
						sqre = 0;
					}
					else
					{
						sqre = 1;
					}
					position++;
					subproblemSolver.Solve(mode, leftSize, rightSize, sqre, rhsCount, ref b, leftFirst + ldb + bShift, ldb, ref bx, leftFirst + ldbx + bxShift, ldbx, perm, leftFirst + level * ldgcol + permShift, givptr[position + givptrShift], givcol, leftFirst + levelIndex * ldgcol + givcolShift, ldgcol, givnum, leftFirst + levelIndex * ldu + givnumShift, ldu, poles, leftFirst + levelIndex * ldu + polesShift, difl, leftFirst + level * ldu + diflShift, difr, leftFirst + levelIndex * ldu + difrShift, z, leftFirst + level * ldu + zShift, k[position + kShift], c[position + cShift], s[position + sShift], ref work, workOffset, ref info);
				}
			}
			for (int node = firstLeaf; node <= nodeCount; node++)
			{
				int center = iwork[inodeStart + node - 1 + iworkShift];
				int leftSize = iwork[ndimlStart + node - 1 + iworkShift];
				int rightSize = iwork[ndimrStart + node - 1 + iworkShift];
				// On the right side, each leaf block is one row larger to take in the extra
				// column. The last leaf is the exception, because it has no neighbour to the
				// right.
				int leftRows = leftSize + 1;
				int rightRows;
				if (node == nodeCount)
				{
					rightRows = rightSize;
				}
				else
				{
					rightRows = rightSize + 1;
				}
				int leftFirst = center - leftSize;
				int rightFirst = center + 1;
				multiplier.Multiply(StringLookup.GetString(1159766264), StringLookup.GetString(1159766508), leftRows, rhsCount, leftRows, 1.0, vt, leftFirst + ldu + vtShift, ldu, b, leftFirst + ldb + bShift, ldb, 0.0, ref bx, leftFirst + ldbx + bxShift, ldbx);
				multiplier.Multiply(StringLookup.GetString(1159766264), StringLookup.GetString(1159766508), rightRows, rhsCount, rightRows, 1.0, vt, rightFirst + ldu + vtShift, ldu, b, rightFirst + ldb + bShift, ldb, 0.0, ref bx, rightFirst + ldbx + bxShift, ldbx);
			}
		}
	}
}
