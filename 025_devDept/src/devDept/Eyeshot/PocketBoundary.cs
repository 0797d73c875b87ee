/*
 * A milling boundary whose vertices must all pass Machining.ajxm, which the exception message ties
 * to zero Z values. Its boundary test adds an orientation-aware point check before deferring to
 * the base class.
 */
using System;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	internal sealed class PocketBoundary : bfz
	{
		public PocketBoundary(Point3D[] vertices)
			: base(vertices)
		{
			if (!Machining.ajxm(vertices))
			{
				throw new Exception("All Z values must be zero to create a MachiningShape");
			}
		}

		/// <summary>
		/// This copy path skips the vertex check, which Clone relies on.
		/// </summary>
		public PocketBoundary(bfz sourceSMShape)
			: base(sourceSMShape)
		{
		}

		internal override bool IsWithinBoundary(bld region, cutDirectionType cutDirection, double tolerance = 1E-06)
		{
			bool flag = Utility.IsOrientedClockwise(vpl);
			// Cut direction 0 flips the expected inside/outside result of the orientation test.
			if ((int)cutDirection == 0)
			{
				flag = !flag;
			}
			foreach (Point3D internalPoint in region.wyr)
			{
				// Points within tolerance of region.wyt are skipped. Squared distances are
				// compared, so the default 1E-06 becomes 1E-12.
				if (!(Point2D.DistanceSquared(internalPoint, region.wyt) < tolerance * tolerance) && Utility.PointInPolygon(internalPoint, vpl) != flag)
				{
					return false;
				}
			}
			// The base test runs only when every remaining point passed.
			return base.IsWithinBoundary(region, cutDirection, tolerance);
		}

		public override object Clone()
		{
			return new PocketBoundary(this);
		}
	}
}
