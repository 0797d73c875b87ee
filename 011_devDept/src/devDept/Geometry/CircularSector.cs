using System;

namespace devDept.Geometry
{
	#region CircularSector

	/// <summary>
	/// Defines a circular arc.
	/// </summary>
	public class CircularSector
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CircularSector"/> class.
		/// </summary>
		/// <param name="start">Starting vector.</param>
		/// <param name="end">Ending vector.</param>
		public CircularSector(Vector2D start, Vector2D end)
		{
			Define(start, end); 
		}

		/// <summary>
		/// Initializes a circular sector given three points.
		/// </summary>
		public CircularSector(Vector2D v1, Vector2D v2, Vector2D pointIn) 
		{
			Start = v1;
			End = v2;
            // Measure how far pointIn lies counterclockwise from v1, normalized to 0..2pi, so it
            // can be compared with the v1-to-v2 span.
            double ang = NormalizeAngle(Vector2D.SignedAngleBetween(v1, pointIn));
			// If pointIn lies beyond v2 counterclockwise, the arc through it runs the other way,
			// so the ends are swapped to keep every sector counterclockwise from Start.
			if (ang > NormalizeAngle(Vector2D.SignedAngleBetween(v1, v2)))		//rightward Curved
				Define(v2, v1);
			else															//leftward Curved
				Define(v1, v2);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the starting vector.
		/// </summary>
		public Vector2D Start { get; private set; }

		/// <summary>
		/// Gets the ending vector.
		/// </summary>
		public Vector2D End { get; private set; }

		/// <summary>
		/// Gets the circular sector central angle.
		/// </summary>
		public double CentralAngle { get; private set; }

		/// <summary>
		/// Gets the circular sector domain.
		/// </summary>
		public Interval Domain { get; private set; }
		#endregion

		#region Public methods

		/// <summary>
		/// Determines whether circular sector contains <i>vector</i>.
		/// </summary>
		/// <param name="vector">Vector.</param>
		/// <returns><b>true</b> if the circular sector contains the vector, otherwise <b>false</b>.</returns>
		public bool Contains(Vector2D vector)
		{
            double angle;
            angle=NormalizeAngle(Vector2D.SignedAngleBetween(Start, vector));
            // The strict comparison includes Start (angle 0) but excludes End itself.
            if (angle < CentralAngle)
				return true;

			return false;
		}

		#endregion

		/// <summary>
		/// Normalize angle between 0 and 2pi
		/// </summary>
		internal static double NormalizeAngle(double rad)
		{
			// Maps a negative signed angle into 0..2pi, e.g. -pi/2 becomes 3pi/2; non-negative
			// values are returned unchanged.
			return rad < 0 ? 2 * Math.PI + rad : rad;
		}


		private void Define(Vector2D start, Vector2D end)
		{
			Start = start;
			End = end;
			CentralAngle = NormalizeAngle(Vector2D.SignedAngleBetween(start, end));
			// Domain starts at the absolute start angle and may exceed 2pi, e.g. start 3pi/2 with
			// central angle pi gives 3pi/2..5pi/2.
			double min = NormalizeAngle(start.Angle);
			Domain = new Interval(min, min + CentralAngle);
		}
	}
	#endregion
}
