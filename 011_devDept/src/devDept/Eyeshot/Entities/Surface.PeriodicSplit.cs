using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Splits a surface closed in U or V into the regions bounded by the cut contours, whose
		/// paths end on the seam and go on there a period away. Each curve is first brought into
		/// the domain by whole periods; with closeAtSeam, the seam lines (u low and u high for a
		/// surface closed in U, v low and v high in V) are cut into segments between the contour
		/// ends lying on them (trims with EdgeIndex -1 over the matching part of the 3D isocurve),
		/// so the paths close. The first region found becomes the trimming of this surface, the
		/// others go as trimmed copies into surfaces. False when no region is found.
		/// </summary>
		internal bool splitPeriodicSurfacesByPeriod(ICurve[] curves, bool closeAtSeam, List<Surface> surfaces)
		{
			Interval du = DomainU, dv = DomainV;
			double gap = Math.Sqrt(du.Length * du.Length + dv.Length * dv.Length) * 1e-4;
			List<ICurve> contours = new List<ICurve>(curves.Length + 4);
			foreach (ICurve curve in curves)
			{
				ICurve copy = (ICurve)((Entity)curve).Clone();
				Point3D mid = copy.PointAt(copy.Domain.Mid);
				double shiftU = IsClosedU ? PeriodShift(mid.X, du, gap) : 0;
				double shiftV = IsClosedV ? PeriodShift(mid.Y, dv, gap) : 0;
				if (shiftU != 0 || shiftV != 0)
					((Entity)copy).Translate(shiftU, shiftV, 0);
				contours.Add(copy);
			}

			if (closeAtSeam)
			{
				List<ICurve> seams = new List<ICurve>();
				if (IsClosedU)
				{
					AddSeamSegments(contours, seams, true, du.Low, dv, gap);
					AddSeamSegments(contours, seams, true, du.High, dv, gap);
				}
				if (IsClosedV)
				{
					AddSeamSegments(contours, seams, false, dv.Low, du, gap);
					AddSeamSegments(contours, seams, false, dv.High, du, gap);
				}
				contours.AddRange(seams);
			}

			Region[] regions = UtilityEx.DetectRegionsFromContours(UtilityEx.GetConnectedCurves(contours, gap), gap, Plane.XY, false);
			if (regions.Length == 0)
				return false;

			for (int i = 1; i < regions.Length; i++)
			{
				Surface copy = (Surface)Clone();
				copy.Trimming = regions[i];
				RefreshTrimming(copy, copy.TrimmingBounds);
				surfaces.Add(copy);
			}
			Trimming = regions[0];
			RefreshTrimming(this, TrimmingBounds);
			return true;
		}

		/// <summary>The whole periods that bring value into the domain; none when it lies within gap of it (a curve on the seam stays where it is).</summary>
		private static double PeriodShift(double value, Interval domain, double gap)
		{
			if (value >= domain.Low - gap && value <= domain.High + gap)
				return 0;
			return -Math.Floor((value - domain.Low) / domain.Length) * domain.Length;
		}

		/// <summary>
		/// The segments of the seam line at the given u (alongV) or v, between each two
		/// following contour ends lying on it within gap, in the order of the other parameter.
		/// </summary>
		private void AddSeamSegments(List<ICurve> contours, List<ICurve> seams, bool alongV, double at, Interval span, double gap)
		{
			List<double> ends = new List<double>();
			foreach (ICurve contour in contours)
			{
				foreach (Point3D end in new[] { contour.StartPoint, contour.EndPoint })
				{
					double across = alongV ? end.X : end.Y;
					double along = alongV ? end.Y : end.X;
					if (Math.Abs(across - at) <= gap && !ends.Exists(e => Math.Abs(e - along) <= gap))
						ends.Add(along);
				}
			}
			ends.Sort();

			Curve iso = alongV ? IsocurveV(at) : IsocurveU(at);
			for (int i = 0; i + 1 < ends.Count; i++)
			{
				Point3D from = alongV ? new Point3D(at, ends[i], 0) : new Point3D(ends[i], at, 0);
				Point3D to = alongV ? new Point3D(at, ends[i + 1], 0) : new Point3D(ends[i + 1], at, 0);
				ICurve edge = iso;
				if (iso.SubCurve(Math.Max(span.Low, ends[i]), Math.Min(span.High, ends[i + 1]), out ICurve part))
					edge = part;
				else
					edge = (ICurve)iso.Clone();
				TrimCurve seam = new Curve(1, from, to).CreateTrimCurve(edge);
				seam.EdgeIndex = -1;
				seam.OwnerSurface = this;
				seams.Add(seam);
			}
		}
	}
}
