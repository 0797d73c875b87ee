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
		double y = Pnt.GetY();
		double dx = Qnt.GetX() - Pnt.GetX();
		double dy = Qnt.GetY() - Pnt.GetY();
		double centerX = Cnt.GetX();
		double centerY = Cnt.GetY();
		// Swaps the roles of x and y when the line is steeper than 45 degrees, so the slope used
		// below always has magnitude at most 1.
		if (Math.Abs(dx) < Math.Abs(dy))
		{
			double swapDelta = dy;
			dy = dx;
			dx = swapDelta;
			double swapCenter = centerY;
			centerY = centerX;
			centerX = swapCenter;
			double swapY = y;
			y = x;
			x = swapY;
		}

		double slope = dy / dx;
		double intercept = y - slope * x;
		double quadA = 1.0 + slope * slope;
		// Since quadA is 1 + m*m, it is always at least 1, so this branch cannot be taken for
		// finite input.
		if (Math.Abs(quadA) < 1E-08)
		{
			double val2 = x - centerX;
			double val3 = y - centerY;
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
			double quadB = 2.0 * slope * intercept - 2.0 * centerX - 2.0 * slope * centerY;
			double quadC = centerX * centerX + centerY * centerY + intercept * intercept - 2.0 * intercept * centerY - R * R;
			double discriminant = quadB * quadB - 4.0 * quadA * quadC;
			if (Math.Abs(discriminant) < 1E-08)
			{
				result.Index = 1;
				double root = (0.0 - quadB) / (2.0 * quadA);
				// Turns the root x back into a parameter along the segment. For example, a root at
				// x=3 with Pnt.x=1 and dx=4 gives 0.5.
				result.Offset = (root - x) / dx;
			}
			else if (discriminant < 0.0)
			{
				result.Index = 0;
			}
			else
			{
				result.Index = 2;
				var (root1, root2) = AngleMath.SolveQuadratic(quadA, quadB, quadC, discriminant);
				result.Offset = (root1 - x) / dx;
				result.Weight = (root2 - x) / dx;
			}
		}

		return result;
	}
}
