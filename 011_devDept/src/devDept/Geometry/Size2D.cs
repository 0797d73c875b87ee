using System;

namespace devDept.Geometry
{
	/// <summary>
	/// Extents along X and Y.
	/// </summary>
	[Serializable]
	public class Size2D
	{
		/// <summary>Extent along X.</summary>
		public double X;

		/// <summary>Extent along Y.</summary>
		public double Y;

		/// <summary>Creates a size from its extents.</summary>
		public Size2D(double x, double y)
		{
			X = x;
			Y = y;
		}

		/// <summary>Creates the size of the rectangle between two corners.</summary>
		public Size2D(Point2D min, Point2D max) : this(max.X - min.X, max.Y - min.Y)
		{
		}

		/// <summary>Length of the rectangle diagonal.</summary>
		public double Diagonal => Math.Sqrt(X * X + Y * Y);

		/// <summary>The larger extent.</summary>
		public double Max => Math.Max(X, Y);

		/// <summary>The smaller extent.</summary>
		public double Min => Math.Min(X, Y);

		/// <summary>The two extents.</summary>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} x {1}", X, Y);
		}
	}
}
