/*
 * Reduces a symmetric nb-by-nb matrix stored column-major in df in panels of blockSize columns,
 * then finishes the remaining columns unblocked. For each panel, ComputeBlocked first calls
 * jacobianBuilder.ReducePanel, which works with scale, sumsq and the scratch array r. It then
 * calls rankUpdater.SymmetricRankUpdate to subtract the panel's contribution from the block not
 * yet reduced, and copies off-diagonal values from scale and the diagonal into dh.
 * bandReducer.ReduceBand handles the leftover columns. Block sizes come from
 * bufferPool.ResolveParameter, and the size r needs is written to r's first entry.
 */
using System;

internal sealed class BlockedSolver2
{
	private JacobianBuilder jacobianBuilder;

	private SymmetricRankUpdater rankUpdater;

	private BandReducer2 bandReducer;

	private ErrorLog errorLog;

	private StringMatcher stringMatcher;

	private BufferPool2 bufferPool;

	/// <summary>
	/// Stores the given collaborators as they are and checks none of them for null, so a null shows
	/// up only when ComputeBlocked first uses it.
	/// </summary>
	public BlockedSolver2(JacobianBuilder materialFunctions, SymmetricRankUpdater common, BandReducer2 dsptrf, ErrorLog fputil, StringMatcher fm, BufferPool2 fa)
	{
		jacobianBuilder = materialFunctions;
		rankUpdater = common;
		bandReducer = dsptrf;
		errorLog = fputil;
		stringMatcher = fm;
		bufferPool = fa;
	}

	/// <summary>
	/// Builds the whole collaborator graph itself. One StringMatcher and one ErrorLog are shared by
	/// every part that takes them, and the same Buffer3, Dispatcher2 and TriangularMultiplier feed
	/// both the panel builder and the band reducer.
	/// </summary>
	public BlockedSolver2()
	{
		Buffer3 buffer = new Buffer3();
		StringMatcher matcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		Context context = new Context();
		MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
		VectorMath4 vectorMath4 = new VectorMath4();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		VectorMath2 vectorMath2 = new VectorMath2();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timerSource = new TimerSource();
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitudeCalculator, vectorMath4, columnScaler);
		TriangularMultiplier triangularMultiplier = new TriangularMultiplier(matcher, log);
		JacobianBuilder builder = new JacobianBuilder(buffer, multiplier, dispatcher, columnScaler, triangularMultiplier, matcher, vectorMath2);
		SymmetricRankUpdater updater = new SymmetricRankUpdater(matcher, log);
		BandMatrixUpdater bandUpdater = new BandMatrixUpdater(matcher, log);
		BandReducer2 reducer = new BandReducer2(buffer, dispatcher, triangularMultiplier, bandUpdater, log, matcher, vectorMath2);
		BufferPool2 pool = new BufferPool2(arrayPool, timerSource);
		jacobianBuilder = builder;
		rankUpdater = updater;
		bandReducer = reducer;
		errorLog = log;
		stringMatcher = matcher;
		bufferPool = pool;
	}

	public void ComputeBlocked(string norm, int nb, ref double[] df, int startdf, int lddf, ref double[] dh, int incdh, ref double[] scale, int incscale, ref double[] sumsq, int incsumsq, ref double[] r, int ldr, int nr, ref int info)
	{
		int panelStart = 0;
		int blockSize = 0;
		int minBlockSize = 0;
		int workSize = 0;
		int workRows = 0;
		int unblockedCount = 0;
		int upperColumn = 0;
		int lowerColumn = 0;
		int crossover = 0;
		// All arrays are read one-based through these offsets: element (i, j) of df is df[startdf
		// + (i-1) + (j-1)*lddf], and entry k of dh, scale, sumsq or r begins at incdh, incscale,
		// incsumsq or ldr. For example, startdf 0 and lddf 5 put (2, 3) at index 11.
		int dfOffset = -1 - lddf + startdf;
		int dhOffset = -1 + incdh;
		int scaleOffset = -1 + incscale;
		int sumsqOffset = -1 + incsumsq;
		int rOffset = -1 + ldr;
		norm = norm.Substring(0, 1);
		info = 0;
		// Checks run in order and stop at the first failure, setting info to the negated argument
		// position: -1 for a norm initial matching neither resource string, -2 for a negative nb,
		// -4 for lddf below max(1, nb), and -9 for nr below 1 other than -1. A nonzero info is
		// reported to errorLog and nothing else is written.
		if (!stringMatcher.IsSameInitial(norm, StringResources.GetString(923160912)) && !stringMatcher.IsSameInitial(norm, StringResources.GetString(923160904)))
		{
			info = -1;
		}
		else if (nb < 0)
		{
			info = -2;
		}
		else if (lddf < Math.Max(1, nb))
		{
			info = -4;
		}
		else if (nr < 1 && nr != -1)
		{
			info = -9;
		}
		if (info == 0)
		{
			// The first tuning query sets blockSize, and r needs nb rows times that; for example,
			// nb 100 with blockSize 32 needs 3200.
			blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923158902), norm, nb, -1, -1, -1);
			workSize = nb * blockSize;
			r[1 + rOffset] = workSize;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923158902), -info);
			return;
		}
		// An nr of -1 is a size query: r's first entry already holds workSize, and no matrix data
		// is touched.
		if (nr == -1)
		{
			return;
		}
		// An empty matrix needs no work, so the minimum size 1 is reported.
		if (nb == 0)
		{
			r[1 + rOffset] = 1.0;
			return;
		}
		crossover = nb;
		panelStart = 1;
		// Blocking is used only when blockSize lies between 2 and nb-1. crossover is the column
		// count left for ReduceBand, and setting it to nb turns blocking off, because then neither
		// loop runs.
		if (blockSize > 1 && blockSize < nb)
		{
			crossover = Math.Max(blockSize, bufferPool.ResolveParameter(3, StringResources.GetString(923158902), norm, nb, -1, -1, -1));
			if (crossover < nb)
			{
				workRows = nb;
				// Here panelStart briefly holds the r size that full blocks need. If nr is
				// smaller, blockSize shrinks to what fits: nb 100 and nr 1000 give blockSize 10,
				// and if that is under the minimum from the second query, blocking is dropped.
				panelStart = workRows * blockSize;
				if (nr < panelStart)
				{
					blockSize = Math.Max(nr / workRows, 1);
					minBlockSize = bufferPool.ResolveParameter(2, StringResources.GetString(923158902), norm, nb, -1, -1, -1);
					if (blockSize < minBlockSize)
					{
						crossover = nb;
					}
				}
			}
			else
			{
				crossover = nb;
			}
		}
		else
		{
			// A blockSize of 1 with crossover equal to nb keeps both loops from running, so
			// ReduceBand does the whole matrix.
			blockSize = 1;
		}
		if (stringMatcher.IsSameInitial(norm, StringResources.GetString(923160912)))
		{
			// Columns 1..unblockedCount are left for ReduceBand so that the blocked part is a
			// whole number of panels. Example: nb 100, crossover 32 and blockSize 32 give
			// (99/32)*32 = 96 and unblockedCount 4. Panels then start at 69, 37 and 5, and the
			// loop ends at -27.
			unblockedCount = nb - ((nb - crossover + blockSize - 1) / blockSize * blockSize + 1) + 1;
			panelStart = nb - blockSize + 1;
			while ((-blockSize < 0) ? (panelStart >= unblockedCount + 1) : (panelStart <= unblockedCount + 1))
			{
				jacobianBuilder.ReducePanel(norm, panelStart + blockSize - 1, blockSize, ref df, startdf, lddf, ref scale, incscale, ref sumsq, incsumsq, ref r, ldr, workRows);
				// Updates the leading square block of order panelStart-1 with minus the panel
				// columns combined with r, keeping the existing values (factor 1).
				rankUpdater.SymmetricRankUpdate(norm, StringResources.GetString(923160699), panelStart - 1, blockSize, -1.0, df, 1 + panelStart * lddf + dfOffset, lddf, r, ldr, workRows, 1.0, ref df, startdf, lddf);
				// The entries just above the diagonal in the panel are written from scale, and the
				// diagonal is copied to dh, only after the update. Doing this earlier would change
				// panel values the update reads.
				upperColumn = panelStart;
				while (upperColumn <= panelStart + blockSize - 1)
				{
					df[upperColumn - 1 + upperColumn * lddf + dfOffset] = scale[upperColumn - 1 + scaleOffset];
					dh[upperColumn + dhOffset] = df[upperColumn + upperColumn * lddf + dfOffset];
					upperColumn++;
				}
				panelStart += -blockSize;
			}
			// Finishes the leading unblockedCount columns in place, starting from the beginning of
			// each array.
			bandReducer.ReduceBand(norm, unblockedCount, ref df, startdf, lddf, ref dh, incdh, ref scale, incscale, ref sumsq, incsumsq, ref panelStart);
		}
		else
		{
			// Panels advance from column 1 while the panel start is at most nb - crossover. For
			// example, nb 100, crossover 32 and blockSize 32 run panels at 1, 33 and 65, and
			// column 97 onward goes to ReduceBand.
			panelStart = 1;
			while ((blockSize < 0) ? (panelStart >= nb - crossover) : (panelStart <= nb - crossover))
			{
				jacobianBuilder.ReducePanel(norm, nb - panelStart + 1, blockSize, ref df, panelStart + panelStart * lddf + dfOffset, lddf, ref scale, panelStart + scaleOffset, ref sumsq, panelStart + sumsqOffset, ref r, ldr, workRows);
				// Updates the trailing block below and right of the panel, of order nb -
				// panelStart - blockSize + 1, reading r from its row blockSize + 1.
				rankUpdater.SymmetricRankUpdate(norm, StringResources.GetString(923160699), nb - panelStart - blockSize + 1, blockSize, -1.0, df, panelStart + blockSize + panelStart * lddf + dfOffset, lddf, r, blockSize + 1 + rOffset, workRows, 1.0, ref df, panelStart + blockSize + (panelStart + blockSize) * lddf + dfOffset, lddf);
				// As in the other branch, the entries just below the diagonal are written from
				// scale only after the update has read the panel.
				lowerColumn = panelStart;
				while (lowerColumn <= panelStart + blockSize - 1)
				{
					df[1 + lowerColumn + lowerColumn * lddf + dfOffset] = scale[lowerColumn + scaleOffset];
					dh[lowerColumn + dhOffset] = df[lowerColumn + lowerColumn * lddf + dfOffset];
					lowerColumn++;
				}
				panelStart += blockSize;
			}
			// Finishes the trailing block from panelStart onward without blocking, with every
			// array shifted to that column.
			bandReducer.ReduceBand(norm, nb - panelStart + 1, ref df, panelStart + panelStart * lddf + dfOffset, lddf, ref dh, panelStart + dhOffset, ref scale, panelStart + scaleOffset, ref sumsq, panelStart + sumsqOffset, ref unblockedCount);
		}
		// r was handed to ReducePanel, so workSize is written to its first entry again on exit.
		r[1 + rOffset] = workSize;
	}
}
