using System;

internal static class NumericHelpers
{
	internal static String SharedText;

	#region SIGN

	/// <summary>
	/// Determines the sign of x.
	/// </summary>
	public static Double Sign(Double x) => x < 0.0 ? -1.0 : 1.0;

	#endregion

	#region SQR

	/// <summary>
	/// Returns  x^2.
	/// </summary>
	public static Double Square(Double x)
	{
		// Squaring overflows to infinity once |x| is above about 1.34e154.
		return x * x;
	}

	#endregion

	#region NEG

	/// <summary>
	/// Returns  x &lt; 0.0 ? true : false.
	/// </summary>
	public static Boolean IsNegative(Double x)
	{
		return x < 0.0 ? true : false;
	}

	#endregion

	#region POS

	/// <summary>
	/// Returns  x &gt; 0.0 ? true : false.
	/// </summary>
	public static Boolean IsPositive(Double x)
	{
		return x > 0.0 ? true : false;
	}

	#endregion

	#region ZERO

	/// <summary>
	/// Returns |x| &lt; 1e-7; DOES NOT DEPEND on machine epsilon.
	/// </summary>
	public static Boolean IsNearZero(Double x)
	{
		// The fixed 1e-7 threshold does not scale with the magnitude of x. Values such as 5e-8
		// count as zero whatever the units are.
		return Math.Abs(x) < 1e-7 ? true : false;
	}

	#endregion

	#region machEps

	/// <summary>
	/// RELATIVE machine epsilon.
	/// </summary>
	public static Double MachineEpsilon()
	{
		Double machEps = 1.0;

		// Halves until adding the value no longer changes 1.0, then doubles back to the last value
		// that did. For Double this gives 2^-52.
		while (1.0 < 1.0 + machEps)
			machEps /= 2.0;
		machEps *= 2.0;

		return machEps;
	}

	/// <summary>
	/// ABSOLUTE machine epsilon near the given scale.
	/// </summary>
	public static Double MachineEpsilonNear(Double scale)
	{
		Double absMachEps = 1000.0;
		// Starts from 1000, so any spacing at or above 1000 is reported as 1000 or more. For NaN
		// or infinite scale the comparison is false at once and the result is 2000.
		while (scale < scale + absMachEps)
			absMachEps /= 2.0;
		absMachEps *= 2.0;
		return absMachEps;
	}

	/// <summary>
	/// ABSOLUTE machine epsilon near the given scale.
	/// </summary>
	public static Single MachineEpsilonNearSingle(Single scale)
	{
		Single absMachEps = 1000.0F;

		while (scale < scale + absMachEps)
			absMachEps /= 2.0F;
		absMachEps *= 2.0F;

		return absMachEps;
	}

	#endregion

	/// <summary>
	/// Assertion hook; does nothing.
	/// </summary>
	public static void Assert(Boolean c, String s)
	{
	}

	#region SolveLinEq2by2

	/// <summary>
	/// Solves two simultaneous linear equations in two unknowns {x[0], x[1]} represented in the matrix equation A*x= B;
	/// where A= [a11, a12; a21, a22]; x= {x[0], x[1]}; B= {b1, b2}; a11=A[0,0]; a12=A[0,1]; a21=A[1,0]; a22=A[1,1];
	/// using Cramer's rule:
	///		x[0]= (|B, col2(A)|)/(|col1(A), col2(A)|);
	///		x[1]= (|col1(A),  B|)/(|col1(A), col2(A)|);
	/// (remember that |X|= det(X), where X is any square matrix);
	/// and thus we multiply x times inv(A):
	///		x= Ainv*B;
	/// Returns the boolean success, which of course is false if the determinant of A is 0.
	/// </summary>
	public static Boolean SolveLineIntersection(Double a11, Double a12, Double a21, Double a22, Double b1, Double b2, ref Double x0, ref Double x1)
	{
		Double det_A = a11 * a22 - a21 * a12;
		// The near-zero test uses the absolute 1e-7 threshold, so well-scaled but small
		// coefficients can be rejected. x0 and x1 are left unchanged on failure.
		if (NumericHelpers.IsNearZero(det_A))
		{
			return false;
		}
		Double invDet_A = 1.0 / det_A;
		x0 = invDet_A * (a22 * b1 - a12 * b2);
		x1 = invDet_A * (-a21 * b1 + a11 * b2);

		return true;
	}

	/// <summary>
	/// Solves the system of equations, p1 + u*(p2-p1)= p3 + v*(p4-p3), as appears in an intersection problem.
	/// Returns the boolean success, which of course is false if the matrix (p2.X - p1.X, p3.X-p4.X; p2.Y-p1.Y, p3.Y-p4.Y) is singular.
	/// </summary>
	public static Boolean IntersectSegments(Coord3 p1, Coord3 p2, ref Double u, Coord3 p3, Coord3 p4, ref Double v)
	{
		Double dx1 = p2.X - p1.X;
		Double dy1 = p2.Y - p1.Y;
		Double dx2 = p4.X - p3.X;
		Double dy2 = p4.Y - p3.Y;
		Double dx3 = p3.X - p1.X;
		Double dy3 = p3.Y - p1.Y;

		// Only X and Y are used, so this is a 2D intersection. u and v are parameters along each
		// segment, and a value in [0, 1] means the point lies within that segment.
		return NumericHelpers.SolveLineIntersection(dx1, -dx2, dy1, -dy2, dx3, dy3, ref u, ref v);
	}

	#endregion

	#region PseudoAngle

	/// <summary>
	/// Maps the direction (x2, x1) to a value in [0, 4) that grows monotonically with its angle,
	/// one unit per quadrant, without using trigonometric functions.
	/// </summary>
	public static Double ComputeRatio(Double x2, Double x1)
	{
		Double d;

		// Quadrants are split on the signs of x1 and x2. For x2=1 and x1=1 the result is 0.5, and
		// for x2=-1 and x1=0 it is 1.0. A zero vector divides 0 by 0 and returns NaN.
		if (x1 >= 0.0)
			d = x2 >= 0.0 ? x1 / (x2 + x1) : 1.0 - x2 / (-x2 + x1);
		else
			d = x2 < 0.0 ? 2.0 - x1 / (-x2 - x1) : 3.0 + x2 / (x2 - x1);
		Double.IsNaN(d);

		return d;
	}

	#endregion

	#region Brent fzero algo

	///<summary>
	/// Finds a root of the function evaluated by e within the bracket [a, b] using Brent's method,
	/// a combination of bisection, the secant method and inverse quadratic interpolation.
	/// eps1 is the relative tolerance and eps2 the absolute tolerance.
	///</summary>  
	public static Double FindRootBrent(Double a, Double b, Double eps1, Double eps2, EllipsePhaseSolver e)
	{
		Double fa, fb, fc;
		Double s, p, q, m, mflag, tol;

		Double c = a;
		// Assumes fa and fb have opposite signs. The code never checks this, so an unbracketed
		// interval returns a meaningless b.
		fa = e.EvaluateResidual(a);
		fb = e.EvaluateResidual(b);
		fc = fa;
		mflag = b - a;
		s = mflag;
		while (true)
		{

			//keep b as the best estimate
			if (Math.Abs(fc) < Math.Abs(fb))
			{
				a = b;
				b = c;
				c = a;
				fa = fb;
				fb = fc;
				fc = fa;
			}

			//check tolerance
			tol = 2 * eps1 * Math.Abs(b) + eps2;
			m = 0.5 * (c - b);
			if (Math.Abs(m) <= tol || fb == 0)
				break;

			//bisection
			if (Math.Abs(mflag) < tol || Math.Abs(fa) <= Math.Abs(fb))
			{
				mflag = m;
				s = mflag;
			}
			else
			{
				q = fb / fa;
				Double r;
				if (a == c)
				{
					//secant method
					p = 2.0 * m * q;
					r = 1.0 - q;
				}
				else
				{
					//inverse quadratic interpolation
					r = fa / fc;
					Double t = fb / fc;
					p = q * (2.0 * m * r * (r - t) - (b - a) * (t - 1.0));
					r = (r - 1.0) * (t - 1.0) * (q - 1.0);
				}

				if (p > 0.0)
					r = -r;
				else
					p = -p;
				q = mflag;

				mflag = s;

				//check bounds
				if (2.0 * p < ((3.0 * m * r) - Math.Abs(tol * r)) && p < Math.Abs(0.5 * q * r))
				{
					s = p / r;
				}
				else
				{
					mflag = m;
					s = mflag;
				}
			}
			a = b;
			fa = fb;
			// Steps never move less than tol, so the loop still makes progress when interpolation
			// stalls.
			if (Math.Abs(s) > tol)
			{
				b = b + s;
			}
			else
				if (m > 0)
				{
					b = b + tol;
				}
				else
				{
					b = b - tol;
				}

			fb = e.EvaluateResidual(b);
			// When the new point has the same sign as c, the bracket ends at a, which keeps a sign
			// change between b and c.
			if ((fb > 0 && fc > 0) || (fb <= 0 && fc <= 0))
			{
				//reset the bracket
				c = a;
				fc = fa;
				mflag = b - a;
				s = mflag;
			}
		}
		return b;
	}

	#endregion
}
