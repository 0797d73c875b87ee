using System;
using devDept.Geometry;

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
	
		ArrayFiller.Sort(edges.GetStartIndex(), edges.GetEnd(), edges);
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
			uint bin = ArrayFiller.UpperBound(edges.GetStartIndex(), edges.GetEnd(), edges, key) - edges.GetStartIndex() - 1;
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
