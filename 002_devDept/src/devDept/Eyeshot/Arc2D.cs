using System;

using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Fields are public and unchecked, so radius and angle range are kept only by the callers.
	/// </summary>
	public class Arc2D : ICloneable
    {
        /// <summary>
        /// Center
        /// </summary>
        public Point2D Center;
        /// <summary>
        /// Radius
        /// </summary>
        public double Radius;
        /// <summary>
        /// Start-end angle (in radians)
        /// </summary>
        public Interval Angle;

        /// <summary>
        /// Instantiates a new arc
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="radius">Radius</param>
        /// <param name="angleInRadians">Angle in radians</param>
        public Arc2D(Point2D center, double radius, double angleInRadians)
        {
            Center = center;
            Radius = radius;
            // The arc always starts at angle zero and sweeps to the given angle.
            Angle = new Interval(0, angleInRadians);
        }

        /// <summary>
        /// Instantiates a new arc
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="radius">Radius</param>
        /// <param name="angle">Angle in radians</param>
        public Arc2D(Point2D center, double radius, Interval angle)
        {
            Center = center;
            Radius = radius;
            Angle = angle;
        }

		/// <summary>
        /// Instantiates a new arc
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="radius">Radius</param>
        /// <param name="startAngleInRadians">Start Angle (in radians)</param>
        /// <param name="endAngleInRadians">End Angle (in radians) </param>
        public Arc2D(Point2D center, double radius, double startAngleInRadians, double endAngleInRadians)
        {
            Center = center;
            Radius = radius;
            Angle = new Interval(startAngleInRadians, endAngleInRadians);
        }

		/// <summary>
        /// Instantiates a new arc
        /// </summary>
        /// <param name="x">X coordinate of the center</param>
		/// <param name="y">Y coordinate of the center</param>
        /// <param name="radius">Radius</param>
        /// <param name="startAngleInRadians">Start Angle (in radians)</param>
        /// <param name="endAngleInRadians">End Angle (in radians) </param>
		public Arc2D(double x, double y, double radius, double startAngleInRadians, double endAngleInRadians)
        {
			Center = new Point2D(x,y);
            Radius = radius;
            Angle = new Interval(startAngleInRadians, endAngleInRadians);
        }

        /// <summary>
        /// Protected so that it is reached through Clone or from derived classes copying their base
        /// part.
        /// </summary>
        protected Arc2D(Arc2D another)
        {
            // The center is cloned so that moving the copy's center does not move the original's.
            Center = (Point2D)another.Center.Clone();
            Radius = another.Radius;
            Angle = another.Angle;
        }

		/// <summary>
		/// Virtual so that a derived arc can return a copy of its own type instead of a plain
		/// Arc2D.
		/// </summary>
		public virtual object Clone()
		{
			return new Arc2D(this);
		}
		
		public double Length
        {
            get
            {
                // Arc length is the swept angle times the radius, so the angle must be in radians;
                // a span of pi/2 with radius 2 gives pi, about 3.1416.
                return Angle.Length * Radius;
            }
        }

    }

}
