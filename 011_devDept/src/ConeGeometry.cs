/*
 * Models a cone-tipped cutter of diameter hkw whose flank meets the axis at coneAngle, and finds
 * how low its tip may sit against mesh facets and facet edges. The constructor derives every size
 * from the diameter and the angle, so coneAngle and the hk fields must stay consistent with each
 * other. TestFacetHit offers a tip candidate and a rim candidate for each facet. ClipSegmentToCone
 * and its two helpers find where a SegmentChain's start-to-end path meets a sloped edge, either at
 * rim level or along the flank silhouette, and hand each tagged hit to Edge2.wpq. RadiusToHeight
 * and HeightToRadius convert between radius and height along the flank.
 */
using System;
using System.Diagnostics;
using devDept.Geometry;

internal sealed class ConeGeometry : Cutter
{
	/// <summary>
	/// Angle in radians between the axis and the flank: a point on the flank at height h lies at
	/// radius h·tan(coneAngle).
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double coneAngle;

	public ConeGeometry()
	{
	}

	public ConeGeometry(double PrimitiveSize, double ConeAngle_Radians, double RaisedBaseHeight = 10.0)
	{
		// hkx is half of PrimitiveSize, and hkv is the height at which the flank reaches radius
		// hkx. hky adds RaisedBaseHeight on top of that, and hla is hkx plus 5%. For size 10 at
		// 45°: hkx is 5, hkv is 5, hky is 15 with the default base, and hla is 5.25.
		hkw = PrimitiveSize;
		hkx = PrimitiveSize / 2.0;
		coneAngle = ConeAngle_Radians;
		hky = hkx / Math.Tan(coneAngle) + RaisedBaseHeight;
		hkv = hkx / Math.Tan(coneAngle);
		hkt = hkx;
		hku = 0.0;
		hla = hkx + hkx / 20.0;
	}

	/// <summary>
	/// Builds an OffsetCone with the same angle, passing twice RaisedBaseHeight and hkw widened by
	/// that same amount.
	/// </summary>
	public override Cutter __n8ffa09f75faad227832409b4(double RaisedBaseHeight)
	{
		return new OffsetCone(2.0 * RaisedBaseHeight, hkw + 2.0 * RaisedBaseHeight, coneAngle);
	}

	/// <summary>
	/// Treats the facet as the plane a·x + b·y + c·z + d = 0, with d = −n·v. It tries two tip
	/// heights, one where the tip itself lands on the plane and one where the base circle's rim
	/// touches it, and TryUpdateWithPoints judges each.
	/// </summary>
	public override bool TestFacetHit(IncumbentPoint Pnttmp, LevelTriangle Facettmp, Point3D[] Points)
	{
		bool result = false;
		Vector32 nrml = Facettmp.GetPositiveNormal();
		// The plane heights below divide by nrml.Z, so a facet whose normal has near-zero Z
		// reports no hit.
		if (NumericHelpers.IsNearZero(nrml.Z))
		{
			return false;
		}

		Vector32 vertex = new Vector32(Points[Facettmp.V1].X, Points[Facettmp.V1].Y, Points[Facettmp.V1].Z);
		// A level facet has the same height everywhere, so the tip rests at the vertex Z directly
		// below the point.
		if (NumericHelpers.IsNearZero(nrml.X) && NumericHelpers.IsNearZero(nrml.Y))
		{
			TaggedPoint Pclip = new TaggedPoint(Pnttmp.X, Pnttmp.Y, vertex.Z, FeatureKind.FACET_TIP);
			return Pnttmp.TryUpdateWithPoints(Pclip.Z, Pclip, Facettmp, Points);
		}

		// The plane coefficients are copied before Normalize2D changes nrml in place; after that,
		// only the direction of the normal's XY part is used.
		double xee = nrml.X;
		double xef = nrml.Y;
		double xeg = nrml.Z;
		double arg3 = -nrml.Dot(vertex);
		nrml.Normalize2D();
		// Stepping by hkx against the horizontal normal lands on the uphill side of the base
		// circle, where the plane is highest under the circle.
		TaggedPoint cylinderPoint = new TaggedPoint((Vector32)Pnttmp - hkx * nrml);
		cylinderPoint.Z = 1.0 / xeg * (0.0 - arg3 - xee * cylinderPoint.X - xef * cylinderPoint.Y);
		// The rim sits hkv above the tip, so the tip height for a rim contact is the plane height
		// there minus hkv.
		double num = cylinderPoint.Z - hkv;
		cylinderPoint.Tag = FeatureKind.FACET_CYL;
		TaggedPoint tipPoint = new TaggedPoint(Pnttmp.X, Pnttmp.Y, 0.0);
		tipPoint.Z = 1.0 / xeg * (0.0 - arg3 - xee * tipPoint.X - xef * tipPoint.Y);
		double num2 = tipPoint.Z;
		tipPoint.Tag = FeatureKind.FACET_TIP;
		// Both candidates are always passed on. The second call uses | rather than ||, so it still
		// runs when the first one succeeded.
		result = result || Pnttmp.TryUpdateWithPoints(num2, tipPoint, Facettmp, Points);
		return result | Pnttmp.TryUpdateWithPoints(num, cylinderPoint, Facettmp, Points);
	}

	public override string ToString()
	{
		return StringResources.GetString(922952962) + hkw + StringResources.GetString(922952941) + coneAngle + StringResources.GetString(922953079) + hky + StringResources.GetString(923163380);
	}

	/// <summary>
	/// Takes the contact Y from P1.Y and the edge slope as Z over X, and returns the contact X
	/// together with the tip height. num3 is the slope at which the contact moves from the flank to
	/// the rim.
	/// </summary>
	protected override Tuple<double, double> __ndab616b0bff9b45261c1c6ac(Vector32 P1, Vector32 P2)
	{
		double xef = P1.Y;
		Vector32 pnt = P2 - P1;
		double num = pnt.Z / pnt.X;
		double num2 = Math.Sqrt(hkz - P1.Y * P1.Y);
		double num3 = hkv / hkx * num2 / Math.Sqrt(num2 * num2 + xef * xef);
		// An edge no steeper than num3 touches the flank, and xee follows from the slope. A
		// steeper edge touches the rim at ±num2, taking the sign of the slope. A level edge gives
		// xee 0.
		bool flag = Math.Abs(num) <= Math.Abs(num3);
		double xee;
		if (flag)
		{
			xee = (double)Math.Sign(num) * Math.Sqrt(hkz * (num * num) * (xef * xef) / (hkv * hkv - hkx * hkx * (num * num)));
		}
		else
		{
			xee = (double)Math.Sign(num) * num2;
		}

		Vector32 contact = new Vector32(xee, xef, 0.0);
		contact.InterpolateZ(P1, pnt);
		double item;
		if (flag)
		{
			// Because hkv = hkx/tan(coneAngle), this reduces to contact.Z minus r/tan(coneAngle),
			// where r is the contact's distance from the axis. The tip lies that far below a flank
			// contact.
			item = contact.Z - hkv + (hkx - Math.Sqrt(xee * xee + xef * xef)) / Math.Tan(coneAngle);
		}
		else
		{
			item = contact.Z - hkv;
		}

		return new Tuple<double, double>(xee, item);
	}

	/// <summary>
	/// Calls hll twice, once with zeros and once with hkv and hkt (which the constructor sets to
	/// hkx). Both calls always run, and a hit from either one makes the result true.
	/// </summary>
	public override bool TestCone(SegmentChain Seg, Edge2 Facettmp, LevelTriangle Facet, Point3D[] Points)
	{
		bool result = false;
		if (hll(0.0, 0.0, 0.0, Seg, Facettmp, Facet, Points))
		{
			result = true;
		}

		if (hll(0.0, hkv, hkt, Seg, Facettmp, Facet, Points))
		{
			result = true;
		}

		return result;
	}

	protected override bool ClipSegmentToCone(SegmentChain Segment, Edge2 Facettmp, Vector32 P1, Vector32 P2)
	{
		bool result = false;
		// The interpolation below divides by P2.Z − P1.Z, so a level edge yields no hit.
		// TestConeBaseEdge relies on this guard.
		if (NumericHelpers.IsNearZero(P2.Z - P1.Z))
		{
			return result;
		}

		// lowPoint is the edge point at the segment's start height. highPoint is the edge point
		// hkv higher, flattened back to the start height.
		double num = (Segment.Start.Z - P1.Z) / (P2.Z - P1.Z);
		Vector32 lowPoint = P1 + num * (P2 - P1);
		double num2 = (Segment.Start.Z + hkv - P1.Z) / (P2.Z - P1.Z);
		Vector32 highPoint = P1 + num2 * (P2 - P1);
		highPoint.Z = Segment.Start.Z;
		// num3 is the horizontal run of the edge between tip level and rim level.
		double num3 = (highPoint - lowPoint).Length2D();
		double xee;
		double num14;
		// Rim search: it runs only for a segment with horizontal extent whose line passes within
		// hkx of highPoint. The line is cut with a circle about highPoint using the cross product
		// num11 and the discriminant num12 = hkz·L² − num11². Zero gives one tangent point and a
		// positive value gives two, and each point is converted to a segment parameter.
		if (!NumericHelpers.IsNearZero(Segment.Start.X - Segment.End.X) || !NumericHelpers.IsNearZero(Segment.Start.Y - Segment.End.Y))
		{
			if (highPoint.DistanceToLine(Segment.Start, Segment.End) <= hkx)
			{
				xee = Segment.End.X - Segment.Start.X;
				double num9 = Segment.End.Y - Segment.Start.Y;
				double num10 = Math.Sqrt(xee * xee + num9 * num9);
				double num11 = (Segment.Start.X - highPoint.X) * (Segment.End.Y - highPoint.Y) - (Segment.End.X - highPoint.X) * (Segment.Start.Y - highPoint.Y);
				double num12 = hkz * (num10 * num10) - num11 * num11;
				if (num12 >= 0.0)
				{
					if (num12 == 0.0)
					{
						double num13 = num11 * num9 / (num10 * num10);
						num14 = (0.0 - num11 * xee) / (num10 * num10);
						Vector32 tangentPoint = new Vector32(num13 + highPoint.X, num14 + highPoint.Y);
						double arg = Segment.ParameterOf(tangentPoint);
						if (TestConeBaseEdge(arg, P1, P2, Segment, Facettmp))
						{
							result = true;
						}
					}
					else
					{
						double num15 = (num11 * num9 + (double)Math.Sign(num9) * xee * Math.Sqrt(num12)) / (num10 * num10);
						num14 = (0.0 - num11 * xee + Math.Abs(num9) * Math.Sqrt(num12)) / (num10 * num10);
						Vector32 firstPoint = new Vector32(num15 + highPoint.X, num14 + highPoint.Y);
						double arg2 = Segment.ParameterOf(firstPoint);
						double num16 = (num11 * num9 - (double)Math.Sign(num9) * xee * Math.Sqrt(num12)) / (num10 * num10);
						double num17 = (0.0 - num11 * xee - Math.Abs(num9) * Math.Sqrt(num12)) / (num10 * num10);
						Vector32 secondPoint = new Vector32(num16 + highPoint.X, num17 + highPoint.Y);
						double arg3 = Segment.ParameterOf(secondPoint);
						if (TestConeBaseEdge(arg2, P1, P2, Segment, Facettmp))
						{
							result = true;
						}

						if (TestConeBaseEdge(arg3, P1, P2, Segment, Facettmp))
						{
							result = true;
						}
					}
				}
			}
		}

		// Flank search: it runs only when the run exceeds hkx. The circle with highPoint–lowPoint
		// as its diameter is intersected with the radius-hkx circle about highPoint. The crossings
		// P3 and P4 are where lines from lowPoint touch that circle. The flags reject coincident,
		// separate, nested and externally tangent circles.
		if (num3 > hkx)
		{
			Vector32 midPoint = 0.5 * (highPoint + lowPoint);
			midPoint.Z = Segment.Start.Z;
			double num18 = num3 / 2.0;
			Vector32 offset = midPoint - highPoint;
			offset.Z = 0.0;
			double num4 = offset.Length2D();
			bool flag = NumericHelpers.IsNearZero(num4) && NumericHelpers.IsNearZero(Math.Abs(hkx - num18));
			bool flag2 = num4 > hkx + num18;
			bool flag3 = num4 < Math.Abs(hkx - num18);
			bool flag4 = NumericHelpers.IsNearZero(num4 - (hkx + num18));
			if (!(flag || flag2 || flag3 || flag4))
			{
				// num5 is the distance from highPoint to the common chord along offset, and num6
				// is half the chord. normal is offset turned 90° and scaled to length num6.
				double num5 = (0.0 - num18 * num18 + hkz + num4 * num4) / (2.0 * num4);
				Vector32 chordPoint = highPoint + num5 / num4 * offset;
				double num6 = Math.Sqrt(hkz - num5 * num5);
				Vector32 normal = new Vector32((0.0 - offset.Y) * (num6 / num4), offset.X * (num6 / num4));
				Vector32 P3 = chordPoint + normal;
				Vector32 P4 = chordPoint - normal;
				if (TestConeEdge(P3, lowPoint, highPoint, P1, P2, Segment, Facettmp))
				{
					result = true;
				}

				if (TestConeEdge(P4, lowPoint, highPoint, P1, P2, Segment, Facettmp))
				{
					result = true;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Uses the edge point at rim height (Seg.Start.Z + hkv), keeping its Z, as an EDGE_CONE_BASE
	/// hit at segment parameter tmpScalar.
	/// </summary>
	protected bool TestConeBaseEdge(double tmpScalar, Vector32 P1, Vector32 P2, SegmentChain Seg, Edge2 Facettmp)
	{
		Vector32 direction = P2 - P1;
		double num = (Seg.Start.Z + hkv - P1.Z) / (P2.Z - P1.Z);
		TaggedPoint hit = new TaggedPoint(P1 + num * direction);
		hit.Tag = FeatureKind.EDGE_CONE_BASE;
		return Facettmp.wpq(tmpScalar, hit, P1, direction, true);
	}

	protected bool TestConeEdge(Vector32 tmpPoint, Vector32 arg2, Vector32 arg3, Vector32 Point1, Vector32 Point2, SegmentChain Segment, Edge2 Facettmp)
	{
		double segmentParam = 0.0;
		double num = 0.0;
		// Accepts a hit only where the segment crosses the line from tmpPoint to arg2 within that
		// line's 0..1 range. The hit sits at the same fraction from arg3 toward arg2 and takes its
		// Z from the edge.
		if (NumericHelpers.IntersectSegments(Segment.Start, Segment.End, ref segmentParam, tmpPoint, arg2, ref num) && num >= 0.0 && num <= 1.0)
		{
			Vector32 direction = Point2 - Point1;
			TaggedPoint hit = new TaggedPoint(arg3 + num * (arg2 - arg3));
			hit.InterpolateZ(Point1, direction);
			hit.Tag = FeatureKind.EDGE_CONE;
			return Facettmp.wpq(segmentParam, hit, Point1, direction, true);
		}

		return false;
	}

	public override double RadiusToHeight(double snp)
	{
		// At 45°, radius 3 gives height 3; at 30°, radius 5 gives about 8.66.
		return snp / Math.Tan(coneAngle);
	}

	public override double HeightToRadius(double snp)
	{
		// At or above hkv the flank has ended at the base circle, so the radius stays hkx. For
		// example, at 45° with hkx 5, height 2 gives 2 and height 7 gives 5.
		if (!(snp < hkv))
		{
			return hkx;
		}

		return snp * Math.Tan(coneAngle);
	}
}
