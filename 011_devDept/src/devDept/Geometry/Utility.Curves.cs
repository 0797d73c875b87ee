using System;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Newton search, from t, for a parameter where the curve's tangent is perpendicular to axis
		/// (a turning point of the curve along axis). Returns true, with t set to it, when the step
		/// falls below tolerance within maxIterations steps and t stays inside the domain.
		/// </summary>
		public static bool AngleMinimizer(Curve curve, Vector3D axis, int maxIterations, double tolerance, ref double t)
		{
			double u = t;
			for (int i = 0; i < maxIterations; i++)
			{
				// d[1], d[2]: first and second derivative; f(u) = C'(u)·axis and f'(u) = C''(u)·axis
				Vector3D[] d = curve.Evaluate(u, 2);
				double slope = Vector3D.Dot(d[2], axis);
				if (slope == 0)
					return false;

				double step = Vector3D.Dot(d[1], axis) / slope;
				u -= step;
				if (u < curve.Domain.Low || u > curve.Domain.High)
					return false;

				if (Math.Abs(step) < tolerance)
				{
					t = u;
					return true;
				}
			}
			return false;
		}
	}
}
