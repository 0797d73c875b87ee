using System;
using devDept.Geometry;

internal sealed class Solver
{
	private StringMatcher stringMatcher;
	private PathPlanner pathPlanner;
	private DecompositionDriver decompositionDriver;
	private BlockSolverCore blockSolverCore;
	private LayoutConverter layoutConverter;
	private PermutationApplier permutationApplier;
	private AuxiliaryRoutines auxiliaryRoutines;
	private QrDecomposer qrDecomposer;
	private Balancer balancer;
	private TriangularSolverDriver triangularSolverDriver;
	private ErrorLog errorLog;

	/// <summary>
    /// Init instance
    /// </summary>
    public Solver(StringMatcher matcher, PathPlanner planner, DecompositionDriver decomposition, BlockSolverCore blockSolver, LayoutConverter layout, PermutationApplier permutation, AuxiliaryRoutines auxiliary, QrDecomposer qr, Balancer householder, TriangularSolverDriver triangular, ErrorLog log)
	{
		stringMatcher = matcher;
		pathPlanner = planner;
		decompositionDriver = decomposition;
		blockSolverCore = blockSolver;
		layoutConverter = layout;
		permutationApplier = permutation;
		auxiliaryRoutines = auxiliary;
		qrDecomposer = qr;
		balancer = householder;
		triangularSolverDriver = triangular;
		errorLog = log;
	}

	/// <summary>
    /// Init instance
    /// </summary>
    public Solver()
	{
		// One StringMatcher, ErrorLog and MatrixUpdater are shared by every part built here.
		var matcher = new StringMatcher();
		var log = new ErrorLog();
		var context = new Context();
		var magnitude = new MagnitudeCalculator();
		var vectorMath = new VectorMath4();
		var scaler = new MatrixColumnScaler();
		var swapper = new VectorSwapper();
		var pivotFinder = new PivotFinder();
		var permutation = new PermutationApplier();
		var multiplier = new MatrixMultiplier(matcher, log);
		var bandMultiplier = new BandMatrixMultiplier(log);
		var updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		var machineParameters = new MachineParameters(context);
		var reader = new ArrayReader(context);
		var levelEstimator = new LevelEstimator(context);
		var pipeline = new Pipeline(context, machineParameters, reader, levelEstimator);
		var adapterFactory = new AdapterFactory(matcher, pipeline);
		var dispatcher = new Dispatcher2(adapterFactory, magnitude, vectorMath, scaler);
		var decomposition = new DecompositionDriver(updater, dispatcher, log);
		var householder = new Balancer(matcher, updater, log);
		var planner = new PathPlanner(decomposition, updater, dispatcher, householder, swapper, log, pivotFinder, adapterFactory, vectorMath);
		var blockSolver = new BlockSolverCore(updater, dispatcher, log);
		var layout = new LayoutConverter(matcher);
		var auxiliary = new AuxiliaryRoutines(matcher);
		var qr = new QrDecomposer(updater, scaler, log);
		var triangular = new TriangularSolverDriver(matcher, updater, log);
		stringMatcher = matcher;
		pathPlanner = planner;
		decompositionDriver = decomposition;
		blockSolverCore = blockSolver;
		layoutConverter = layout;
		permutationApplier = permutation;
		auxiliaryRoutines = auxiliary;
		qrDecomposer = qr;
		balancer = householder;
		triangularSolverDriver = triangular;
		errorLog = log;
	}

    public void ApplyBandUpdate(string jobU, string jobV, string jobQ, int rowsA, int rowsB, int cols, ref double[] matA, int aOffset, int lda, ref double[] matB, int bOffset, int ldb, double tolA, double tolB, ref int rankK, ref int rankL, ref double[] matU, int uOffset, int ldu, ref double[] matV, int vOffset, int ldv, ref double[] matQ, int qOffset, int ldq, ref int[] iwork, int iworkOffset, ref double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
	{
		int i;
		int j; 
		int aShift; 
		bool wantQ;
		int aColumn; 
		bool wantU; 
		int bShift; 
		bool forward;
		bool wantV;
		int bColumn; 
		int uShift; 
		int vShift; 
		int iworkShift;
		forward = false;
		wantQ = false;
		wantU = false;
		wantV = false;
	
		i = 0;
		j = 0;
		bColumn = 0;
		aColumn = 0;
	
		// Shifts make the arrays 1-based and column-major: element (i,j) of A is matA[i + j*lda +
		// aShift]. With lda=5 and aOffset=0, (2,3) maps to index 11.
		aShift = -1 - lda + aOffset;
		bShift = -1 - ldb + bOffset;
		uShift = -1 - ldu + uOffset;
		vShift = -1 - ldv + vOffset;
		iworkShift = -1 + iworkOffset;

	
		// Only the first character of each job string takes part in the comparisons.
		jobU = jobU.Substring(0,1);
		jobV = jobV.Substring(0,1);
		jobQ = jobQ.Substring(0,1);
		wantU = stringMatcher.IsSameInitial(jobU, StringResources.GetString(923160912));
		wantV = stringMatcher.IsSameInitial(jobV, StringResources.GetString(923160813));
		wantQ = stringMatcher.IsSameInitial(jobQ, StringResources.GetString(923160234));
	
		forward = true;
	
		info = 0;
	
		// Negative info is the position of the rejected argument, counting each array and its
		// offset as one.
		if (!wantU && !stringMatcher.IsSameInitial(jobU, StringResources.GetString(923160896)))
		{
			info = -1; //Abnormal exit
		}
		else if (!wantV && !stringMatcher.IsSameInitial(jobV, StringResources.GetString(923160896)))
		{
			info = -2; //Abnormal exit
		}
		else if (!wantQ && !stringMatcher.IsSameInitial(jobQ, StringResources.GetString(923160896)))
		{
			info = -3; //Abnormal exit
		}
		else if (rowsA < 0)
		{
			info = -4; //Abnormal exit
		}
		else if (rowsB < 0)
		{
			info = -5; //Abnormal exit
		}
		else if (cols < 0)
		{
			info = -6; //Abnormal exit
		}
		else if (lda < Math.Max(1, rowsA))
		{
			info = -8; //Abnormal exit
		}
		else if (ldb < Math.Max(1, rowsB))
		{
			info = -10; //Abnormal exit
		}
		else if (ldu < 1 || (wantU && ldu < rowsA))
		{
			info = -16; //Abnormal exit
		}
		else if (ldv < 1 || (wantV && ldv < rowsB))
		{
			info = -18; //Abnormal exit
		}
		else if (ldq < 1 || (wantQ && ldq < cols))
		{
			info = -20; //Abnormal exit
		}
	
		if (info != 0)
		{
			errorLog.xrj(StringResources.GetString(923159778), -info);
			return; //Abnormal exit
		}
	
		// Every column starts with a zero iwork entry; after the factorization iwork holds the
		// column order that is then applied to A and, later, to Q.
		for(i=1; i<=cols; i++)
		{
			iwork[i+iworkShift] = 0;
		}
	
		pathPlanner.Factorize(rowsB, cols, ref matB, bOffset, ldb, ref iwork, iworkOffset, ref tau, tauOffset, ref work, workOffset, ref info);
	
		// A gets the same column order as B so the two stay aligned column for column.
		permutationApplier.ApplyPermutation(forward, rowsA, cols, ref matA, aOffset, lda, ref iwork, iworkOffset);
	
		rankL = 0;
		// rankL counts diagonal entries of B whose magnitude exceeds tolB, among the first
		// min(rowsB, cols).
		for(i=1; i<=Math.Min(rowsB, cols); i++)
		{
			if (Math.Abs(matB[(i + (i * ldb)) + bShift]) > tolB)
			{
				rankL++;
			}
		}
	
		if (wantV)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rowsB, rowsB, 0.00000, 0.00000, ref matV, vOffset, ldv);
	
			// The reflectors below B's diagonal are copied into V before the loops below overwrite
			// them with zeros.
			if (rowsB > 1)
			{
				layoutConverter.Copy(StringResources.GetString(923160643), (rowsB - 1), cols, matB, (2 + ldb + bShift), ldb, ref matV, (2 + ldv + vShift), ldv);
			}
	
			qrDecomposer.ApplyQ(rowsB, rowsB, Math.Min(rowsB, cols), ref matV, vOffset, ldv, tau, tauOffset, ref work, workOffset, ref info);
		}
	
		for(j=1; j<=rankL - 1; j++)
		{
			bColumn = (j * ldb) + bShift;
			for(i= j + 1; i<=rankL; i++)
			{
				matB[i+bColumn] = 0.00000;
			}
		}
	
		if (rowsB > rankL)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rowsB - rankL, cols, 0.00000, 0.00000, ref matB, ((rankL + 1) + ldb + bShift), ldb);
		}
	
		if (wantQ)
		{
			// Q starts as the identity and takes the column order found for B.
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), cols, cols, 0.00000, 1.00000, ref matQ, qOffset, ldq);
	
			permutationApplier.ApplyPermutation(forward, cols, cols, ref matQ, qOffset, ldq, ref iwork, iworkOffset);
		}
	
		if (rowsB >= rankL && cols != rankL)
		{
			blockSolverCore.Factor(rankL, cols, ref matB, bOffset, ldb, ref tau, tauOffset, ref work, workOffset, ref info);
	
			triangularSolverDriver.SolveTriangularSystem(StringResources.GetString(923160509), StringResources.GetString(923160564), rowsA, cols, rankL, ref matB, bOffset, ldb, tau, tauOffset, ref matA, aOffset, lda, ref work, workOffset, ref info);
	
			if (wantQ)
			{
				triangularSolverDriver.SolveTriangularSystem(StringResources.GetString(923160509), StringResources.GetString(923160564), cols, cols, rankL, ref matB, bOffset, ldb, tau, tauOffset, ref matQ, qOffset, ldq, ref work, workOffset, ref info);
			}
	
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rankL, cols - rankL, 0.00000, 0.00000, ref matB, (1 + ldb + bShift), ldb);
	
			// Leaves the top rankL rows of B's last rankL columns upper triangular. With cols=5
			// and rankL=2, only B(2,4) is cleared in column 4 and nothing in column 5.
			for(j=cols - rankL + 1; j<=cols; j++)
			{
				bColumn = (j * ldb) + bShift;
				for(i=((1 + j) - cols) + rankL; i<=rankL; i++)
				{
					matB[i+bColumn] = 0.00000;
				}
			}
		}
	
		for(i=1; i<=cols - rankL; i++)
		{
			iwork[i+iworkShift] = 0;
		}
	
		// Second stage: only the first cols-rankL columns of A are factorized; the last rankL
		// columns are updated from the same reflectors below.
		pathPlanner.Factorize(rowsA, cols - rankL, ref matA, aOffset, lda, ref iwork, iworkOffset, ref tau, tauOffset, ref work, workOffset, ref info);
	
		rankK = 0;
		for(i=1; i<=Math.Min(rowsA, cols - rankL); i++)
		{
			if (Math.Abs(matA[(i + (i * lda)) + aShift]) > tolA)
			{
				rankK++;
			}
		}
	
		// The reflectors of A's leading columns are applied to its trailing rankL columns.
		balancer.ApplyHouseholder(StringResources.GetString(923160654), StringResources.GetString(923160564), rowsA, rankL, Math.Min(rowsA, cols - rankL), ref matA, aOffset, lda, tau, tauOffset, ref matA, (1 + ((cols - rankL + 1) * lda) + aShift), lda, ref work, workOffset, ref info);
	
		if (wantU)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rowsA, rowsA, 0.00000, 0.00000, ref matU, uOffset, ldu);
			// As for V, the reflectors below A's diagonal are copied into U before that part of A
			// is zeroed.
			if (rowsA > 1)
			{
				layoutConverter.Copy(StringResources.GetString(923160643), rowsA - 1, cols - rankL, matA, 2 + lda + aShift, lda, ref matU, (2 + ldu) + uShift, ldu);
			}
			qrDecomposer.ApplyQ(rowsA, rowsA, Math.Min(rowsA, cols - rankL), ref matU, uOffset, ldu, tau, tauOffset, ref work, workOffset, ref info);
		}
	
		if (wantQ)
		{
			permutationApplier.ApplyPermutation(forward, cols, cols - rankL, ref matQ, qOffset, ldq, ref iwork, iworkOffset);
		}
	
		for(j=1; j<=rankK - 1; j++)
		{
			aColumn = (j * lda) + aShift;
			for(i= j + 1; i<=rankK; i++)
			{
				matA[i+aColumn] = 0.00000;
			}
		}
	
		if (rowsA > rankK)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rowsA - rankK, cols - rankL, 0.00000, 0.00000, ref matA, ((1 + rankK) + lda + aShift), lda);
		}
	
		if (cols - rankL > rankK)
		{
			blockSolverCore.Factor(rankK, cols - rankL, ref matA, aOffset, lda, ref tau, tauOffset, ref work, workOffset, ref info);
			if (wantQ)
			{
				triangularSolverDriver.SolveTriangularSystem(StringResources.GetString(923160509), StringResources.GetString(923160564), cols, cols - rankL, rankK, ref matA, aOffset, lda, tau, tauOffset, ref matQ, qOffset, ldq, ref work, workOffset, ref info);
			}
	
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rankK, cols - rankL - rankK, 0.00000, 0.00000, ref matA, aOffset, lda);
	
			// Leaves A(1:rankK, cols-rankL-rankK+1:cols-rankL) upper triangular. With cols=6,
			// rankL=1, rankK=2, column 4 clears row 2 and column 5 clears nothing.
			for(j=cols - rankL - rankK + 1; j<=(cols - rankL); j++)
			{
				aColumn = (j * lda) + aShift;
				for(i=(((1 + j) - cols) + rankL) + rankK; i<=rankK; i++)
				{
					matA[i+aColumn] = 0.00000;
				}
			}
		}
	
		if (rowsA > rankK)
		{
			// Factors the block of A below row rankK within the last rankL columns, and U's
			// columns from rankK+1 on take the same reflectors.
			decompositionDriver.FactorizeBand(rowsA - rankK, rankL, ref matA, ((1 + rankK) + ((cols - rankL + 1) * lda) + aShift), lda, ref tau, tauOffset, ref work, workOffset, ref info);
	
			if (wantU)
			{
				balancer.ApplyHouseholder(StringResources.GetString(923160509), StringResources.GetString(923160699), rowsA, rowsA - rankK, Math.Min(rowsA - rankK, rankL), ref matA, ((1 + rankK) + ((cols - rankL + 1) * lda) + aShift), lda, tau, tauOffset, ref matU, (1 + ((1 + rankK) * ldu) + uShift), ldu, ref work, workOffset, ref info);
			}
	
			for(j=cols - rankL +1; j<=cols; j++)
			{
				aColumn = (j * lda) + aShift;
				// Starts one row below the diagonal of that block, so row rankK+1 keeps the first
				// row of its triangle.
				for(i=((1 + j) - cols) + rankK + rankL; i<=rowsA; i++)
				{
					matA[i+aColumn] = 0.00000;
				}
			}
		}
	}
}

internal sealed class CornerSet
{
	public int Count;
	public Point3D[] Corners;

	public CornerSet()
	{
		Count = 0;
		// Corners always holds four non-null points; Count starts at zero and is independent of
		// the array length.
		Corners = new Point3D[4];
	
		for (int i=0; i<4; ++i)
		{
			Corners[i] = new Point3D();
		}
	}
}

internal sealed class ResultSink
{
	#region Fields
	
	private uint overflowCount;
	private uint underflowCount;
	private double minValue;
	private double maxValue;
	private double sum;
	private IDoubleVector edges = new IDoubleVector();
	private UIntVector counts = new UIntVector();
	#endregion
	/// <summary>
    /// Constructor - default
    /// </summary>
    public ResultSink()
	{
		overflowCount = 0;
		underflowCount = 0;
		// Min starts at the largest double and max at the most negative, so the first added value
		// replaces both; with nothing added they stay at these extremes.
		minValue = double.MaxValue;
		maxValue = double.MinValue;
		sum = 0.0;
	}
	/// <summary>
    /// Constructor - equally spaced bins spanning the given values, which are then added
    /// </summary>
    /// <param name="binCount">Number of bins</param>
    /// <param name="values">Values to add</param>
    public ResultSink(uint binCount, IDoubleVector values)
	{
		Initialize(binCount, values);
	}
	/// <summary>
    /// Constructor - bins delimited by the given edges
    /// </summary>
    /// <param name="binEdges">Bin edges</param>
    public ResultSink(IDoubleVector binEdges)
	{
		Initialize(binEdges);
	}
	/// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="other">Other instance</param>
    public ResultSink(ResultSink other)
	{
		CopyFrom(other);
	}
	#region Methods
	/// <summary>
    /// Assignment Method
    /// </summary>
    /// <param name="other">Other instance</param>
    public ResultSink CopyFrom(ResultSink other)
	{
		underflowCount = other.underflowCount;
		overflowCount = other.overflowCount;
		minValue = other.minValue;
		maxValue = other.maxValue;
		sum = other.sum;
		edges.AppendFrom(other.edges);
		counts.TryCopyFrom(other.counts);
		return this;
	}
	/// <summary>
    /// Builds equally spaced bins spanning the given values and adds them
    /// </summary>
    /// <param name="binCount">Number of bins</param>
    /// <param name="values">Values to add</param>
    public void Initialize(uint binCount, IDoubleVector values)
	{
		System.Tuple<double,double> range = new System.Tuple<double,double>(0, 0);
	
		ResetState();
		if (values.IsEmpty() || binCount == 0)
		{
			return;
		}
	
		edges.Resize(binCount + 1);
		counts.ResizeFill(binCount, 0);
	
		range = VectorMath.MinMax(values);
		// With edges from the minimum to the maximum, the minimum itself falls into underflow
		// because a value equal to the first edge is not binned. Example: values 0..10 with 5 bins
		// give width 2 and edges 0,2,4,6,8,10, and 0 counts as underflow. If all values are equal,
		// width is 0 and every value goes to underflow.
		double width = (range.Item2 - range.Item1) / binCount;
	
		for(uint k=0; k<(binCount + 1); k++)
		{
			double edge = (k * width) + range.Item1;
			edges.SetAt(k, edge);
		}
		AddRange(values);
	}
	/// <summary>
    /// Builds bins delimited by the given edges
    /// </summary>
    /// <param name="binEdges">Bin edges</param>
    public void Initialize(IDoubleVector binEdges)
	{
		ResetState();
	
		// With fewer than two edges there are no bins; Add then tracks only min, max and sum.
		if (binEdges.GetLength() < 2)
		{
			return;
		}
	
		counts.ResizeFill(binEdges.GetLength() - 1, 0);
		edges.AppendFrom(binEdges);
	
		ArrayFiller.iwn(edges.GetStartIndex(), edges.GetEnd(), edges);
	}
	/// <summary>
    /// Dataset clear
    /// </summary>
    public void ResetState()
	{
		underflowCount = 0;
		overflowCount = 0;
		minValue = double.MaxValue;
		maxValue = double.MinValue;
		sum = 0.0;
		edges.Clear();
		counts.Clear();
	}
	/// <summary>
    /// Number of bins
    /// </summary>
    /// <returns></returns>
    public uint GetBinCount()
	{
		return counts.GetLength();
	}
	/// <summary>
    /// Bin edges
    /// </summary>
    /// <returns></returns>
    public IDoubleVector GetEdges()
	{
		return edges;
	}
	/// <summary>
    /// Value from internal boundaries
    /// </summary>
    /// <param name="index">Edge index</param>
    /// <returns></returns>
    public double GetEdge(uint index)
	{
		return edges.GetAt(index);
	}
	/// <summary>
    /// Observation of internal counters
    /// </summary>
    /// <returns></returns>
    public UIntVector GetBinCounts()
	{
		return counts;
	}
	/// <summary>
    /// Access dataset counts using an index
    /// </summary>
    /// <param name="index">Bin index</param>
    /// <returns></returns>
    public uint GetCountAt(uint index)
	{
		return counts.GetValueAt(index);
	}
	/// <summary>
    /// Total number of elements
    /// </summary>
    /// <returns></returns>
    public uint GetTotalCount()
	{
		// Total includes underflow and overflow, not only the binned counts.
		uint total = underflowCount + overflowCount;
		if (!counts.IsEmpty())
		{
			uint binTotal = VectorMath.Sum(counts);
			total += binTotal;
		}
		return total;
	}
	/// <summary>
    /// Number of elements (counts) with values greater than the last abscissa (xend)
    /// </summary>
    /// <returns></returns>
    public uint GetOverflowCount()
	{
		return overflowCount;
	}
	/// <summary>
    /// Maximum value added
    /// </summary>
    /// <returns></returns>
    public double GetMaxValue()
	{
		return maxValue;
	}
	/// <summary>
    /// Number of elements (counts) with values less than or equal to the first abscissa (xbegin)
    /// </summary>
    /// <returns></returns>
    public uint GetUnderflowCount()
	{
		return underflowCount;
	}
	/// <summary>
    /// Minimum value added
    /// </summary>
    /// <returns></returns>
    public double GetMinValue()
	{
		return minValue;
	}
	/// <summary>
    /// Average value added
    /// </summary>
    /// <returns></returns>
    public double GetMean()
	{
		double mean = sum;
		// With no counts the raw sum is returned rather than dividing by zero.
		if (GetTotalCount() > 0u)
		{
			mean /= GetTotalCount();
		}
		return mean;
	}
	/// <summary>
    /// Statistics clear
    /// </summary>
    public void ClearBins()
	{
		// Edges are kept and only counts and statistics are cleared; ResetState also drops the
		// edges.
		overflowCount = 0;
		underflowCount = 0;
		minValue = double.MaxValue;
		maxValue = double.MinValue;
		sum = 0.0;
		VectorMath.Fill(0u, counts);
	}
	/// <summary>
    /// Add a value with count = 1
    /// </summary>
    /// <param name="value">Added value.</param>
    public void Add(double value)
	{
		Add(value, 1u);
	}
	/// <summary>
    /// Add a value with count = "count"
    /// </summary>
    /// <param name="value">Value to add.</param>
    /// <param name="count">Number of times the value is counted.</param>
    public void Add(double value, uint count)
	{
		// Min, max and sum are updated even when no bins exist, though no count is recorded then.
		if (value < minValue)
		{
			minValue = value;
		}
		if (value > maxValue)
		{
			maxValue = value;
		}
		sum += count * value;
		if (edges.IsEmpty())
		{
			return; // return without adding the count
		}
	
		double first = edges.GetAt(0);
		double last = edges.Last();
	
		// A bin covers values above its lower edge up to and including its upper edge.
		if (value <= first)
		{
			underflowCount += count;
		}
		else if (value > last)
		{
			overflowCount += count;
		}
		else
		{
			double key = value;
			// The index returned, less the start index and one, selects the bin whose upper edge
			// bounds the value.
			uint bin = ArrayFiller.ivr(edges.GetStartIndex(), edges.GetEnd(), edges, key) - edges.GetStartIndex() - 1;
			uint current = counts.GetValueAt(bin);
			counts.SetAt(bin, current + count);
		}
	}
	/// <summary>
    /// Add a set of values
    /// </summary>
    /// <param name="values">Values to add</param>
    public void AddRange(IDoubleVector values)
	{
		// Unlike Add, nothing at all is recorded here when there are no edges.
		if (edges.IsEmpty() || values.IsEmpty())
		{
			return;
		}
	
		for(uint k=values.GetStartIndex(); k != values.GetEnd(); k++)
		{
			double value = values.GetAt(k);
			Add(value, 1u);
		}
	}
	/// <summary>
    /// Stream send
    /// </summary>
    /// <param name="sink">Instance to report.</param>
    /// <param name="writer">Output stream.</param>
    public static void WriteReport(ResultSink sink, System.IO.StreamWriter writer)
	{
		string line;
	
		line = string.Format(StringResources.GetString(922884771), sink.GetBinCount());
		// Each line goes to both the stream and the console.
		writer.WriteLine(line);
		Console.WriteLine(line);
		line = string.Format(StringResources.GetString(922884730), sink.GetTotalCount());
		writer.WriteLine(line);
		Console.WriteLine(line);
		line = string.Format(StringResources.GetString(922884689), sink.GetOverflowCount());
		writer.WriteLine(line);
		Console.WriteLine(line);
		line = string.Format(StringResources.GetString(922884648), sink.GetUnderflowCount());
		writer.WriteLine(line);
		Console.WriteLine(line);
	
		if (sink.GetTotalCount() > 0u)
		{
			line = string.Format(StringResources.GetString(922884607), sink.GetMaxValue().ToString(StringResources.GetString(923210057)));
			writer.WriteLine(line);
			Console.WriteLine(line);
			line = string.Format(StringResources.GetString(922884570), sink.GetMean().ToString(StringResources.GetString(923210057)));
			writer.WriteLine(line);
			Console.WriteLine(line);
			line = string.Format(StringResources.GetString(922884533), sink.GetMinValue().ToString(StringResources.GetString(923210057)));
			writer.WriteLine(line);
			Console.WriteLine(line);
		}
	
		line = string.Format(StringResources.GetString(922884496));
		writer.WriteLine(line);
		Console.WriteLine(line);
	
		// Bins are listed from last to first; the unsigned loop stops once bin reaches zero, and
		// with no bins it does not run. Edge index bin is valid because there is one more edge
		// than bins.
		for(uint bin=sink.GetBinCount(); bin>=1; bin--)
		{
			double lower = sink.GetEdge(bin - 1);
			double upper = sink.GetEdge(bin);
			uint count = sink.GetCountAt(bin - 1);
			// An edge at the most negative or largest double is printed as text instead of a
			// number, marking an open-ended bin.
			if (lower > double.MinValue && upper < double.MaxValue)
			{
				line = string.Format(StringResources.GetString(922884436), new object[]{bin - 1, lower.ToString(StringResources.GetString(922884406)), upper.ToString(StringResources.GetString(922884406)), count});
			}
			else if (upper < double.MaxValue)
			{
				line = string.Format(StringResources.GetString(922884395), new object[]{bin - 1, StringResources.GetString(922884366), upper.ToString(StringResources.GetString(922884406)), count});
			}
			else if (lower > double.MinValue)
			{
				line = string.Format(StringResources.GetString(922884436), new object[]{bin - 1, lower.ToString(StringResources.GetString(922884406)), StringResources.GetString(922884355), count});
			}
			else
			{
				line = string.Format(StringResources.GetString(922884395), new object[]{bin - 1, StringResources.GetString(922884366), StringResources.GetString(922884355), count});
			}
			writer.Write(line);
			Console.Write(line);
		}
	}
	/// <summary>
    /// Console send
    /// </summary>
    /// <param name="sink">Instance to report.</param>
    public static void WriteReport(ResultSink sink)
	{
		Console.WriteLine(StringResources.GetString(922884304) + sink.GetBinCount());
		Console.WriteLine(StringResources.GetString(922884231) + sink.GetTotalCount());
		Console.WriteLine(StringResources.GetString(922884156) + sink.GetOverflowCount());
		Console.WriteLine(StringResources.GetString(922884080) + sink.GetUnderflowCount());
	
		// Statistics and bins are printed only when something has been counted.
		if (sink.GetTotalCount() > 0u)
		{
			Console.WriteLine(StringResources.GetString(923210072) + sink.GetMaxValue().ToString(StringResources.GetString(923210057)) + StringResources.GetString(923160859));
			Console.WriteLine(StringResources.GetString(923210038) + sink.GetMean().ToString(StringResources.GetString(923210057)) + StringResources.GetString(923160859));
			Console.WriteLine(StringResources.GetString(923210023) + sink.GetMinValue().ToString(StringResources.GetString(923210057)) + StringResources.GetString(923160859));
			Console.WriteLine();
			Console.WriteLine(StringResources.GetString(922883868));
	
			for(uint bin=sink.GetBinCount(); bin>=1; bin--)
			{
				double lower = sink.GetEdge(bin - 1);
				double upper = sink.GetEdge(bin);
				uint count = sink.GetCountAt(bin - 1);
				Console.WriteLine((bin - 1) + StringResources.GetString(923209744) + lower + StringResources.GetString(923222653) + upper + StringResources.GetString(923209744) + count);
			}
		}
	}
	#endregion
}

internal sealed class OrderingOptions
{
	private Assembler2 assembler;
	private ColumnSolver columnSolver;
	private QrDecomposer qrDecomposer;
	private ErrorLog errorLog;
	private BufferPool2 bufferPool;

	public OrderingOptions(Assembler2 panelAssembler, ColumnSolver solver, QrDecomposer qr, ErrorLog log, BufferPool2 pool)
	{
		assembler = panelAssembler;
		columnSolver = solver;
		qrDecomposer = qr;
		errorLog = log;
		bufferPool = pool;
	}

	public OrderingOptions()
	{
		StringMatcher matcher = new StringMatcher();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ErrorLog log = new ErrorLog();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timer = new TimerSource();
		Builder builder = new Builder(matcher, log);
		GradientCalc gradient = new GradientCalc(matcher, log);
		Assembler2 panelAssembler = new Assembler2(matcher, workspace, builder, gradient);
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
		ColumnSolver solver = new ColumnSolver(multiplier, triangularSolver, matcher);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		QrDecomposer qr = new QrDecomposer(new MatrixUpdater(multiplier, bandMultiplier, matcher), scaler, log);
		BufferPool2 pool = new BufferPool2(arrayPool, timer);
		assembler = panelAssembler;
		columnSolver = solver;
		qrDecomposer = qr;
		errorLog = log;
		bufferPool = pool;
	}

    public void ApplyBlockedUpdate(int rows, int cols, int reflectors, ref double[] matA, int aOffset, int lda, double[] tau, int tauOffset, ref double[] work, int workOffset, int lwork, ref int info)
	{
		int i;
		int blockSize;
		int kk;
		int ib;
		int j;
		int aShift;
		int ldwork;
		int l;
		int crossover;
		int optimalWork;
		int column;
		int workShift;
		bool queryOnly;
		i = 0;
		ib = 0;
		int ki;
		int minBlock;
		int tauShift;
		int lworkOpt;
		int innerInfo;
		optimalWork = 0;
		j = 0;
		ki = 0;
		kk = 0;
		l = 0;
		ldwork = 0;
		lworkOpt = 0;
		blockSize = 0;
		minBlock = 0;
		crossover = 0;
		column = 0;
		innerInfo = 0;
		aShift = -1 - lda + aOffset;
		tauShift = -1 + tauOffset;
		workShift = -1 + workOffset;
	
		info = 0;
		// lwork of -1 is a size query: after the arguments are checked, only work[first] is set,
		// to cols*blockSize with at least one column.
		queryOnly = lwork == -1;
	
		blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160070), StringResources.GetString(923160859), rows, cols, reflectors, -1);
		lworkOpt = Math.Max(1, cols) * blockSize;
		work[1 + workShift] = lworkOpt;
	
		if (rows < 0)
		{
			info = -1;
		}
		else if (cols < 0 || cols > rows)
		{
			info = -2;
		}
		else if (reflectors < 0 || reflectors > cols)
		{
			info = -3;
		}
		else if (lda < Math.Max(1, rows))
		{
			info = -5;
		}
		else if (lwork < Math.Max(1, cols) && !queryOnly)
		{
			info = -8;
		}
	
		if (info != 0)
		{
			errorLog.xrj(StringResources.GetString(923160070), -info);
			return; //Abnormal exit
		}
	
		if (queryOnly)
		{
			return;
		}
	
		// Here cols can only be zero; one work entry is reported as enough.
		if (cols <= 0)
		{
			work[1 + workShift] = 1;
			return; //Return
		}
	
		minBlock = 2;
		crossover = 0;
		optimalWork = cols;
	
		if (blockSize > 1 && blockSize < reflectors)
		{
			crossover = Math.Max(0, bufferPool.ResolveParameter(3, StringResources.GetString(923160070), StringResources.GetString(923160859), rows, cols, reflectors, -1));
			if (crossover < reflectors)
			{
				ldwork = cols;
				optimalWork = ldwork * blockSize;
	
				if (lwork < optimalWork)
				{
					// With too little work space the block shrinks to what fits, e.g. lwork=300
					// and cols=100 give blockSize 3; below minBlock the blocked path is skipped.
					blockSize = lwork / ldwork;
					minBlock = Math.Max(2, bufferPool.ResolveParameter(2, StringResources.GetString(923160070), StringResources.GetString(923160859), rows, cols, reflectors, -1));
				}
			}
		}
	
		if (blockSize >= minBlock && blockSize < reflectors && crossover < reflectors)
		{
			// Worked example: reflectors=10, crossover=3, blockSize=4 gives ki=(6/4)*4=4 and kk=8,
			// so reflectors 9..10 are handled in one unblocked step and blocks start at i=5 and
			// i=1.
			ki = ((((reflectors - crossover) - 1) / blockSize) * blockSize);
			kk = Math.Min(reflectors, ki + blockSize);
	
			// Rows 1..kk of the columns right of kk are never written by the unblocked tail step,
			// yet the block passes below update them, so they must start at zero.
			for(j=1+kk; j<=cols; j++)
			{
				column = (j * lda) + aShift;
				for(i=1; i<=kk; i++)
				{
					matA[i+column] = 0.00000;
				}
			}
		}
		else
		{
			kk = 0;
		}
	
		if (kk < cols)
		{
			qrDecomposer.ApplyQ(rows - kk, cols - kk, reflectors - kk, ref matA, 1 + kk + ((1 + kk) * lda) + aShift, lda, tau, 1 + kk + tauShift, ref work, workOffset, ref innerInfo);
		}
	
		if (kk > 0)
		{
			i = 1 + ki;
			while (i >= 1)
			{
				ib = Math.Min(blockSize, (reflectors - i) + 1);
				// A block that reaches the last column has no columns to its right to update.
				if (i + ib <= cols)
				{
					// Work is used as an ldwork-by-blockSize array: rows 1..ib hold the block
					// built here and rows from ib+1 on are scratch for the panel update, which is
					// why the optimal size is cols*blockSize.
					columnSolver.SolveTriangular(StringResources.GetString(923160432), StringResources.GetString(923160418), (rows - i) + 1, ib, ref matA, i + (i * lda) + aShift, lda, tau, i + tauShift, ref work, workOffset, ldwork);
					assembler.ApplyPanelUpdate(StringResources.GetString(923160654), StringResources.GetString(923160699), StringResources.GetString(923160432), StringResources.GetString(923160418), (rows - i) + 1, (((cols - i) - ib) + 1), ib, matA, i + (i * lda) + aShift, lda, work, workOffset, ldwork, ref matA, i + ((i + ib) * lda) + aShift, lda, ref work, 1 + ib + workShift, ldwork);
				}
	
				qrDecomposer.ApplyQ((rows - i) + 1, ib, ib, ref matA, i + (i * lda) + aShift, lda, tau, i + tauShift, ref work, workOffset, ref innerInfo);
				for(j=i; j<=(i + ib) - 1; j++)
				{
					column = (j * lda) + aShift;
					for(l=1; l<=i - 1; l++)
					{
						matA[l+column] = 0.00000;
					}
				}
				// Blocks are processed from the last one back to the first, so each pass sees the
				// columns to its right already built.
				i = i - blockSize;
			}
		}
		work[1 + workShift] = optimalWork;
	}
}
