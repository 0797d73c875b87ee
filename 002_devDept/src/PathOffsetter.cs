using System;
using System.Collections.Generic;
using System.Diagnostics;
using ClipperLib;

/// <summary>
/// Offsets open and closed paths by a given distance, shaping the corners and the open ends.
/// </summary>
internal sealed class PathOffsetter
{
	/// <summary>
	/// Paths produced by the last offset operation.
	/// </summary>
	private List<List<IntPoint>> outputPaths;

	/// <summary>
	/// The path currently being offset.
	/// </summary>
	private List<IntPoint> sourcePath;

	/// <summary>
	/// The offset path currently being built.
	/// </summary>
	private List<IntPoint> destPath;

	/// <summary>
	/// Unit normals of the segments of the path currently being offset.
	/// </summary>
	private List<PointD> normals = new List<PointD>();

	/// <summary>
	/// Offset distance.
	/// </summary>
	private double delta;

	/// <summary>
	/// Sine of the angle between the previous and the current segment normal.
	/// </summary>
	private double sinA;

	/// <summary>
	/// Sine of the step angle used to approximate arcs.
	/// </summary>
	private double sin;

	/// <summary>
	/// Cosine of the step angle used to approximate arcs.
	/// </summary>
	private double cos;

	/// <summary>
	/// Threshold below which a miter join is squared off.
	/// </summary>
	private double miterLim;

	/// <summary>
	/// Number of arc steps per radian.
	/// </summary>
	private double stepsPerRad;

	/// <summary>
	/// Paths added for offsetting.
	/// </summary>
	private PolyNode polyNodes = new PolyNode();

	/// <summary>
	/// Path index and vertex index of the lowest vertex among the closed polygons; a negative path index means none.
	/// </summary>
	private IntPoint lowest;

	/// <summary>
	/// Maximum distance allowed between an approximated arc and the true arc.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double arcTolerance;

	/// <summary>
	/// Limit of the miter length, as a multiple of the offset distance.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double miterLimit;

	/// <summary>
	/// Constructor for the class <see cref="T:PathOffsetter" />.
	/// </summary>
	/// <param name="miterLimit">Miter limit. Default value is 2.0.</param>
	/// <param name="arcTolerance">Arc tolerance. Default value is 0.25.</param>
	public PathOffsetter(double miterLimit = 2, double arcTolerance = 0.25)
	{
		SetMiterLimit(miterLimit);
		SetArcTolerance(arcTolerance);
		// A negative path index marks that no closed polygon has been added yet; AddPath and
		// FixOrientations both test for it.
		lowest.X = -1;
	}

	/// <summary>
	/// Returns the arc tolerance.
	/// </summary>
	/// <returns></returns>
	public double GetArcTolerance()
	{
		return arcTolerance;
	}

	/// <summary>
	/// Sets the arc tolerance.
	/// </summary>
	/// <param name="value"></param>
	public void SetArcTolerance(double value)
	{
		arcTolerance = value;
	}

	/// <summary>
	/// Returns the miter limit.
	/// </summary>
	/// <returns></returns>
	public double GetMiterLimit()
	{
		return miterLimit;
	}

	/// <summary>
	/// Sets the miter limit.
	/// </summary>
	/// <param name="value"></param>
	public void SetMiterLimit(double value)
	{
		miterLimit = value;
	}

	/// <summary>
	/// Removes all the paths added for offsetting.
	/// </summary>
	public void Clear3()
	{
		polyNodes.Childs.Clear();
		lowest.X = -1;
	}

	/// <summary>
	/// Rounds half away from zero, so 2.5 gives 3 and -2.5 gives -3; a plain cast would truncate
	/// -2.7 to -2 instead of -3.
	/// </summary>
	internal static long RoundToLong(double a)
	{
		return a < 0.0 ? (long)(a - 0.5) : (long)(a + 0.5);
	}

	/// <summary>
	/// Adds a path to be offset.
	/// </summary>
	/// <param name="path">Vertices of the path.</param>
	/// <param name="joinType">Join type.</param>
	/// <param name="endType">End type.</param>
	public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
	{
		int highIndex = path.Count - 1;
		// An empty path is ignored.
		if (highIndex < 0)
			return;

		var node = new PolyNode();
		node.JoinType = joinType;
		node.EndType = endType;

		// remove last vertexes that match first vertex of closed paths
		if (endType == EndType.ClosedLine || endType == EndType.ClosedPolygon)
			while (highIndex > 0 && path[0] == path[highIndex])
				highIndex--;

		node.Contour.Capacity = highIndex + 1;
		node.Contour.Add(path[0]);

		int last = 0;
		int lowestIndex = 0;
		for (int i = 1; i <= highIndex; i++)
		{
			// Only a vertex equal to the last kept one is dropped, so repeats that are not
			// adjacent stay. The lowest vertex is the one with the greatest pnd, and ties go to
			// the smaller pnc; its index refers to the deduplicated list, not to path.
			if (node.Contour[last] != path[i])
			{
				last++;
				node.Contour.Add(path[i]);
				if (path[i].Y > node.Contour[lowestIndex].Y || path[i].Y == node.Contour[lowestIndex].Y && path[i].X < node.Contour[lowestIndex].X)
					lowestIndex = last;
			}
		}

		// A closed polygon with fewer than three distinct vertices is not added at all.
		if (endType == EndType.ClosedPolygon && last < 2)
			return;

		this.polyNodes.AddChild(node);

		if (endType != EndType.ClosedPolygon)
			return;

		// The node was just added, so its index is vct() - 1; lowest keeps the extreme vertex over
		// all closed polygons added so far.
		if (this.lowest.X < 0)
			this.lowest = new IntPoint(polyNodes.ChildCount - 1, lowestIndex);
		else
		{
			var vtxMax = polyNodes.Childs[(int)lowest.X].Contour[(int)lowest.Y];

			if (node.Contour[lowestIndex].Y > vtxMax.Y ||
			    node.Contour[lowestIndex].Y == vtxMax.Y &&
			    node.Contour[lowestIndex].X < vtxMax.X)
				this.lowest = new IntPoint(polyNodes.ChildCount - 1, lowestIndex);
		}
	}

	/// <summary>
	/// Adds paths to be offset.
	/// </summary>
	/// <param name="paths">Paths to add.</param>
	/// <param name="joinType">Join type.</param>
	/// <param name="endType">End type.</param>
	public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
	{
		foreach (var v in paths)
			AddPath(v, joinType, endType);
	}

	/// <summary>
	/// Orients the added paths so that outer polygons and holes have consistent orientations.
	/// </summary>
	private void FixOrientations()
	{
		// When the polygon holding the lowest vertex fails Clipper.vsc, every closed polygon is
		// reversed, along with each closed line that passes vsc. Otherwise only closed lines that
		// fail vsc are reversed.
		if (lowest.X >= 0 && !Clipper.Orientation(polyNodes.Childs[(int)lowest.X].Contour))
		{
			for (int i = 0; i < polyNodes.ChildCount; i++)
			{
				var node = polyNodes.Childs[i];
				if (node.EndType == EndType.ClosedPolygon || node.EndType == EndType.ClosedLine && Clipper.Orientation(node.Contour))
					node.Contour.Reverse();
			}
		}
		else
		{
			for (int i = 0; i < polyNodes.ChildCount; i++)
			{
				var node = polyNodes.Childs[i];
				if (node.EndType == EndType.ClosedLine && !Clipper.Orientation(node.Contour))
					node.Contour.Reverse();
			}
		}
	}

	/// <summary>
	/// Returns the unit normal of the segment going from the first to the second point.
	/// </summary>
	/// <param name="a"></param>
	/// <param name="b"></param>
	/// <returns></returns>
	internal static PointD GetUnitNormal(IntPoint a, IntPoint b)
	{
		// Returns (dy, -dx) divided by the length. From (0,0) to (3,4) this gives (0.8, -0.6);
		// coincident points give the zero vector.
		double c = b.X - a.X;
		double d = b.Y - a.Y;

		if (c == 0.0 && d == 0.0)
			return default(PointD);

		double e = 1.0 / Math.Sqrt(c * c + d * d);
		c *= e;
		d *= e;
		return new PointD(d, -c);
	}

	/// <summary>
	/// Builds the offset paths of all the added paths.
	/// </summary>
	/// <param name="delta">Offset distance.</param>
	private void DoOffset(double delta)
	{
		this.outputPaths = new List<List<IntPoint>>();
		this.delta = delta;
		// When tip accepts delta, closed polygons are passed through unchanged and all other path
		// types are dropped.
		if (Clipper.NearZero(delta))
		{
			this.outputPaths.Capacity = this.polyNodes.ChildCount;
			for (int i = 0; i < polyNodes.ChildCount; i++)
			{
				var node = polyNodes.Childs[i];
				if (node.EndType == EndType.ClosedPolygon)
					this.outputPaths.Add(node.Contour);
			}

			return;
		}

		// Compared later against r = 1 + cos of the turn. A limit of 4 gives 2/16 = 0.125; any
		// limit up to 2 gives 0.5, the same as a limit of 2.
		if (GetMiterLimit() > 2.0)
		{
			this.miterLim = 2.0 / (GetMiterLimit() * GetMiterLimit());
		}
		else
		{
			this.miterLim = 0.5;
		}

		double tolerance;

		// A non-positive tolerance falls back to 0.25, and any tolerance is capped at a quarter of
		// |delta|.
		if (GetArcTolerance() <= 0.0)
		{
			tolerance = 0.25;
		}
		else if (GetArcTolerance() > Math.Abs(delta) * 0.25)
		{
			// limit the tolerance to a quarter of the offset distance
			tolerance = Math.Abs(delta) * 0.25;
		}
		else
		{
			tolerance = GetArcTolerance();
		}

		// Gives the number of steps per full circle that keeps each chord within tolerance of the
		// arc. With delta 10 and tolerance 0.25, acos(0.975) ≈ 0.224, so steps ≈ 14.02; sin and
		// cos rotate by 2π/steps.
		double steps = Math.PI / Math.Acos(1.0 - tolerance / Math.Abs(delta));
		this.sin = Math.Sin(2 * Math.PI / steps);
		this.cos = Math.Cos(2 * Math.PI / steps);
		this.stepsPerRad = steps / (2 * Math.PI);

		if (delta < 0.0)
		{
			// A negative delta reverses the turning direction of every arc step.
			this.sin = -this.sin;
		}

		this.outputPaths.Capacity = this.polyNodes.ChildCount * 2;

		for (int n = 0; n < polyNodes.ChildCount; n++)
		{
			var node = polyNodes.Childs[n];
			this.sourcePath = node.Contour;

			int len = this.sourcePath.Count;
			// For a non-positive delta, only closed polygons with at least three vertices are
			// offset.
			if (len == 0 || delta <= 0.0 && (len < 3 || node.EndType != EndType.ClosedPolygon))
				continue;

			this.destPath = new List<IntPoint>();

			// A single point becomes a circle of floor(steps) vertices (14 when steps is 14.02)
			// for a round join. Any other join gives a square of side 2·delta, with corners
			// (-1,-1), (1,-1), (1,1), (-1,1) times delta.
			if (len == 1)
			{
				if (node.JoinType == JoinType.Round)
				{
					double x = 1.0;
					double y = 0.0;
					for (int j = 1; j <= steps; j++)
					{
						destPath.Add(new IntPoint(
							RoundToLong(this.sourcePath[0].X + x * delta),
							RoundToLong(this.sourcePath[0].Y + y * delta)));
						double previousX = x;
						x = x * cos - sin * y;
						y = previousX * sin + y * cos;
					}
				}
				else
				{
					double x = -1.0;
					double y = -1.0;
					for (int j = 0; j < 4; j++)
					{
						destPath.Add(new IntPoint(
							RoundToLong(this.sourcePath[0].X + x * delta),
							RoundToLong(this.sourcePath[0].Y + y * delta)));
						if (x < 0.0)
						{
							x = 1.0;
						}
						else if (y < 0.0)
						{
							y = 1.0;
						}
						else
						{
							x = -1.0;
						}
					}
				}

				this.outputPaths.Add(this.destPath);
				continue;
			}

			this.normals.Clear();
			this.normals.Capacity = len;

			for (int j = 0; j < len - 1; j++)
			{
				this.normals.Add(GetUnitNormal(this.sourcePath[j], this.sourcePath[j + 1]));
			}

			// normals[j] belongs to segment j→j+1. Open paths copy the last normal so that the end
			// vertex also has one.
			if (node.EndType == EndType.ClosedLine ||
			    node.EndType == EndType.ClosedPolygon)
			{
				this.normals.Add(GetUnitNormal(this.sourcePath[len - 1], this.sourcePath[0]));
			}
			else
			{
				this.normals.Add(new PointD(this.normals[len - 2]));
			}

			if (node.EndType == EndType.ClosedPolygon)
			{
				// k starts at the last vertex, so the first vertex is joined across the closing
				// segment.
				int k = len - 1;
				for (int j = 0; j < len; j++)
				{
					this.OffsetPoint(j, ref k, node.JoinType);
				}

				this.outputPaths.Add(this.destPath);
			}
			else if (node.EndType == EndType.ClosedLine)
			{
				int k = len - 1;
				for (int j = 0; j < len; j++)
				{
					this.OffsetPoint(j, ref k, node.JoinType);
				}

				this.outputPaths.Add(this.destPath);
				this.destPath = new List<IntPoint>();

				// reverse the normals
				var lastNormal = this.normals[len - 1];
				// After the shift, normals[j] is the negated normal of segment j-1, which is that
				// segment traversed backwards.
				for (int j = len - 1; j > 0; j--)
				{
					this.normals[j] = new PointD(-this.normals[j - 1].X, -this.normals[j - 1].Y);
				}

				this.normals[0] = new PointD(-lastNormal.X, -lastNormal.Y);

				k = 0;

				for (int j = len - 1; j >= 0; j--)
				{
					this.OffsetPoint(j, ref k, node.JoinType);
				}

				this.outputPaths.Add(this.destPath);
			}
			else
			{
				// An open path becomes one outline: forward along one side, the end cap, back
				// along the other side, then the start cap.
				int k = 0;
				for (int j = 1; j < len - 1; j++)
				{
					this.OffsetPoint(j, ref k, node.JoinType);
				}

				if (node.EndType == EndType.OpenButt)
				{
					int last = len - 1;
					this.destPath.Add(new IntPoint(
						RoundToLong(this.sourcePath[last].X + this.normals[last].X * delta),
						RoundToLong(this.sourcePath[last].Y + this.normals[last].Y * delta)));
					this.destPath.Add(new IntPoint(
						RoundToLong(this.sourcePath[last].X - this.normals[last].X * delta),
						RoundToLong(this.sourcePath[last].Y - this.normals[last].Y * delta)));
				}
				else
				{
					int last = len - 1;
					k = len - 2;
					this.sinA = 0.0;
					// With the end normal negated and sinA at 0, Atan2 returns π, so the cap turns
					// a half circle.
					this.normals[last] = new PointD(-this.normals[last].X, -this.normals[last].Y);

					if (node.EndType == EndType.OpenSquare)
					{
						this.DoSquare(last, k);
					}
					else
					{
						this.DoRound(last, k);
					}
				}

				// reverse the normals
				for (int j = len - 1; j > 0; j--)
				{
					this.normals[j] = new PointD(-this.normals[j - 1].X, -this.normals[j - 1].Y);
				}

				this.normals[0] = new PointD(-this.normals[1].X, -this.normals[1].Y);

				// k = len - 1 makes the first join on the way back use the reversed last segment.
				k = len - 1;
				for (int j = k - 1; j > 0; j--)
				{
					this.OffsetPoint(j, ref k, node.JoinType);
				}

				if (node.EndType == EndType.OpenButt)
				{
					this.destPath.Add(new IntPoint(
						RoundToLong(this.sourcePath[0].X - this.normals[0].X * delta),
						RoundToLong(this.sourcePath[0].Y - this.normals[0].Y * delta)));
					this.destPath.Add(new IntPoint(
						RoundToLong(this.sourcePath[0].X + this.normals[0].X * delta),
						RoundToLong(this.sourcePath[0].Y + this.normals[0].Y * delta)));
				}
				else
				{
					k = 1;
					this.sinA = 0.0;
					if (node.EndType == EndType.OpenSquare)
					{
						this.DoSquare(0, 1);
					}
					else
					{
						this.DoRound(0, 1);
					}
				}

				this.outputPaths.Add(this.destPath);
			}
		}
	}

	/// <summary>
	/// Offsets the added paths and merges the result into a list of paths.
	/// </summary>
	/// <param name="solution">Receives the offset paths.</param>
	/// <param name="delta">Offset distance.</param>
	/// <returns></returns>
	public void Execute(ref List<List<IntPoint>> solution, double delta)
	{
		solution.Clear();
		FixOrientations();
		DoOffset(delta);

		var clipper = new Clipper(0);
		clipper.AddPaths(this.outputPaths, PolyType.Subject, true);
		if (delta > 0.0)
		{
			clipper.Execute(ClipType.Union, solution, PolyFillType.Positive, PolyFillType.Positive);
		}
		else
		{
			// For a negative offset, a rectangle 10 units outside the bounds is added and the
			// result is taken with Negative fill. RemoveAt(0) relies on that rectangle coming
			// first in the result.
			var bounds = Clipper.GetBounds(this.outputPaths);
			var outer = new List<IntPoint>(4);
			outer.Add(new IntPoint(bounds.MinX - 10, bounds.MaxY + 10));
			outer.Add(new IntPoint(bounds.MaxX + 10, bounds.MaxY + 10));
			outer.Add(new IntPoint(bounds.MaxX + 10, bounds.MinY - 10));
			outer.Add(new IntPoint(bounds.MinX - 10, bounds.MinY - 10));
			clipper.AddPath(outer, PolyType.Subject, true);
			clipper.ReverseSolution = true;
			clipper.Execute(ClipType.Union, solution, PolyFillType.Negative, PolyFillType.Negative);
			if (solution.Count > 0)
			{
				solution.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Offsets the added paths and merges the result into a tree of paths.
	/// </summary>
	/// <param name="solution">Receives the offset paths.</param>
	/// <param name="delta">Offset distance.</param>
	public void Execute(ref PolyTree solution, double delta)
	{
		solution.Clear();
		FixOrientations();
		DoOffset(delta);

		var clipper = new Clipper(0);
		clipper.AddPaths(this.outputPaths, PolyType.Subject, true);
		if (delta > 0.0)
		{
			clipper.Execute(ClipType.Union, solution, PolyFillType.Positive, PolyFillType.Positive);
		}
		else
		{
			var bounds = Clipper.GetBounds(this.outputPaths);
			var outer = new List<IntPoint>(4);
			outer.Add(new IntPoint(bounds.MinX - 10, bounds.MaxY + 10));
			outer.Add(new IntPoint(bounds.MaxX + 10, bounds.MaxY + 10));
			outer.Add(new IntPoint(bounds.MaxX + 10, bounds.MinY - 10));
			outer.Add(new IntPoint(bounds.MinX - 10, bounds.MinY - 10));
			clipper.AddPath(outer, PolyType.Subject, true);
			clipper.ReverseSolution = true;
			clipper.Execute(ClipType.Union, solution, PolyFillType.Negative, PolyFillType.Negative);
			// If the only top node is the surrounding rectangle, its children become top-level
			// nodes and are reparented to solution; otherwise the result is emptied.
			if (solution.ChildCount == 1 && solution.Childs[0].ChildCount > 0)
			{
				// drop the outer rectangle and move its children up
				var outerNode = solution.Childs[0];
				solution.Childs.Capacity = outerNode.ChildCount;
				solution.Childs[0] = outerNode.Childs[0];
				solution.Childs[0].Parent = solution;
				for (int g = 1; g < outerNode.ChildCount; g++)
				{
					solution.AddChild(outerNode.Childs[g]);
				}
			}
			else
			{
				solution.Clear();
			}
		}
	}

	/// <summary>
	/// Adds the offset vertices of a path vertex according to the join type.
	/// </summary>
	/// <param name="index">Current vertex index.</param>
	/// <param name="previous">Previous vertex index.</param>
	/// <param name="joinType">Join type.</param>
	private void OffsetPoint(int index, ref int previous, JoinType joinType)
	{
		// sinA is the cross product of the two normals. When |sinA·delta| < 1 the two offset
		// points are under one unit apart, and a turn below 90° emits just one vertex.
		this.sinA = this.normals[previous].X * this.normals[index].Y - this.normals[index].X * this.normals[previous].Y;
		if (Math.Abs(this.sinA * this.delta) < 1.0)
		{
			double cosA = this.normals[previous].X * this.normals[index].X + this.normals[index].Y * this.normals[previous].Y;
			if (cosA > 0.0)
			{
				this.destPath.Add(new IntPoint(
					RoundToLong(this.sourcePath[index].X + this.normals[previous].X * this.delta),
					RoundToLong(this.sourcePath[index].Y + this.normals[previous].Y * this.delta)));
				return;
			}
		}
		else
		{
			// Clamping keeps the value within [-1,1] before it is used as an angle component.
			if (this.sinA > 1.0)
			{
				this.sinA = 1.0;
			}
			else if (this.sinA < -1.0)
			{
				this.sinA = -1.0;
			}
		}

		// On the inner side of the turn, the code emits the previous offset, the vertex itself and
		// the next offset, leaving the small loop for the union in Execute.
		if (this.sinA * this.delta < 0.0)
		{
			this.destPath.Add(new IntPoint(
				RoundToLong(this.sourcePath[index].X + this.normals[previous].X * this.delta),
				RoundToLong(this.sourcePath[index].Y + this.normals[previous].Y * this.delta)));
			this.destPath.Add(this.sourcePath[index]);
			this.destPath.Add(new IntPoint(
				RoundToLong(this.sourcePath[index].X + this.normals[index].X * this.delta),
				RoundToLong(this.sourcePath[index].Y + this.normals[index].Y * this.delta)));
		}
		else
		{
			switch (joinType)
			{
				case JoinType.Miter:
					// r = 1 + cos θ; the miter point lies delta·sqrt(2/r) from the vertex, so r ≥
					// 2/limit² keeps it within limit·delta. A 90° turn gives r = 1 and a distance
					// of delta·√2.
					double r = 1.0 + (this.normals[index].X * this.normals[previous].X + this.normals[index].Y * this.normals[previous].Y);
					if (r >= this.miterLim)
					{
						this.DoMiter(index, previous, r);
					}
					else
					{
						this.DoSquare(index, previous);
					}

					break;
				case JoinType.Square:
					this.DoSquare(index, previous);
					break;
				case JoinType.Round:
					this.DoRound(index, previous);
					break;
			}
		}

		// The early return above skips this line, so after a merged vertex the next join is still
		// measured from the older normal.
		previous = index;
	}

	internal void DoSquare(int j, int k)
	{
		// tan(θ/4) shifts each offset point sideways along its edge; a 90° turn uses tan(π/8) ≈
		// 0.414.
		double num = Math.Tan(Math.Atan2(this.sinA,
			                  this.normals[k].X * this.normals[j].X + this.normals[k].Y * this.normals[j].Y) / 4.0);
		this.destPath.Add(new IntPoint(
			RoundToLong(this.sourcePath[j].X + this.delta * (this.normals[k].X - this.normals[k].Y * num)),
			RoundToLong(this.sourcePath[j].Y + this.delta * (this.normals[k].Y + this.normals[k].X * num))));
		this.destPath.Add(new IntPoint(
			RoundToLong(this.sourcePath[j].X + this.delta * (this.normals[j].X + this.normals[j].Y * num)),
			RoundToLong(this.sourcePath[j].Y + this.delta * (this.normals[j].Y - this.normals[j].X * num))));
	}

	internal void DoMiter(int j, int k, double r)
	{
		double num = this.delta / r;

		this.destPath.Add(new IntPoint(
			RoundToLong(this.sourcePath[j].X + (this.normals[k].X + this.normals[j].X) * num),
			RoundToLong(this.sourcePath[j].Y + (this.normals[k].Y + this.normals[j].Y) * num)));
	}

	internal void DoRound(int j, int k)
	{
		double f = Math.Atan2(this.sinA,
			this.normals[k].X * this.normals[j].X + this.normals[k].Y * this.normals[j].Y);
		// The step count is at least 1. With stepsPerRad ≈ 2.23, a 90° turn gives RoundToLong(3.5)
		// = 4 steps, and the exact end point is added after the loop.
		int num = Math.Max((int)RoundToLong(this.stepsPerRad * Math.Abs(f)), 1);
		double x = this.normals[k].X;
		double y = this.normals[k].Y;
		for (int i = 0; i < num; i++)
		{
			this.destPath.Add(new IntPoint(
				RoundToLong(this.sourcePath[j].X + x * this.delta),
				RoundToLong(this.sourcePath[j].Y + y * this.delta)));
			double previousX = x;
			x = x * this.cos - this.sin * y;
			y = previousX * this.sin + y * this.cos;
		}

		this.destPath.Add(new IntPoint(
			RoundToLong(this.sourcePath[j].X + this.normals[j].X * this.delta),
			RoundToLong(this.sourcePath[j].Y + this.normals[j].Y * this.delta)));
	}
}
