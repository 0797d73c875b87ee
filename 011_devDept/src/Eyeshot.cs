using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class Buffer2
{
	public Buffer2()
	{
	}
	/// <summary>
	/// Applies a two-sided plane rotation to each symmetric 2x2 block [[x, z], [z, y]], where x and
	/// y are diagonal entries and z is the off-diagonal. All three new values depend on the old x,
	/// y and z, so the products are formed before any write.
	/// </summary>
	public void ApplyRotations(int count, ref double[] x, int xOffset, ref double[] y, int yOffset, ref double[] z, int zOffset, int stride, double[] cosines, int cosOffset, double[] sines, int sinOffset, int rotationStride)
	{
		// Bases subtract 1 because the walk is 1-based; element 1 lands on the given offset.
		int xBase = -1 + xOffset;
		int yBase = -1 + yOffset;
		int zBase = -1 + zOffset;
		int cosBase = -1 + cosOffset;
		int sinBase = -1 + sinOffset;
		int index = 1;
		int rotationIndex = 1;
		for (int step = 1; step <= count; step++)
		{
			double xValue = x[index + xBase];
			double yValue = y[index + yBase];
			double zValue = z[index + zBase];
			double cos = cosines[rotationIndex + cosBase];
			double sin = sines[rotationIndex + sinBase];
			double sinZ = sin * zValue;
			double cosZ = cos * zValue;
			double cosZMinusSinX = cosZ - sin * xValue;
			double cosZPlusSinY = cosZ + sin * yValue;
			double cosXPlusSinZ = cos * xValue + sinZ;
			double cosYMinusSinZ = cos * yValue - sinZ;
			x[index + xBase] = cos * cosXPlusSinZ + sin * cosZPlusSinY;
			y[index + yBase] = cos * cosYMinusSinZ - sin * cosZMinusSinX;
			z[index + zBase] = cos * cosZPlusSinY - sin * cosXPlusSinZ;
			index += stride;
			rotationIndex += rotationStride;
		}
	}
}

internal sealed class Curvature
{
	private double tolerance;
	public Curvature(double tolerance)
	{
		this.tolerance = tolerance;
	}
	public double GetTolerance()
	{
		return tolerance;
	}
	public bool IsWithinTolerance(BoundedSearcher searcher, double[] first, double[] second, Sample firstSample, Sample secondSample)
	{
		uint firstIndex;
		uint secondIndex = firstIndex = uint.MaxValue;
		return !searcher.ExceedsThreshold(first, firstIndex, firstSample, second, secondIndex, secondSample, tolerance);
	}
}

internal sealed class FinishStep
{
	private StringMatcher stringMatcher;
	private BufferPool2 parameterResolver;
	private Assembler2 panelAssembler;
	private ColumnSolver columnSolver;
	private TriangularSolverDriver solverDriver;
	private ErrorLog errorLog;
	private double[] workBuffer = new double[4160];
	public FinishStep(StringMatcher matcher, BufferPool2 resolver, Assembler2 assembler, ColumnSolver solver, TriangularSolverDriver driver, ErrorLog log)
	{
		stringMatcher = matcher;
		parameterResolver = resolver;
		panelAssembler = assembler;
		columnSolver = solver;
		solverDriver = driver;
		errorLog = log;
	}
	public FinishStep()
	{
		StringMatcher matcher = new StringMatcher();
		ArrayPool pool = new ArrayPool();
		TimerSource timer = new TimerSource();
		WorkspaceBuffer buffer = new WorkspaceBuffer();
		ErrorLog log = new ErrorLog();
		BufferPool2 resolver = new BufferPool2(pool, timer);
		Builder builder = new Builder(matcher, log);
		GradientCalc gradient = new GradientCalc(matcher, log);
		Assembler2 assembler = new Assembler2(matcher, buffer, builder, gradient);
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
		ColumnSolver solver = new ColumnSolver(multiplier, triangularSolver, matcher);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		TriangularSolverDriver driver = new TriangularSolverDriver(matcher, updater, log);
		stringMatcher = matcher;
		parameterResolver = resolver;
		panelAssembler = assembler;
		columnSolver = solver;
		solverDriver = driver;
		errorLog = log;
	}
	/// <summary>
	/// Applies the orthogonal factor stored as reflectors in a to c, one block at a time. A work
	/// length of -1 only writes the optimal size into work and returns. Error codes are the negated
	/// argument positions when the offset parameters are not counted.
	/// </summary>
	public void MultiplyBlocked(string side, string trans, int rows, int columns, int reflectors, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, int workLength, ref int info)
	{
		int blockSize = 0;
		int optimalWork = 0;
		int rowCount = 0;
		int columnCount = 0;
		int orderQ, workRows;
		int unblockedInfo = 0;
		string transT = new string(' ', 1);
		int aBase = -1 - lda + aOffset;
		int tauBase = -1 + tauOffset;
		int workBase = -1 + workOffset;
		side = side.Substring(0, 1);
		trans = trans.Substring(0, 1);
		info = 0;
		bool left = stringMatcher.IsSameInitial(side, StringResources.GetString(923160904));
		bool noTrans = stringMatcher.IsSameInitial(trans, StringResources.GetString(923160896));
		bool workspaceQuery = workLength == -1;
		if (left)
		{
			orderQ = rows;
			workRows = Math.Max(1, columns);
		}
		else
		{
			orderQ = columns;
			workRows = Math.Max(1, rows);
		}
		if (!left && !stringMatcher.IsSameInitial(side, StringResources.GetString(923160765)))
		{
			info = -1;
		}
		else if (!noTrans && !stringMatcher.IsSameInitial(trans, StringResources.GetString(923160620)))
		{
			info = -2;
		}
		else if (rows < 0)
		{
			info = -3;
		}
		else if (columns < 0)
		{
			info = -4;
		}
		else if (reflectors < 0 || reflectors > orderQ)
		{
			info = -5;
		}
		else if (lda < Math.Max(1, reflectors))
		{
			info = -7;
		}
		else if (ldc < Math.Max(1, rows))
		{
			info = -10;
		}
		if (info == 0)
		{
			if (rows == 0 || columns == 0)
			{
				optimalWork = 1;
			}
			else
			{
				// The block is capped at 64 because workBuffer holds one 64-column triangular
				// factor with leading dimension 65 (65 * 64 = 4160).
				blockSize = Math.Min(64, parameterResolver.ResolveParameter(1, StringResources.GetString(923160213), side + trans, rows, columns, reflectors, -1));
				optimalWork = workRows * blockSize;
			}
			work[1 + workBase] = optimalWork;
			if (workLength < workRows && !workspaceQuery)
			{
				info = -12;
			}
		}
		if (info != 0)
		{
			errorLog.xrj(StringResources.GetString(923160213), -info);
			return;
		}
		if (workspaceQuery)
		{
			return;
		}
		if (rows == 0 || columns == 0)
		{
			return;
		}
		int minBlock = 2;
		int ldWork = workRows;
		if (blockSize > 1 && blockSize < reflectors)
		{
			int requiredWork = workRows * blockSize;
			// If work is too small for the full block, the block shrinks to what fits. If it falls
			// below the minimum block size, the unblocked path is used.
			if (workLength < requiredWork)
			{
				blockSize = workLength / ldWork;
				minBlock = Math.Max(2, parameterResolver.ResolveParameter(2, StringResources.GetString(923160213), side + trans, rows, columns, reflectors, -1));
			}
		}
		if (blockSize < minBlock || blockSize >= reflectors)
		{
			solverDriver.SolveTriangularSystem(side, trans, rows, columns, reflectors, ref a, aOffset, lda, tau, tauOffset, ref c, cOffset, ldc, ref work, workOffset, ref unblockedInfo);
		}
		else
		{
			int firstBlock, lastBlock, step;
			if (left && !noTrans || !left & noTrans)
			{
				firstBlock = 1;
				lastBlock = reflectors;
				step = blockSize;
			}
			else
			{
				// Backward order starts at the last block boundary. For example, 150 reflectors
				// with a block of 64 run blocks at 129, 65 and 1, and the first block is 22 wide.
				firstBlock = (reflectors - 1) / blockSize * blockSize + 1;
				lastBlock = 1;
				step = -blockSize;
			}
			if (left)
			{
				columnCount = columns;
			}
			else
			{
				rowCount = rows;
			}
			// transT always holds the accepted trans letter that was not passed.
			if (noTrans)
			{
				MathUtil.SetMid(ref transT, StringResources.GetString(923160620));
			}
			else
			{
				MathUtil.SetMid(ref transT, StringResources.GetString(923160896));
			}
			int start = firstBlock;
			while (step >= 0 ? start <= lastBlock : start >= lastBlock)
			{
				int currentBlock = Math.Min(blockSize, reflectors - start + 1);
				columnSolver.SolveTriangular(StringResources.GetString(923160085), StringResources.GetString(923160375), orderQ - reflectors + start + currentBlock - 1, currentBlock, ref a, start + lda + aBase, lda, tau, start + tauBase, ref workBuffer, 0, 65);
				if (left)
				{
					// Each block only touches the leading rows (or columns) of c up to its last
					// reflector.
					rowCount = rows - reflectors + start + currentBlock - 1;
				}
				else
				{
					columnCount = columns - reflectors + start + currentBlock - 1;
				}
				panelAssembler.ApplyPanelUpdate(side, transT, StringResources.GetString(923160085), StringResources.GetString(923160375), rowCount, columnCount, currentBlock, a, start + lda + aBase, lda, workBuffer, 0, 65, ref c, cOffset, ldc, ref work, workOffset, ldWork);
				start += step;
			}
		}
		// The optimal size is written again because the blocked updates use work as scratch space.
		work[1 + workBase] = optimalWork;
	}
}

internal sealed class RandomFactory
{
	public RandomFactory()
	{
	}
	/// <summary>
	/// One shifted sweep over the quotient-difference data in z, packed four values per index;
	/// pingPong (0 or 1) picks which interleaved half is read and which is written. Fewer than
	/// three entries between first and last leave z and every output untouched.
	/// </summary>
	public void SolveSweep(int first, int last, ref double[] z, int zOffset, int pingPong, double shift, ref double minD, ref double minD1, ref double minD2, ref double dN, ref double dN1, ref double dN2, bool ieee)
	{
		int zBase = -1 + zOffset;
		if (last - first - 1 <= 0)
		{
			return;
		}
		int j4 = 4 * first + pingPong - 3;
		int j4p2;
		double ratio;
		double minE = z[j4 + 4 + zBase];
		double d = z[j4 + zBase] - shift;
		minD = d;
		minD1 = -z[j4 + zBase];
		// With ieee true there is no sign check; a zero pivot is left to IEEE infinity and NaN
		// arithmetic, which then spreads into minD.
		if (ieee)
		{
			if (pingPong == 0)
			{
				for (j4 = 4 * first; j4 <= 4 * (last - 3); j4 += 4)
				{
					z[j4 - 2 + zBase] = d + z[j4 - 1 + zBase];
					ratio = z[j4 + 1 + zBase] / z[j4 - 2 + zBase];
					d = d * ratio - shift;
					minD = Math.Min(minD, d);
					z[j4 + zBase] = z[j4 - 1 + zBase] * ratio;
					minE = Math.Min(z[j4 + zBase], minE);
				}
			}
			else
			{
				for (j4 = 4 * first; j4 <= 4 * (last - 3); j4 += 4)
				{
					z[j4 - 3 + zBase] = d + z[j4 + zBase];
					ratio = z[j4 + 2 + zBase] / z[j4 - 3 + zBase];
					d = d * ratio - shift;
					minD = Math.Min(minD, d);
					z[j4 - 1 + zBase] = z[j4 + zBase] * ratio;
					minE = Math.Min(z[j4 - 1 + zBase], minE);
				}
			}
			// The last two steps are unrolled so the pivots before the end (dN2, dN1) and the
			// minima that exclude them (minD2, minD1) can be kept separately.
			dN2 = d;
			minD2 = minD;
			j4 = 4 * (last - 2) - pingPong;
			j4p2 = j4 + 2 * pingPong - 1;
			z[j4 - 2 + zBase] = dN2 + z[j4p2 + zBase];
			z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
			dN1 = z[j4p2 + 2 + zBase] * (dN2 / z[j4 - 2 + zBase]) - shift;
			minD = Math.Min(minD, dN1);
			minD1 = minD;
			j4 += 4;
			j4p2 = j4 + 2 * pingPong - 1;
			z[j4 - 2 + zBase] = dN1 + z[j4p2 + zBase];
			z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
			dN = z[j4p2 + 2 + zBase] * (dN1 / z[j4 - 2 + zBase]) - shift;
			minD = Math.Min(minD, dN);
		}
		else
		{
			if (pingPong == 0)
			{
				for (j4 = 4 * first; j4 <= 4 * (last - 3); j4 += 4)
				{
					z[j4 - 2 + zBase] = d + z[j4 - 1 + zBase];
					// Without IEEE arithmetic a negative pivot stops the sweep at once, so z and
					// the outputs stay partly updated and the caller must read the sign of minD or
					// d.
					if (d < 0d)
					{
						return;
					}
					z[j4 + zBase] = z[j4 + 1 + zBase] * (z[j4 - 1 + zBase] / z[j4 - 2 + zBase]);
					d = z[j4 + 1 + zBase] * (d / z[j4 - 2 + zBase]) - shift;
					minD = Math.Min(minD, d);
					minE = Math.Min(minE, z[j4 + zBase]);
				}
			}
			else
			{
				for (j4 = 4 * first; j4 <= 4 * (last - 3); j4 += 4)
				{
					z[j4 - 3 + zBase] = d + z[j4 + zBase];
					if (d < 0d)
					{
						return;
					}
					z[j4 - 1 + zBase] = z[j4 + 2 + zBase] * (z[j4 + zBase] / z[j4 - 3 + zBase]);
					d = z[j4 + 2 + zBase] * (d / z[j4 - 3 + zBase]) - shift;
					minD = Math.Min(minD, d);
					minE = Math.Min(minE, z[j4 - 1 + zBase]);
				}
			}
			dN2 = d;
			minD2 = minD;
			j4 = 4 * (last - 2) - pingPong;
			j4p2 = j4 + 2 * pingPong - 1;
			z[j4 - 2 + zBase] = dN2 + z[j4p2 + zBase];
			if (dN2 < 0d)
			{
				return;
			}
			z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
			dN1 = z[j4p2 + 2 + zBase] * (dN2 / z[j4 - 2 + zBase]) - shift;
			minD = Math.Min(minD, dN1);
			minD1 = minD;
			j4 += 4;
			j4p2 = j4 + 2 * pingPong - 1;
			z[j4 - 2 + zBase] = dN1 + z[j4p2 + zBase];
			if (dN1 < 0d)
			{
				return;
			}
			z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
			dN = z[j4p2 + 2 + zBase] * (dN1 / z[j4 - 2 + zBase]) - shift;
			minD = Math.Min(minD, dN);
		}
		// The final pivot and the smallest off-diagonal seen are written back into the tail slots
		// of z for the next sweep.
		z[j4 + 2 + zBase] = dN;
		z[4 * last - pingPong + zBase] = minE;
	}
}

internal static class MeshValidator
{
	private static StrategyFactory predicates = StrategyFactory.Create();
	/// <summary>
	/// Counts orientation and adjacency faults across all cells and restores the global validation
	/// flag before returning. Vertices without a cell are only logged, never counted.
	/// </summary>
	public static bool CheckConsistency(ContourData data)
	{
		Edge3 edge = default(Edge3);
		Edge3 twin = default(Edge3);
		Edge3 back = default(Edge3);
		IEntityCollection<LogMessage> log = MessageQueue.GetInstance();
		bool previousFlag = ValidationOptions.GetGlobalFlag();
		ValidationOptions.SetGlobalFlag(false);
		int errors = 0;
		foreach (GraphNode2 cell in data.Cells)
		{
			edge.Cell = cell;
			edge.Edge = 0;
			while (edge.Edge < 3)
			{
				TaggedPlanePoint next = edge.GetNextVertex();
				TaggedPlanePoint previous = edge.GetPreviousVertex();
				if (edge.Edge == 0)
				{
					TaggedPlanePoint vertex = edge.GetVertex();
					// Checked only at edge 0, so each triangle is tested once. Degenerate
					// triangles (orientation 0) count as faults too.
					if (predicates.TriangleArea(next, previous, vertex) <= 0d)
					{
						if (MessageQueue.IsEnabled())
						{
							log.MoveEntry(string.Format(StringResources.GetString(923150402), (object)cell.level), StringResources.GetString(923150357));
						}
						errors++;
					}
				}
				edge.MoveToTwin(ref twin);
				// A twin cell with level -1 has no neighbour to cross-check.
				if (twin.Cell.level != -1)
				{
					twin.MoveToTwin(ref back);
					// The twin of the twin must lead back to the same cell and edge.
					if ((object)edge.Cell != (object)back.Cell || edge.Edge != back.Edge)
					{
						if ((object)edge.Cell == (object)back.Cell && MessageQueue.IsEnabled())
						{
							log.MoveEntry(StringResources.GetString(923150322), StringResources.GetString(923150357));
						}
						errors++;
					}
					TaggedPlanePoint twinNext = twin.GetNextVertex();
					TaggedPlanePoint twinPrevious = twin.GetPreviousVertex();
					// A shared edge must appear with its endpoints reversed in the neighbouring
					// cell.
					if ((PlanePoint)next != (PlanePoint)twinPrevious || (PlanePoint)previous != (PlanePoint)twinNext)
					{
						if (MessageQueue.IsEnabled())
						{
							log.MoveEntry(StringResources.GetString(923150245), StringResources.GetString(923150357));
						}
						errors++;
					}
				}
				edge.Edge++;
			}
		}
		data.MapVertices();
		foreach (TaggedPlanePoint vertex in data.Vertices.Values)
		{
			if (vertex.tag.Cell == null && MessageQueue.IsEnabled())
			{
				log.MoveEntry(StringResources.GetString(923150188) + vertex.Id.ToString() + StringResources.GetString(923150170), StringResources.GetString(923150357));
			}
		}
		ValidationOptions.SetGlobalFlag(previousFlag);
		return errors == 0;
	}
	public static bool CheckFaceOrder(ContourData data)
	{
		return CheckFaceOrder(data, false);
	}
	public static bool CheckFaceOrderStrict(ContourData data)
	{
		return CheckFaceOrder(data, true);
	}
	/// <summary>
	/// Counts shared edges whose opposite vertex falls inside the circumcircle. Edges touching a
	/// super vertex or a boundary cell are skipped. In strict mode with constraints, constrained
	/// edges are skipped as well.
	/// </summary>
	private static bool CheckFaceOrder(ContourData data, bool strict)
	{
		Edge3 edge = default(Edge3);
		Edge3 twin = default(Edge3);
		CursorState attribute = default(CursorState);
		IEntityCollection<LogMessage> log = MessageQueue.GetInstance();
		bool previousFlag = ValidationOptions.GetGlobalFlag();
		ValidationOptions.SetGlobalFlag(false);
		int errors = 0;
		TaggedPlanePoint superA = data.InfVertex1;
		TaggedPlanePoint superB = data.InfVertex2;
		TaggedPlanePoint superC = data.InfVertex3;
		foreach (GraphNode2 cell in data.Cells)
		{
			edge.Cell = cell;
			edge.Edge = 0;
			while (edge.Edge < 3)
			{
				TaggedPlanePoint next = edge.GetNextVertex();
				TaggedPlanePoint previous = edge.GetPreviousVertex();
				TaggedPlanePoint vertex = edge.GetVertex();
				edge.MoveToTwin(ref twin);
				TaggedPlanePoint opposite = twin.GetVertex();
				// Comparing levels tests each shared edge from one side only.
				bool isCandidate = edge.Cell.level < twin.Cell.level && !Edge3.IsBoundaryCell(twin.Cell) && twin.Cell.level != -1 && (PlanePoint)next != (PlanePoint)superA && (PlanePoint)next != (PlanePoint)superB && (PlanePoint)next != (PlanePoint)superC && (PlanePoint)previous != (PlanePoint)superA && (PlanePoint)previous != (PlanePoint)superB && (PlanePoint)previous != (PlanePoint)superC && (PlanePoint)vertex != (PlanePoint)superA && (PlanePoint)vertex != (PlanePoint)superB && (PlanePoint)vertex != (PlanePoint)superC && (PlanePoint)opposite != (PlanePoint)superA && (PlanePoint)opposite != (PlanePoint)superB && (PlanePoint)opposite != (PlanePoint)superC;
				if ((strict && data.HasConstraints) & isCandidate)
				{
					edge.GetAttribute(ref attribute);
					if (attribute.Edge.ConstraintIndex != -1)
					{
						isCandidate = false;
					}
				}
				if (isCandidate && predicates.InCircle(next, previous, vertex, opposite) > 0d)
				{
					if (MessageQueue.IsEnabled())
					{
						log.MoveEntry(string.Format(StringResources.GetString(923150114), (object)edge.Cell.level, (object)twin.Cell.level), StringResources.GetString(923150057));
					}
					errors++;
				}
				edge.Edge++;
			}
		}
		ValidationOptions.SetGlobalFlag(previousFlag);
		return errors == 0;
	}
}

internal sealed class LookupTable<T0, T1> : IComparer<T0>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Func<T0, T1> keySelector;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IComparer<T1> keyComparer;
	public LookupTable(Func<T0, T1> selector) : this(selector, null)
	{
	}
	public LookupTable(Func<T0, T1> selector, IComparer<T1> comparer)
	{
		keyComparer = comparer ?? Comparer<T1>.Default;
		keySelector = selector;
	}
	/// <summary>
	/// Nulls sort before any value, and two nulls are equal.
	/// </summary>
	public int Compare(T0 x, T0 y)
	{
		if ((object)x == null && (object)y == null)
		{
			return 0;
		}
		if ((object)x == null)
		{
			return -1;
		}
		if ((object)y == null)
		{
			return 1;
		}
		return keyComparer.Compare(keySelector(x), keySelector(y));
	}
}

internal sealed class PolylineSimplifier
{
	public PolylineSimplifier()
	{
	}
	/// <summary>
	/// Recursive Douglas-Peucker on the closed range start..end. Endpoints are never added here,
	/// and kept indices come out in recursion order, not sorted.
	/// </summary>
	private static void SimplifyRange<T>(IList<T> points, int start, int end, double tolerance, List<int> keptIndices) where T : Point2D
	{
		double maxDistance = 0d;
		int farthest = 0;
		// Point3D inputs use 3D distance; any other Point2D type ignores Z.
		if (typeof(Point3D).IsAssignableFrom(typeof(T)))
		{
			for (int index = start; index < end; index++)
			{
				double distance = DistanceToSegment3D(points[start] as Point3D, points[end] as Point3D, points[index] as Point3D);
				if (distance > maxDistance)
				{
					maxDistance = distance;
					farthest = index;
				}
			}
		}
		else
		{
			for (int index = start; index < end; index++)
			{
				double distance = DistanceToSegment2D(points[start], points[end], points[index]);
				if (distance > maxDistance)
				{
					maxDistance = distance;
					farthest = index;
				}
			}
		}
		// farthest stays 0 when no point is farther than zero, so a range that is already straight
		// ends the recursion.
		if (maxDistance > tolerance && farthest != 0)
		{
			keptIndices.Add(farthest);
			SimplifyRange<T>(points, start, farthest, tolerance, keptIndices);
			SimplifyRange<T>(points, farthest, end, tolerance, keptIndices);
		}
	}
	private static double DistanceToSegment3D(Point3D start, Point3D end, Point3D point)
	{
		Segment3D segment = new Segment3D(start, end);
		double parameter = segment.ClosestPointTo(point);
		Point3D closest = segment.PointAt(parameter);
		return point.DistanceTo(closest);
	}
	private static double DistanceToSegment2D(Point2D start, Point2D end, Point2D point)
	{
		Segment2D segment = new Segment2D(start, end);
		double parameter = segment.ClosestPointTo(point);
		Point2D closest = segment.PointAt(parameter);
		return point.DistanceTo(closest);
	}
}


internal sealed class HiddenLineNode : TreeNode3
{
	internal IList<int> VisibleIndices;
	public HiddenLineNode(QuadNode node) : this(node, null)
	{
	}
	public HiddenLineNode(QuadNode node, IList<int> visibleIndices)
	{
		VisibleIndices = visibleIndices;
		children = new HiddenLineNode[4];
	}
	public HiddenLineNode[] GetChildren()
	{
		return (HiddenLineNode[])children;
	}
	public void BuildVisibility(SpatialRows[] rows, double[,] bounds, QuadNode node)
	{
		if (!Split(rows, bounds, node))
		{
			return;
		}
		for (int index = 0; index < 4; index++)
		{
			GetChildren()[index].BuildVisibility(rows, bounds, node.GetChildren()[index]);
		}
	}
	/// <summary>
	/// Mirrors one level of the QuadNode tree. A node with no children becomes a leaf and keeps its
	/// indices.
	/// </summary>
	private bool Split(SpatialRows[] rows, double[,] bounds, QuadNode node)
	{
		if (node.GetChildren() == null)
		{
			children = null;
			return false;
		}
		// The x split sits at child 1's MinX. Each side's first output goes to children 0 and 1
		// and its second output to children 2 and 3.
		double splitX = node.GetChildren()[1].MinX;
		List<int> leftIndices, rightIndices;
		HiddenLinesView.SplitIndices(node.MinX, splitX, node.MinY, node.MaxY, rows, bounds, VisibleIndices, out leftIndices, out rightIndices);
		List<int>[] leftParts = new List<int>[2];
		List<int>[] rightParts = new List<int>[2];
		QuadNode child = node.GetChildren()[0];
		HiddenLinesView.SplitIndices(child.MinX, child.MaxX, child.MinY, child.MaxY, rows, bounds, leftIndices, out leftParts[0], out leftParts[1]);
		child = node.GetChildren()[1];
		HiddenLinesView.SplitIndices(child.MinX, child.MaxX, child.MinY, child.MaxY, rows, bounds, rightIndices, out rightParts[0], out rightParts[1]);
		GetChildren()[0] = new HiddenLineNode(node, leftParts[0]);
		GetChildren()[1] = new HiddenLineNode(node, rightParts[0]);
		GetChildren()[2] = new HiddenLineNode(node, leftParts[1]);
		GetChildren()[3] = new HiddenLineNode(node, rightParts[1]);
		// After a split only the leaves keep index lists.
		VisibleIndices = null;
		return true;
	}
}
