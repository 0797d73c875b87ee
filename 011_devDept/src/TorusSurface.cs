/*
 * Models a planar ellipse in 3D, centred at Center with semi-axis ScaleX along axisU and ScaleY
 * along axisV. It also gives the ellipse's offset curve at distance Offset along its normal.
 * Evaluate maps a parameter with period 4 around that curve to a signed distance from a line.
 * TryFindIntersections sets that line from a ray and brackets sign changes of lck at probe angles.
 * It then refines two roots by Brent's method on this object and stores them in Current and
 * Mirror.
 */
using System;

internal sealed class TorusSurface : PathProjector
{
	private Vector32 axisU = new Vector32();

	private Vector32 axisV = new Vector32();

	private Vector32 direction = new Vector32();

	public TorusSurface()
	{
	}

	public TorusSurface(Vector32 center, double scaleX, double scaleY, double offset, Vector32 u, Vector32 v)
	{
		Center.Assign(center);
		ScaleX = scaleX;
		ScaleY = scaleY;
		Ratio = ScaleX / ScaleY;
		Offset = offset;
		axisU.Assign(u);
		axisV.Assign(v);
	}

	/// <summary>
	/// The derivative of (ScaleX cos, ScaleY sin) is (-ScaleX sin, ScaleY cos), and turning it
	/// gives (ScaleY cos, ScaleX sin), the outward normal. On a circle with both scales 2 it points
	/// along the radius.
	/// </summary>
	public override Vector32 ComputeNormal(UnitCirclePoint angle)
	{
		Vector32 normal = angle.Cos * ScaleY * axisU + angle.Sin * ScaleX * axisV;
		normal.Normalize();
		return normal;
	}

	public override Vector32 __nbebe810bef7011bf12218187(UnitCirclePoint angle)
	{
		double u = ScaleX * angle.Cos;
		double v = ScaleY * angle.Sin;
		double x = Center.X + u * axisU.X + v * axisV.X;
		double y = Center.Y + u * axisU.Y + v * axisV.Y;
		double z = Center.Z + u * axisU.Z + v * axisV.Z;
		return new Vector32(x, y, z);
	}

	public override (double, double, double) ProjectPoint(double cos, double sin)
	{
		double u = ScaleX * cos;
		double v = ScaleY * sin;
		double x = Center.X + u * axisU.X + v * axisV.X;
		double y = Center.Y + u * axisU.Y + v * axisV.Y;
		double z = Center.Z + u * axisU.Z + v * axisV.Z;

		// Same unnormalised normal as ComputeNormal; a zero length leaves it zero, so the point
		// gets no offset.
		double normalU = cos * ScaleY;
		double normalV = sin * ScaleX;
		double nx = normalU * axisU.X + normalV * axisV.X;
		double ny = normalU * axisU.Y + normalV * axisV.Y;
		double nz = normalU * axisU.Z + normalV * axisV.Z;
		double length = Math.Sqrt(nx * nx + ny * ny + nz * nz);
		if (length != 0d)
		{
			nx /= length;
			ny /= length;
			nz /= length;
		}

		return (x + Offset * nx, y + Offset * ny, z + Offset * nz);
	}

	public override double Evaluate(double parameter)
	{
		double t = parameter;
		// Wraps into [0, 4]; 4 itself stays and yields the same point as 0.
		while (t > 4d)
			t -= 4d;
		while (t < 0d)
			t += 4d;

		// Traces the diamond |cos| + |sin| = 1 through (1,0), (0,1), (-1,0), (0,-1) at t = 0, 1,
		// 2, 3, then normalises onto the unit circle. t = 0.5 gives (0.5, 0.5), which becomes
		// about (0.707, 0.707).
		double cos = t < 2d ? 1d - t : t - 3d;
		double sin = t < 3d ? (t > 1d ? 2d - t : t) : t - 4d;
		double length = Math.Sqrt(cos * cos + sin * sin);
		if (length != 0d)
		{
			cos /= length;
			sin /= length;
		}

		(double x, double y, double z) = ProjectPoint(cos, sin);
		double dx = Origin.X - x;
		double dy = Origin.Y - y;
		double dz = Origin.Z - z;
		// Dot product with the line normal: zero when the offset point lies on the line through
		// Origin, with the sign telling the side.
		return dx * direction.X + dy * direction.Y + dz * direction.Z;
	}

	public bool TryFindIntersections(SegmentChain ray)
	{
		direction.Assign(ray.Direction.Perpendicular2D());
		Origin.Assign(ray.Start);

		double sine = 0d;
		// For a horizontal or vertical ray, sine and the cosine below give the angle where the
		// ellipse's coordinate across the ray is extreme. For example, y = ScaleX cos uY + ScaleY
		// sin vY peaks where sin is proportional to ScaleY vY. Other rays keep sine 0 and probe
		// only cos of plus or minus 1.
		if (ray.Start.Y == ray.End.Y)
		{
			double scaledV = ScaleY * axisV.Y;
			double scaledU = ScaleX * axisU.Y;
			sine = Math.Sqrt(scaledV * scaledV / (scaledU * scaledU + scaledV * scaledV));
		}
		else if (ray.Start.X == ray.End.X)
		{
			double scaledV = ScaleY * axisV.X;
			double scaledU = ScaleX * axisU.X;
			sine = Math.Sqrt(scaledV * scaledV / (scaledU * scaledU + scaledV * scaledV));
		}

		UnitCirclePoint probe = new UnitCirclePoint();
		UnitCirclePoint positive = new UnitCirclePoint();
		UnitCirclePoint negative = new UnitCirclePoint();
		double cosine = Math.Sqrt(1d - sine * sine);
		bool hasPositive = false;
		bool hasNegative = false;

		// The four sign combinations probe both extremes and their mirror angles; the last
		// positive and the last negative probe are kept.
		double[] cosines = { cosine, cosine, -cosine, -cosine };
		double[] sines = { sine, -sine, sine, -sine };

		for (int i = 0; i < 4; i++)
		{
			probe.SetAngle(NumericHelper.ComputeBlendFraction(cosines[i], sines[i]));
			double value = lck(probe.Angle);
			if (value > 0d)
			{
				hasPositive = true;
				positive.CopyFrom(probe);
			}
			else if (value < 0d)
			{
				hasNegative = true;
				negative.CopyFrom(probe);
			}
		}

		if (hasPositive && hasNegative)
		{
			double low = 0d;
			double high = 0d;
			if (positive.Angle > negative.Angle)
			{
				low = negative.Angle;
				high = positive.Angle;
			}
			else if (negative.Angle > positive.Angle)
			{
				high = negative.Angle;
				low = positive.Angle;
			}

			double first = NumericHelper.FindRootBrent(low, high, 3e-16, 1e-10, this);
			// The second bracket moves high back one period of 4, so the search covers the other
			// arc between the two probes.
			double second = NumericHelper.FindRootBrent(high - 4d, low, 3e-16, 1e-10, this);
			Current.SetAngle(first);
			Mirror.SetAngle(second);
			return true;
		}

		return false;
	}
}
