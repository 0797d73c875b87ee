using System;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// 2D Arc defined by center, radius and angle interval.
	/// </summary>
	public class Arc2D : ICloneable
	{
		#region Constructors

		/// <summary>
		/// Arc constructor.
		/// </summary>
		/// <param name="center">Center <see cref="Point2D"/>.</param>
		/// <param name="radius">Arc radius.</param>
		/// <param name="angleInRadians">Angle span in Radians.</param>
		public Arc2D(Point2D center, double radius, double angleInRadians)
		{
			this.Center = center;
			this.Radius = radius;
			// The span always starts at zero here, so angleInRadians is both the end angle and the
			// span.
			this.Angle = new Interval(0, angleInRadians);
		}

		/// <summary>
		/// Arc constructor.
		/// </summary>
		/// <param name="center">Center <see cref="Point2D"/>.</param>
		/// <param name="radius">Arc radius.</param>
		/// <param name="angle">Angle span in Radians.</param>
		public Arc2D(Point2D center, double radius, Interval angle)
		{
			this.Center = center;
			this.Radius = radius;
			this.Angle = angle;
		}

		/// <summary>
		/// Arc constructor.
		/// </summary>
		/// <param name="center">Center <see cref="Point2D"/>.</param>
		/// <param name="radius">Arc radius.</param>
		/// <param name="startAngleInRadians">Start angle in radians.</param>
		/// <param name="endAngleInRadians">End angle in radians.</param>
		public Arc2D(Point2D center, double radius, double startAngleInRadians, double endAngleInRadians)
		{
			this.Center = center;
			this.Radius = radius;
			this.Angle = new Interval(startAngleInRadians, endAngleInRadians);
		}

		/// <summary>
		/// Arc constructor.
		/// </summary>
		/// <param name="x">Center's x coordinate.</param>
		/// <param name="y">Center's y coordinate.</param>
		/// <param name="radius">Arc radius.</param>
		/// <param name="startAngleInRadians">Start angle in radians.</param>
		/// <param name="endAngleInRadians">End angle in radians.</param>
		public Arc2D(double x, double y, double radius, double startAngleInRadians, double endAngleInRadians)
		{
			this.Center = new Point2D(x, y);
			this.Radius = radius;
			this.Angle = new Interval(startAngleInRadians, endAngleInRadians);
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="another">Arc to be cloned</param>
		protected Arc2D(Arc2D another)
		{
			// Center is cloned so that moving the copy's center leaves the source arc unchanged.
			this.Center = (Point2D)another.Center.Clone();
			this.Radius = another.Radius;
			// Angle is assigned directly, not cloned as Center is, so the copy shares the same
			// Interval when Interval is a class; whether edits to one arc's Angle then show in the
			// other depends on that type.
			this.Angle = another.Angle;
		}

		/// <summary>
		/// Copy member of an Arc2D.
		/// </summary>
		public virtual object Clone()
		{
			// Goes through the protected copy constructor so derived types can chain their own
			// copy logic onto it.
			return new Arc2D(this);
		}

		#endregion

		#region Public properties and fields

		/// <summary>
		/// Center <see cref="Point2D"/> of the arc.
		/// </summary>
		public Point2D Center;

		/// <summary>
		/// Gets the Arc's radius.
		/// </summary>
		public double Radius;

		/// <summary>
		/// Gets the Arc's angle span in radians.
		/// </summary>
		public Interval Angle;

		/// <summary>
		/// Gets the Arc's length.
		/// </summary>
		public double Length
		{
			get
			{
				// Length is the angle span times the radius, e.g. a span of 0 to PI/2 with radius
				// 4 gives about 6.283.
				return Angle.Length * Radius;
			}
		}
		
		#endregion
	}
}
