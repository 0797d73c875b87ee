using System;

internal sealed class LineCircleSolver
{
	public LineCircleSolver()
	{
	}

	/// <summary>
	/// Solves the line through Pnt and Qnt against the circle of radius R at Cnt. Index holds the
	/// number of hits, and Offset and Weight hold line parameters, where 0 is Pnt and 1 is Qnt.
	/// </summary>
	public static LineCircleResult IntersectLineCircle(Vector2 Pnt, Vector2 Qnt, double R, Vector2 Cnt)
	{
		LineCircleResult result = new LineCircleResult();
		double x = Pnt.GetX();
		double num = Pnt.GetY();
		double num2 = Qnt.GetX() - Pnt.GetX();
		double val = Qnt.GetY() - Pnt.GetY();
		double x2 = Cnt.GetX();
		double num3 = Cnt.GetY();
		// Swaps the roles of x and y when the line is steeper than 45 degrees, so the slope used
		// below always has magnitude at most 1.
		if (Math.Abs(num2) < Math.Abs(val))
		{
			double num4 = val;
			val = num2;
			num2 = num4;
			double num5 = num3;
			num3 = x2;
			x2 = num5;
			double num6 = num;
			num = x;
			x = num6;
		}

		double num7 = val / num2;
		double num8 = num - num7 * x;
		double num9 = 1.0 + num7 * num7;
		// Since num9 is 1 + m*m, it is always at least 1, so this branch cannot be taken for
		// finite input.
		if (Math.Abs(num9) < 1E-08)
		{
			double val2 = x - x2;
			double val3 = num - num3;
			if (AngleMath.AreEqual(val2 * val2 + val3 * val3, R * R))
			{
				result.Index = 1;
				result.Offset = 0.0;
			}
			else
			{
				result.Index = 0;
			}
		}
		else
		{
			double num10 = 2.0 * num7 * num8 - 2.0 * x2 - 2.0 * num7 * num3;
			double val4 = x2 * x2 + num3 * num3 + num8 * num8 - 2.0 * num8 * num3 - R * R;
			double num11 = num10 * num10 - 4.0 * num9 * val4;
			if (Math.Abs(num11) < 1E-08)
			{
				result.Index = 1;
				double num12 = (0.0 - num10) / (2.0 * num9);
				// Turns the root x back into a parameter along the segment. For example, a root at
				// x=3 with Pnt.x=1 and dx=4 gives 0.5.
				result.Offset = (num12 - x) / num2;
			}
			else if (num11 < 0.0)
			{
				result.Index = 0;
			}
			else
			{
				result.Index = 2;
				var (num13, num14) = AngleMath.SolveQuadratic(num9, num10, val4, num11);
				result.Offset = (num13 - x) / num2;
				result.Weight = (num14 - x) / num2;
			}
		}

		return result;
	}
}
