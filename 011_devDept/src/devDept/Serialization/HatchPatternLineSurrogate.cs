using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="HatchPatternLine"/>. The line's values are read-only, so
	/// they all go through its constructor.
	/// </summary>
	public class HatchPatternLineSurrogate : Surrogate<HatchPatternLine>
	{
		public HatchPatternLineSurrogate(HatchPatternLine line) : base(line)
		{
		}

		public double Angle { get; set; }

		public Point2D Origin { get; set; }

		public double DeltaX { get; set; }

		public double DeltaY { get; set; }

		public float[] Pattern { get; set; }

		protected override HatchPatternLine ConvertToObject()
		{
			return new HatchPatternLine(this);
		}

		/// <summary>
		/// Nothing is left after the constructor.
		/// </summary>
		protected override void CopyDataToObject(HatchPatternLine line)
		{
		}

		protected override void CopyDataFromObject(HatchPatternLine line)
		{
			Angle = line.Angle;
			Origin = line.Origin;
			DeltaX = line.DeltaX;
			DeltaY = line.DeltaY;
			Pattern = line.Pattern;
		}

		/// <summary>
		/// A null surrogate gives a null line.
		/// </summary>
		public static implicit operator HatchPatternLine(HatchPatternLineSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator HatchPatternLineSurrogate(HatchPatternLine source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
