/*
 * Copies a sequence into a double array and selects one consecutive pair in it. GetFirstValue
 * reads element inner*2, and GetSecondValue reads inner*2+1.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

struct PointPair
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly IReadOnlyList<double> decimals;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly int inner;

	/// <summary>
	/// Decimal input is converted to double. The index defaults to 0, which selects the first two
	/// elements.
	/// </summary>
	public PointPair(IEnumerable<decimal> value)
		: this(value.Select((tinyValue) => (double)tinyValue), 0) { }
	public PointPair(IEnumerable<decimal> value, int inner)
		: this(value.Select((tinyValue) => (double)tinyValue), inner) { }

	public PointPair(IEnumerable<double> value)
		: this(value, 0) { }
	public PointPair(IEnumerable<double> value, int inner)
	{
		decimals = value.ToArray();
		this.inner = inner;
	}

	public double GetFirstValue()
	{
		// Example: values [1, 2, 3, 4] with inner 1 give 3 and 4. An index past the end throws
		// IndexOutOfRangeException.
		return decimals[inner * 2 + 0];
	}
	public double GetSecondValue()
	{
		return decimals[inner * 2 + 1];
	}
}
