using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Point2D"/>; subclasses add the data of derived points.
	/// </summary>
	public class Point2DSurrogate : Surrogate<Point2D>
	{
		public Point2DSurrogate(Point2D point) : base(point)
		{
		}

		public double X { get; set; }

		public double Y { get; set; }

		protected override Point2D ConvertToObject()
		{
			Point2D point = new Point2D();
			CopyDataToObject(point);
			return point;
		}

		protected override void CopyDataToObject(Point2D point)
		{
			point.X = X;
			point.Y = Y;
		}

		protected override void CopyDataFromObject(Point2D point)
		{
			X = point.X;
			Y = point.Y;
		}

		/// <summary>
		/// A null surrogate gives a null point.
		/// </summary>
		public static implicit operator Point2D(Point2DSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator Point2DSurrogate(Point2D source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
