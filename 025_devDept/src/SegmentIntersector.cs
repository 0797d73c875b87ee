/*
 * Classifies how two 2D segments meet and reports it in a SceneState: Anchor gives the kind,
 * Buffer a single meeting point, and OffsetX and OffsetY give segment parameters. Non-parallel
 * segments are solved directly, while parallel ones split into separate-line, degenerate and
 * collinear cases.
 */
using System;

/// <summary>
/// Intersects two planar segments.
/// </summary>
internal sealed class SegmentIntersector
{
	public SegmentIntersector()
	{
	}

	internal static SceneState Intersect(ByteBuffer2 start1, ByteBuffer2 end1, ByteBuffer2 start2, ByteBuffer2 end2)
	{
		SceneState result = new SceneState();
		ByteBuffer2 direction1 = ByteBuffer2.Subtract(end1, start1);
		ByteBuffer2 direction2 = ByteBuffer2.Subtract(end2, start2);
		double denominator = VectorMath2.Cross(direction1, direction2);
		ByteBuffer2 offset = ByteBuffer2.Subtract(start1, start2);

		// In the non-parallel case, OffsetX is the parameter along the first segment and OffsetY
		// the one along the second; the point counts as inside when both lie in [0, 1] within
		// 1e-8.
		if (Math.Abs(denominator) > AngleMath.Tolerance)
		{
			result.OffsetX = VectorMath2.Cross(direction2, offset) / denominator;
			result.OffsetY = VectorMath2.Cross(direction1, offset) / denominator;
			result.Buffer = ByteBuffer2.Add(start2, ByteBuffer2.Multiply(direction2, result.OffsetY));
			if (result.OffsetX + 1e-08 < 0d || result.OffsetX > 1.00000001 || result.OffsetY + 1e-08 < 0d || result.OffsetY > 1.00000001)
			{
				result.Anchor = IntersectionKind2.Outside;
			}
			else
			{
				result.Anchor = IntersectionKind2.Point;
			}
			return result;
		}

		double cross1 = VectorMath2.Cross(direction1, offset);
		double cross2 = VectorMath2.Cross(direction2, offset);
		// Parallel segments whose start offset is not along them lie on different lines and cannot
		// meet.
		if (Math.Abs(cross1) > AngleMath.Tolerance || Math.Abs(cross2) > AngleMath.Tolerance)
		{
			result.Anchor = IntersectionKind2.None;
			return result;
		}

		bool firstDegenerate = ByteBuffer2.AreEqual(start1, end1);
		bool secondDegenerate = ByteBuffer2.AreEqual(start2, end2);
		if (firstDegenerate & secondDegenerate)
		{
			if (ByteBuffer2.AreEqual(start1, start2))
			{
				result.Buffer = start1;
				result.Anchor = IntersectionKind2.Point;
			}
			else
			{
				result.Anchor = IntersectionKind2.None;
			}
		}
		else if (firstDegenerate)
		{
			if (IsPointOnSegment(start1, start2, end2))
			{
				result.Anchor = IntersectionKind2.Point;
				result.Buffer = start1;
			}
			else
			{
				result.Anchor = IntersectionKind2.None;
			}
		}
		else if (secondDegenerate)
		{
			if (IsPointOnSegment(start2, start1, end1))
			{
				result.Anchor = IntersectionKind2.Point;
				result.Buffer = start2;
			}
			else
			{
				result.Anchor = IntersectionKind2.None;
			}
		}
		else
		{
			// In the collinear case, both ends of the first segment are expressed as parameters
			// along the second, using y when the second is vertical. For example, first
			// (0,0)-(4,0) and second (2,0)-(6,0) give -0.5 and 0.5, which are clamped to the
			// overlap 0 to 0.5.
			ByteBuffer2 endOffset = ByteBuffer2.Subtract(end1, start2);
			if (Math.Abs(direction2.GetX()) < AngleMath.Tolerance)
			{
				result.OffsetX = offset.GetY() / direction2.GetY();
				result.OffsetY = endOffset.GetY() / direction2.GetY();
			}
			else
			{
				result.OffsetX = offset.GetX() / direction2.GetX();
				result.OffsetY = endOffset.GetX() / direction2.GetX();
			}
			if (result.OffsetX > result.OffsetY)
			{
				AngleMath.SwapOffsets(result);
			}
			if (result.OffsetX > 1.00000001 || result.OffsetY + 1e-08 < 0d)
			{
				result.Anchor = IntersectionKind2.None;
			}
			else
			{
				result.OffsetX = Math.Max(result.OffsetX, 0d);
				result.OffsetY = Math.Min(result.OffsetY, 1d);
				// Ranges that shrink to one parameter report a Point, which is placed on the
				// second segment.
				if (Math.Abs(result.OffsetY - result.OffsetX) < 1e-08)
				{
					result.Anchor = IntersectionKind2.Point;
					result.Buffer = ByteBuffer2.Add(start2, ByteBuffer2.Multiply(direction2, result.OffsetX));
				}
				else
				{
					result.Anchor = IntersectionKind2.Overlap;
				}
			}
		}
		return result;
	}

	public static bool IsPointOnSegment(ByteBuffer2 point, ByteBuffer2 start, ByteBuffer2 end)
	{
		Tuple<double, double> range;
		// Only one coordinate is compared, the y range for a vertical segment and the x range
		// otherwise, so the point is assumed to lie on the segment's line already.
		if (AngleMath.AreClose(start.GetX(), end.GetX()))
		{
			range = AngleMath.MinMax(start.GetY(), end.GetY());
			return AngleMath.IsBetween(range.Item1, point.GetY(), range.Item2);
		}
		range = AngleMath.MinMax(start.GetX(), end.GetX());
		return AngleMath.IsBetween(range.Item1, point.GetX(), range.Item2);
	}
}
