/*
 * Models a planar circular arc by start, end and center points plus a direction flag, and maps a
 * parameter from 0 to 1 to a point on it. The copying constructors compute radius and arc length
 * once; the public point fields can be changed afterwards without updating that cached length. The
 * empty constructor leaves radius and length at 0.
 */
using System;

	internal sealed class CircularArc : IDisposable
    {
		private double arcLength;

        private double radius;

        public bool IsClockwise;

		public Vector32 StartPoint = new Vector32();

		public Vector32 EndPoint = new Vector32();

		public Vector32 CenterPoint = new Vector32();

		public CircularArc()
        {
        }

		public CircularArc(Vector32 start, Vector32 end, Vector32 center, bool clockwise)
        {
			StartPoint.Assign(start);
			EndPoint.Assign(end);
			CenterPoint.Assign(center);
			IsClockwise = clockwise;
			UpdateLength();
		}

		public CircularArc(CircularArc arc)
        {
			StartPoint.Assign(arc.StartPoint);
			EndPoint.Assign(arc.EndPoint);
			CenterPoint.Assign(arc.CenterPoint);
			IsClockwise = arc.IsClockwise;
			UpdateLength();
		}

		public void Dispose()
        {
        }

		public double GetArcLength()
        {
			return arcLength;
		}

		public Vector32 PointAt(double l)
        {
			// Parameters within 1E-14 of 0 or 1 return copies of the stored endpoints exactly
			// instead of a rotated, rounded point.
			if (Math.Abs(l) < 1E-14)
				return new Vector32(StartPoint);
			if (Math.Abs(l - 1.0) < 1E-14)
				return new Vector32(EndPoint);
			// Arc distance l*arcLength divided by radius gives the rotation angle; for a
			// counterclockwise arc the angle is negated before Rotate2D.
			double num = l * arcLength;
			if (!IsClockwise)
				num = -num;
			Vector32 result = StartPoint - CenterPoint;
			result.Rotate2D(num / radius);
			result += CenterPoint;
			return result;
		}

		/// <summary>
		/// Returns a signed angle in (-2pi, 2pi]. Nearly parallel vectors give 0, so a full circle
		/// with coincident start and end has length 0. The cross term picks whether the short or
		/// long way is taken for the given direction.
		/// </summary>
		public double ComputeAngle(Vector32 v1, Vector32 v2, bool clockwise)
        {
			int sign = clockwise ? 1 : -1;
			double angle = v1.Dot(v2);
			if (angle > 0.9999999999)
				return 0.0;
			if (angle < -0.9999999999)
				angle = Math.PI;
			else
            {
				if (angle > 1.0)
					angle = 1.0;
				angle = Math.Acos(angle);
				double cross = v1.X * v2.Y - v1.Y * v2.X;
				if ((double)sign * cross < 0.0)
					angle = Math.PI * 2.0 - angle;
			}
			return (double)sign * angle;
		}

		private void UpdateLength()
        {
			Vector32 v = (StartPoint - CenterPoint).Perpendicular2D();
			Vector32 v2 = (EndPoint - CenterPoint).Perpendicular2D();
			radius = v.Length2D();
			v.Normalize();
			v2.Normalize();
			// Example: a quarter circle of radius 2 gives an angle of pi/2 in one direction and
			// 3pi/2 in the other, so a length of pi or 3pi.
			arcLength = Math.Abs(ComputeAngle(v, v2, IsClockwise)) * radius;
		}
	}
