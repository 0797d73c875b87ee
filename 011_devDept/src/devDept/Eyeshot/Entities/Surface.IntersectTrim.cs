using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// Intersects every surface of firsts with every surface of seconds (<see cref="IntersectSurfaces"/>),
		/// lets filter (when given) drop trim pairs from index 0 on, and trims the first surface
		/// (trimFirst) and the second (trimSecond) by the trims left on them: the outer loop is cut
		/// where a trim meets it and closed by the trim, keeping the side on the left of the trim
		/// (the right with flip; the second surface keeps the other side). The new trims carry
		/// EdgeIndex -1. Each surface trimmed is added to its result list. InvalidIntersectionCurves
		/// when a pair leaves no trim, BoundaryProcessingFailed when a trim does not reach the loop
		/// or a step of the marching failed; a second surface is trimmed only when split is not set
		/// (split keeps it whole for the caller).
		/// </summary>
		internal static ssiFailureType IntersectAndTrim(List<Surface> firsts, List<Surface> seconds, double tolerance, bool flip, bool trimSecond, bool trimFirst, bool split, List<Surface> firstResults, List<Surface> secondResults, Func<Surface, Surface, List<ICurve>, List<ICurve>, int, bool> filter)
		{
			ssiFailureType result = ssiFailureType.Success;
			foreach (Surface first in firsts)
			{
				foreach (Surface second in seconds)
				{
					List<ICurve> trims1 = new List<ICurve>();
					List<ICurve> trims2 = new List<ICurve>();
					bool ok = IntersectSurfaces(first, second, trims1, trims2, tolerance, false, out List<PointTangent[]> _, out double _, out double _, true);
					if (filter != null)
						filter(first, second, trims1, trims2, 0);
					if (trims1.Count == 0)
						return ssiFailureType.InvalidIntersectionCurves;
					if (!ok)
						result = ssiFailureType.BoundaryProcessingFailed;

					if (trimFirst)
					{
						if (!TrimByCurves(first, trims1, flip, tolerance))
							result = ssiFailureType.BoundaryProcessingFailed;
						firstResults.Add(first);
					}

					if (trimSecond && !split)
					{
						if (!TrimByCurves(second, trims2, !flip, tolerance))
							result = ssiFailureType.BoundaryProcessingFailed;
						secondResults.Add(second);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Cuts the outer trimming loop of surface by each trim in turn (see <see cref="IntersectAndTrim"/>);
		/// inner loops are kept. False when a trim was left out because it does not reach the loop.
		/// </summary>
		private static bool TrimByCurves(Surface surface, List<ICurve> trims, bool flip, double tolerance)
		{
			bool all = true;
			foreach (ICurve item in trims)
			{
				TrimCurve cut = (TrimCurve)((Entity)item).Clone();
				cut.EdgeIndex = -1;
				cut.FromBooleanIntersection = true;
				cut.OwnerSurface = surface;
				if (flip)
				{
					cut.Reverse();
					cut.Edge.Reverse();
				}

				List<ICurve> loop = new List<ICurve>(surface.Trimming.ContourList[0].GetIndividualCurves());
				if (!Locate(loop, cut.StartPoint, out int startPiece, out double startParam, out Point3D startAt) ||
					!Locate(loop, cut.EndPoint, out int endPiece, out double endParam, out Point3D endAt))
				{
					all = false;
					continue;
				}

				// The ends of the cut are put exactly on the loop, so the new loop closes.
				Point4D[] cps = cut.ControlPoints;
				cps[0] = new Point4D(startAt.X * cps[0].W, startAt.Y * cps[0].W, 0, cps[0].W);
				int last = cps.Length - 1;
				cps[last] = new Point4D(endAt.X * cps[last].W, endAt.Y * cps[last].W, 0, cps[last].W);
				cut.ControlPoints = cps;

				// From the end of the cut forward along the loop back to its start, then the cut.
				List<ICurve> pieces = new List<ICurve>();
				if (endPiece == startPiece && endParam <= startParam)
				{
					AddPiece(surface, pieces, (TrimCurve)loop[endPiece], endParam, startParam);
				}
				else
				{
					TrimCurve at = (TrimCurve)loop[endPiece];
					AddPiece(surface, pieces, at, endParam, at.Domain.High);
					for (int k = (endPiece + 1) % loop.Count; k != startPiece; k = (k + 1) % loop.Count)
						pieces.Add(loop[k]);
					TrimCurve to = (TrimCurve)loop[startPiece];
					AddPiece(surface, pieces, to, to.Domain.Low, startParam);
				}
				pieces.Add(cut);

				List<ICurve> contours = new List<ICurve>(surface.Trimming.ContourList);
				contours[0] = new CompositeCurve(pieces);
				surface.Trimming = new Region(contours.ToArray(), Plane.XY);
				RefreshTrimming(surface, surface.TrimmingBounds);
			}
			return all;
		}

		/// <summary>
		/// The loop piece nearest to point, the parameter and point of it nearest there; false
		/// when that point is farther than a hundredth of the loop's box diagonal.
		/// </summary>
		private static bool Locate(List<ICurve> loop, Point3D point, out int piece, out double param, out Point3D at)
		{
			piece = -1;
			param = 0;
			at = null;
			double best = double.MaxValue;
			Point3D min = new Point3D(double.MaxValue, double.MaxValue, 0), max = new Point3D(double.MinValue, double.MinValue, 0);
			for (int i = 0; i < loop.Count; i++)
			{
				foreach (Point3D end in new[] { loop[i].StartPoint, loop[i].EndPoint })
				{
					min = new Point3D(Math.Min(min.X, end.X), Math.Min(min.Y, end.Y), 0);
					max = new Point3D(Math.Max(max.X, end.X), Math.Max(max.Y, end.Y), 0);
				}
				loop[i].ClosestPointTo(point, out double t);
				Point3D p = loop[i].PointAt(t);
				double d = Point3D.Distance(p, point);
				if (d < best)
				{
					best = d;
					piece = i;
					param = t;
					at = p;
				}
			}
			return piece >= 0 && best <= new Size3D(min, max).Diagonal / 100;
		}

		/// <summary>The part of trim between t0 and t1 (nothing when it is shorter than the domain's millionth), with the matching part of its 3D edge.</summary>
		private static void AddPiece(Surface surface, List<ICurve> pieces, TrimCurve trim, double t0, double t1)
		{
			if (t1 - t0 <= trim.Domain.Length * Utility.alsn)
				return;
			if (t0 <= trim.Domain.Low && t1 >= trim.Domain.High)
			{
				pieces.Add(trim);
				return;
			}
			if (!trim.SubCurve(t0, t1, out ICurve sub))
				return;

			ICurve edge = trim.Edge;
			if (edge != null)
			{
				Point3D from = surface.PointAt(sub.StartPoint.X, sub.StartPoint.Y);
				Point3D to = surface.PointAt(sub.EndPoint.X, sub.EndPoint.Y);
				edge.ClosestPointTo(from, out double e0);
				edge.ClosestPointTo(to, out double e1);
				if (e0 < e1 && edge.SubCurve(e0, e1, out ICurve subEdge))
					edge = subEdge;
			}

			TrimCurve piece = ((Curve)sub).CreateTrimCurve(edge, trim.Index);
			piece.EdgeIndex = trim.EdgeIndex;
			piece.FromBooleanIntersection = trim.FromBooleanIntersection;
			piece.OwnerSurface = trim.OwnerSurface;
			pieces.Add(piece);
		}
	}
}
