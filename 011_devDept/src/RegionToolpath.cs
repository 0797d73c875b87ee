/*
 * Builds pocket-milling toolpaths for a planar region. CollectContours offsets the region by
 * growing distances until nothing is left, and tags each curve's EntityData with its pass number,
 * negated when the curve is clockwise. BuildToolPaths sets those curves to one elevation, splits
 * them into holes (negative tags) and outers, and records for each contour which contours of the
 * same kind it is nested with. It then walks those links, and TryBridgeInto joins each contour to
 * the next one with a straight link that must cross no other contour. Each joined chain becomes
 * one ring, and each ring becomes a PocketToolPath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using devDept;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class RegionToolpath
{
	public static ToolpathBase[] BuildToolPaths(Region region, Point3D[][] islands, EndMill tool, double stepOver, double offset, double elevation, bool includeBoundary, bool reverse, string progressText, WorkUnit workUnit, BackgroundWorker worker, DoWorkEventArgs doWorkArgs)
	{
		// A plane whose Z axis points downward is rejected before any offsetting is done.
		bool isFacingDown = region.Plane.AxisZ.Z < 0.0;
		if (isFacingDown)
		{
			throw new EyeshotException(StringResources.GetString(923208356));
		}
		// With includeBoundary the first pass sits one stepOver in, because the region's own
		// contours are added as rings later; otherwise it sits at offset plus the tool radius
		// (diameter 10, offset 1 gives 6).
		ICurve[] contours = RegionToolpath.CollectContours(region, includeBoundary ? stepOver : (offset + tool.Diameter / 2.0), stepOver, progressText, workUnit, worker, doWorkArgs);
		bool isEmpty = contours.Length == 0;
		ToolpathBase[] result;
		if (isEmpty)
		{
			result = new ToolpathBase[0];
		}
		else
		{
			if (reverse)
			{
				foreach (ICurve curve in contours)
				{
					curve.Reverse();
				}
			}
			List<ICurve> curves = new List<ICurve>(contours);
			for (int n = 0; n < curves.Count; n++)
			{
				// The cast relies on CollectContours producing only LinearPath curves; elevation
				// is written into their vertices in place.
				RegionToolpath.SetElevation(elevation, (LinearPath)curves[n]);
			}
			// Tags -2, -1, 1, 2 sort to that order, so holes become -1, -2 (by pass) and outers
			// become 1, 2.
			List<ICurve> sorted = Enumerable.ToList<ICurve>(Enumerable.OrderBy<ICurve, int>(curves, (ICurve q) => (int)((Entity)q).EntityData));
			List<ICurve> holes = Enumerable.ToList<ICurve>(Enumerable.OrderByDescending<ICurve, int>(Enumerable.TakeWhile<ICurve>(sorted, (ICurve x) => (int)((Entity)x).EntityData < 0), (ICurve x) => (int)((Entity)x).EntityData));
			List<ICurve> outers = Enumerable.ToList<ICurve>(Enumerable.OrderBy<ICurve, int>(Enumerable.SkipWhile<ICurve>(sorted, new Func<ICurve, bool>(delegate(ICurve el)
			{
				bool isHole = (int)((Entity)el).EntityData < 0;
				return isHole;
			})), (ICurve x) => (int)((Entity)x).EntityData));
			int lastOuter = outers.Count - 1;
			int lastHole = holes.Count - 1;
			// Outers take node indices 0 to lastOuter and holes follow them, so hole k lives at k
			// + lastOuter + 1.
			ContourNode[] nodes = new ContourNode[lastOuter + 1 + (lastHole + 1)];
			for (int i = 0; i < lastOuter + 1; i++)
			{
				ICurve curve = outers[i];
				nodes[i] = new ContourNode
				{
					Parents = new List<int>(),
					Path = (LinearPath)curve
				};
				for (int k = 0; k < lastOuter + 1; k++)
				{
					bool isOther = k != i;
					if (isOther)
					{
						// Only the start point is tested, so a contour counts as inside another
						// when its first vertex lies in that polygon.
						bool isInside = Utility.PointInPolygon(curve.StartPoint, ((LinearPath)outers[k]).Vertices);
						if (isInside)
						{
							nodes[i].Parents.Add(k);
						}
					}
				}
				// Reversing puts the highest-index enclosing outer first, and that is the one the
				// ring walk steps to.
				nodes[i].Parents.Reverse();
			}
			for (int i = 0; i < lastHole + 1; i++)
			{
				ICurve hole = holes[i];
				nodes[i + (lastOuter + 1)] = new ContourNode
				{
					Parents = new List<int>(),
					Path = (LinearPath)hole
				};
				for (int k = 0; k < lastHole + 1; k++)
				{
					bool isOther = k != i;
					if (isOther)
					{
						// Holes use the opposite test: k is listed when hole k's start lies inside
						// this hole, because later hole passes surround earlier ones.
						bool isInside = Utility.PointInPolygon(holes[k].StartPoint, ((LinearPath)hole)._vertices);
						if (isInside)
						{
							nodes[i + (lastOuter + 1)].Parents.Add(k + (lastOuter + 1));
						}
					}
				}
				nodes[i + (lastOuter + 1)].Parents.Reverse();
			}
			List<Point3D> points = new List<Point3D>();
			List<RegionToolpath.ContourRing> rings = new List<RegionToolpath.ContourRing>();
			// The walk starts from the last node and goes down, so the latest passes start chains
			// and the nodes they reach are marked visited and are skipped later.
			for (int index = nodes.Length - 1; index >= 0; index--)
			{
				ContourNode node = nodes[index];
				bool visited = node.Visited;
				if (!visited)
				{
					node.Visited = true;
					points.AddRange(node.Path.Vertices);
					int depth = 0;
					int current = index;
					for (;;)
					{
						bool hasNoChild = node.Parents.Count <= 0;
						if (hasNoChild)
						{
							break;
						}
						int next = node.Parents[0];
						bool childVisited = nodes[next].Visited;
						if (childVisited)
						{
							break;
						}
						// A failed bridge ends the chain; the unvisited target then starts its own
						// ring when the outer loop reaches it.
						bool cannotBridge = !RegionToolpath.TryBridgeInto(points, nodes[next].Path, Enumerable.ToList<ICurve>(Enumerable.Select<ContourNode, ICurve>(nodes, (ContourNode x) => x.Path)), current, next);
						if (cannotBridge)
						{
							break;
						}
						nodes[next].Visited = true;
						node = nodes[next];
						current = next;
						depth++;
					}
					// Order counts how many contours were bridged into this ring, and it is what
					// the sort uses.
					rings.Add(new RegionToolpath.ContourRing
					{
						Points = points.ToArray(),
						Order = depth,
						IsOuter = true
					});
					points.Clear();
				}
			}
			rings.Sort();
			// After the reversal, rings with the longest chains come first.
			rings.Reverse();
			if (includeBoundary)
			{
				// ContourList[0] is used as the outer boundary and the remaining contours as inner
				// ones; each is cloned so that Reverse and SetElevation leave the region
				// untouched.
				LinearPath boundary = region.ContourList[0].Clone() as LinearPath;
				if (reverse)
				{
					boundary.Reverse();
				}
				RegionToolpath.SetElevation(elevation, boundary);
				rings.Add(new RegionToolpath.ContourRing
				{
					Points = boundary.Vertices,
					IsOuter = false
				});
				for (int c = 1; c < region.ContourList.Count; c++)
				{
					LinearPath inner = region.ContourList[c].Clone() as LinearPath;
					if (reverse)
					{
						inner.Reverse();
					}
					RegionToolpath.SetElevation(elevation, inner);
					rings.Add(new RegionToolpath.ContourRing
					{
						Points = inner.Vertices,
						IsOuter = false
					});
				}
			}
			else
			{
				// Without the boundary, the islands argument is replaced by the first-pass curves
				// (tag 1 or -1).
				islands = Enumerable.ToArray<Point3D[]>(Enumerable.Select<ICurve, Point3D[]>(Enumerable.Where<ICurve>(contours, (ICurve ex) => Math.Abs((int)((Entity)ex).EntityData) == 1), (ICurve x) => ((LinearPath)x).Vertices));
			}
			ToolpathBase[] toolpaths = new ToolpathBase[rings.Count];
			for (int r = 0; r < rings.Count; r++)
			{
				RegionToolpath.ContourRing ring = rings[r];
				toolpaths[r] = new PocketToolPath(ring.Points, islands, ring.IsOuter);
			}
			result = toolpaths;
		}
		return result;
	}

	/// <summary>
	/// Wraps around for closed polygons: with count 4, index 3 gives 0.
	/// </summary>
	private static int NextIndex(int index, int count)
	{
		bool isLast = index >= count - 1;
		int result;
		if (isLast)
		{
			result = 0;
		}
		else
		{
			result = index + 1;
		}
		return result;
	}

	public static ICurve[] CollectContours(Region region, double firstOffset, double stepOver, string progressText, WorkUnit workUnit, BackgroundWorker worker, DoWorkEventArgs doWorkArgs)
	{
		double totalArea = 0.0;
		Point3D centroid;
		// The total area is needed only for the progress percentage, so it is computed only when a
		// workUnit is given.
		bool reportsProgress = workUnit != null;
		if (reportsProgress)
		{
			region.Regen(0.0);
			totalArea = region.GetArea(out centroid);
		}
		List<ICurve> list = new List<ICurve>();
		int pass = 0;
		while (true)
		{
			// With firstOffset 6 and stepOver 2, the passes use 6, 8, 10 and so on.
			double distance = firstOffset + stepOver * (double)pass;
			ICurve[] offsetCurves;
			try
			{
				IntegerGrid grid;
				// The grid precision is a hundredth of the step.
				ICurve[] raw = region.OffsetOnGrid(-distance, stepOver / 100.0, out grid);
				ICurve[] array = new ICurve[raw.Length];
				for (int j = 0; j < raw.Length; j++)
				{
					array[j] = (LinearPath)raw[j];
				}
				offsetCurves = array;
			}
			catch (Exception)
			{
				// Any offsetting failure is logged and returns no curves at all, so BuildToolPaths
				// then produces no toolpaths.
				if (workUnit != null)
				{
					workUnit.AppendToLog(StringResources.GetString(923208314) + region.Plane.Origin.Z.ToString());
				}
				return new ICurve[0];
			}
			bool isEmpty = offsetCurves.Length == 0;
			if (isEmpty)
			{
				// The first pass that yields nothing ends the loop and returns every curve
				// collected so far.
				return list.ToArray();
			}
			foreach (ICurve curve in offsetCurves)
			{
				// The sign of the tag records orientation and its size records the pass, starting
				// at 1.
				bool isClockwise = Utility.IsOrientedClockwise(((LinearPath)curve)._vertices);
				if (isClockwise)
				{
					((Entity)curve).EntityData = -(pass + 1);
				}
				else
				{
					((Entity)curve).EntityData = pass + 1;
				}
				list.Add(curve);
			}
			pass++;
			if (reportsProgress)
			{
				Region[] regions = UtilityEx.DetectRegionsFromContours(offsetCurves, 0.0, Plane.XY, false);
				double area = 0.0;
				foreach (Region part in regions)
				{
					part.Regen(0.0);
					area += part.GetArea(out centroid);
				}
				// With a total area of 100 and 30 still inside the offsets, progress is 70; the
				// value is capped at 100.
				int percent = (int)(100.0 * (totalArea - area) / totalArea);
				bool isOver = percent > 100;
				if (isOver)
				{
					percent = 100;
				}
				bool cancelled = !workUnit.UpdateProgressAndCheckCancelled(percent, 100, progressText, worker, doWorkArgs, false, new string[0]);
				if (cancelled)
				{
					// On cancellation the loop exits and the empty array below is returned.
					break;
				}
			}
		}
		return new ICurve[0];
	}

	/// <summary>
	/// Finds the point on target closest to the end of path, builds target's vertex list with that
	/// point inserted, and checks the straight link from the path end against every other contour.
	/// If the link is clear, it rotates the list to start at the entry point, closes it and appends
	/// it to path.
	/// </summary>
	private static bool TryBridgeInto(List<Point3D> path, LinearPath target, IList<ICurve> curves, int fromIndex, int toIndex)
	{
		Point3D last = path.Last<Point3D>();
		Point3D[] vertices = target._vertices;
		int closestSegment = -1;
		double bestDistance = double.MaxValue;
		double bestParameter = 0.0;
		for (int i = 0; i < vertices.Length; i++)
		{
			Segment2D segment = new Segment2D(vertices[i], vertices[RegionToolpath.NextIndex(i, vertices.Length)]);
			double parameter = segment.ClosestPointTo(last);
			double distance = Point2D.DistanceSquared(segment.PointAt(parameter), last);
			bool isCloser = distance < bestDistance;
			if (isCloser)
			{
				bestDistance = distance;
				closestSegment = i;
				bestParameter = parameter;
			}
		}
		int startIndex = -1;
		List<Point3D> list = new List<Point3D>(vertices.Length + 1);
		for (int j = 0; j < closestSegment + 1; j++)
		{
			list.Add(vertices[j]);
		}
		// The entry point is rebuilt from the best segment so it can be compared with that
		// segment's ends.
		Point2D entry = new Segment2D(vertices[closestSegment], vertices[closestSegment + 1]).PointAt(bestParameter);
		bool atStart = Point2D.Distance(entry, vertices[closestSegment]) < Utility.TOL6;
		if (atStart)
		{
			startIndex = closestSegment;
		}
		else
		{
			bool atEnd = Point2D.Distance(entry, vertices[RegionToolpath.NextIndex(closestSegment, vertices.Length)]) < Utility.TOL6;
			if (atEnd)
			{
				startIndex = closestSegment + 1;
			}
			else
			{
				// An entry strictly inside a segment becomes a new vertex at the path's current
				// height.
				list.Add(new Point3D(entry.X, entry.Y, last.Z));
				startIndex = closestSegment + 1;
			}
		}
		for (int k = closestSegment + 1; k < vertices.Length; k++)
		{
			list.Add(vertices[k]);
		}
		Segment2D link = new Segment2D(last, list[startIndex]);
		List<ICurve> obstacles = new List<ICurve>();
		LinearPath linearPath = new LinearPath(new Point3D[0]);
		for (int l = 0; l < curves.Count; l++)
		{
			bool isNotTarget = l != toIndex;
			if (isNotTarget)
			{
				bool isSource = l == fromIndex;
				if (isSource)
				{
					List<Point3D> sourcePoints = Enumerable.ToList<Point3D>(((LinearPath)curves[l])._vertices);
					// The source contour is tested without its first and last vertices, so the
					// link's own starting point does not count as a crossing.
					linearPath = new LinearPath(sourcePoints.GetRange(1, sourcePoints.Count - 2));
					obstacles.Add(linearPath);
				}
				else
				{
					obstacles.Add(curves[l]);
				}
			}
		}
		bool blocked = RegionToolpath.IntersectsAny(link, obstacles);
		bool result;
		if (blocked)
		{
			result = false;
		}
		else
		{
			// The final vertex is dropped before rotating, and the first vertex is appended again
			// after rotating to close the loop.
			list.RemoveAt(list.Count - 1);
			Point3D[] array = list.ToArray();
			for (int m = 0; m < startIndex; m++)
			{
				Utility.RotateRight<Point3D>(array);
			}
			array = Enumerable.ToArray<Point3D>(Enumerable.Append<Point3D>(array, Enumerable.First<Point3D>(array).Clone() as Point3D));
			path.AddRange(array);
			// The path ends back at the entry point, which is where the next bridge starts from.
			path.Add(array[0].Clone() as Point3D);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Returns true as soon as any contour, taken as a polygon, crosses the segment.
	/// </summary>
	private static bool IntersectsAny(Segment2D segment, IList<ICurve> curves)
	{
		foreach (ICurve curve in curves)
		{
			Polygon2D polygon2D = new Polygon2D(((LinearPath)curve).Vertices);
			bool intersects = polygon2D.Intersect(segment);
			if (intersects)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Writes z into the path's own vertex objects, so callers see the change.
	/// </summary>
	private static void SetElevation(double z, LinearPath path)
	{
		foreach (Point3D point3D in path.Vertices)
		{
			point3D.Z = z;
		}
	}

	/// <summary>
	/// A closed point sequence to be machined as one pocket pass; rings compare by Order alone.
	/// </summary>
	private struct ContourRing : IComparable<RegionToolpath.ContourRing>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Point3D[] Points;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Order;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsOuter;

		public int CompareTo(RegionToolpath.ContourRing other)
		{
			return this.Order.CompareTo(other.Order);
		}

		public override string ToString()
		{
			return StringResources.GetString(923208383) + StringResources.GetString(923145248) + this.Points.Length.ToString() + StringResources.GetString(923163397) + StringResources.GetString(923208370) + StringResources.GetString(923145248) + this.Order.ToString();
		}
	}
}
