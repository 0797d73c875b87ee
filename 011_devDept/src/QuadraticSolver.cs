/*
 * Intersects two circles and reports whether they coincide, miss, touch or cross, with the contact
 * or crossing points in Current and Previous.
 */
using System;

internal sealed class QuadraticSolver
{
	internal static SolverState IntersectCircles(double firstRadius, Vector2 firstCenter, double secondRadius, Vector2 secondCenter)
	{
		SolverState result = new SolverState();
		double distance;
		Vector2 delta = Vector2.Subtract(secondCenter, firstCenter);
		Vector2 foot;
		double along;
		double squaredDistance = Vector2.Dot(delta, delta);
		distance = Math.Sqrt(squaredDistance);
		// Concentric circles coincide when their radii match and otherwise have no contact.
		if (distance < 1E-08)
		{
			if (AngleMath.AreEqual(firstRadius, secondRadius))
			{
				result.Model = Config.Coincident;
			}
			else
			{
				result.Model = Config.None;
			}
		}
		else if (distance > firstRadius + secondRadius + 1E-08 || distance + 1E-08 < Math.Abs(firstRadius - secondRadius))
		{
			result.Model = Config.None;
		}
		else
		{
			double squaredRadius = firstRadius * firstRadius;
			// along is the distance from the first center to the chord's foot on the center line.
			// Radii 5 and 5 with centers (0, 0) and (6, 0) give along 3, height 4, and points (3,
			// -4) and (3, 4).
			along = (squaredRadius - secondRadius * secondRadius + squaredDistance) / (2.0 * distance);
			foot = Vector2.Add(firstCenter, Vector2.Divide(Vector2.Scale(delta, along), distance));
			double squaredHeight = squaredRadius - along * along;
			// The tolerance lets a near-touching pair, whose squared height may come out slightly
			// negative, count as tangent.
			if (squaredHeight < 1E-12)
			{
				result.Model = Config.Tangent;
				result.Current = foot;
			}
			else
			{
				double ratio = Math.Sqrt(squaredHeight) / distance;
				double offsetX = ratio * delta.GetY();
				double offsetY = ratio * delta.GetX();
				double x = foot.GetX() + offsetX;
				double y = foot.GetY() - offsetY;
				double x2 = foot.GetX() - offsetX;
				double y2 = foot.GetY() + offsetY;
				result.Current = new Vector2(x, y);
				result.Previous = new Vector2(x2, y2);
				if (Vector2.AreEqual(result.Current, result.Previous))
				{
					result.Model = Config.Tangent;
				}
				else
				{
					result.Model = Config.TwoPoints;
				}
			}
		}
		return result;
	}
}
