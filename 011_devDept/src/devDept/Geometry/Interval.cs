using System;
using System.Globalization;

namespace devDept.Geometry
{
	/// <summary>
	/// A parameter interval from t0 to t1 (t1 may be smaller than t0 for a decreasing interval).
	/// </summary>
	[Serializable]
	public class Interval : ICloneable
	{
		/// <summary>Start value.</summary>
		public double t0;

		/// <summary>End value.</summary>
		public double t1;

		/// <summary>Creates the interval [t0, t1].</summary>
		public Interval(double t0, double t1)
		{
			this.t0 = t0;
			this.t1 = t1;
		}

		/// <summary>The smaller end.</summary>
		public double Low => Math.Min(t0, t1);

		/// <summary>The larger end.</summary>
		public double High => Math.Max(t0, t1);

		/// <summary>The start value t0.</summary>
		public double Left => t0;

		/// <summary>The end value t1.</summary>
		public double Right => t1;

		/// <summary>t1 - t0 (negative for a decreasing interval).</summary>
		public double Length => t1 - t0;

		/// <summary>The middle value.</summary>
		public double Mid => (t0 + t1) / 2;

		/// <summary>True when t1 is greater than t0.</summary>
		public bool IsIncreasing => t1 > t0;

		/// <summary>True when the interval spans a full turn (2 pi), within the domain tolerance.</summary>
		public bool IsTwoPI => Math.Abs(Math.Abs(Length) - 2 * Math.PI) <= Utility.DomainTolerance;

		/// <summary>True when t1 is smaller than t0.</summary>
		public bool IsDecreasing => t1 < t0;

		/// <summary>The value at a normalised position (0 at t0, 1 at t1).</summary>
		public double ParameterAt(double normalized)
		{
			return t0 + normalized * (t1 - t0);
		}

		/// <summary>True when the value lies between Low and High, ends included.</summary>
		public bool Includes(double value)
		{
			return value >= Low && value <= High;
		}

		/// <summary>True when the value lies between Low and High, ends included or not.</summary>
		public bool Includes(double value, bool includeEnds)
		{
			return includeEnds ? Includes(value) : value > Low && value < High;
		}

		/// <summary>True when the value lies between Low - tolerance and High + tolerance.</summary>
		public bool Includes(double value, double tolerance)
		{
			return value >= Low - tolerance && value <= High + tolerance;
		}

		/// <summary>The common part of two intervals, increasing; of length zero when they do not overlap.</summary>
		public static Interval Intersection(Interval a, Interval b)
		{
			double low = Math.Max(a.Low, b.Low), high = Math.Min(a.High, b.High);
			return low <= high ? new Interval(low, high) : new Interval(low, low);
		}

		/// <summary>Returns a copy of this interval.</summary>
		public object Clone()
		{
			return new Interval(t0, t1);
		}

		/// <summary>The two ends.</summary>
		public override string ToString()
		{
			return "[" + t0.ToString(CultureInfo.InvariantCulture) + ", " + t1.ToString(CultureInfo.InvariantCulture) + "]";
		}
	}
}
