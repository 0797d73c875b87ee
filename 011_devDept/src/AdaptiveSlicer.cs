/*
 * Fills two ordered lists of straight lines across the entity's XY bounding box: constant-Y lines
 * traced by curveSamples[0] and constant-X lines traced by curveSamples[1]. RunSubdivision starts
 * each family at sampler parameters 0 and 1, then bisects the parameter range recursively. It
 * traces each new line and keeps lines once neighbours are close and nearly collinear. The two
 * families are built on two tasks, each writing only its own list and sampler, and RunSubdivision
 * waits for both. Every public entry point subdivides first and only then passes both lists to the
 * base class line builder.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;
using devDept.Geometry;

internal sealed class AdaptiveSlicer : ParallelGridBuilder
{
	#region Fields

	/// <summary>
	/// Set in RunSubdivision from the entity box widened by twice TimeSource.Epsilon() on each
	/// side; every traced line runs from MinX to MaxX or from MinY to MaxY.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double MinX;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double MaxX;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double MinY;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double MaxY;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double MinStep;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double FlatnessLimit;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<SegmentChain> UpperSegments = new List<SegmentChain>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<SegmentChain> LowerSegments = new List<SegmentChain>();

	#endregion

	#region Constructors

	/// <summary>Constructor.</summary>
	public AdaptiveSlicer()
	{
		// Index 0 must be the horizontal sampler and index 1 the vertical one, because the
		// subdivision code addresses them by these positions and casts them to Polyline.
		curveSamples.Clear();

		curveSamples.Add(new Polyline());
		curveSamples.Add(new Polyline());

		curveSamples[0].SetHorizontal();
		curveSamples[1].SetVertical();

		threadsCount = 1;

		chordLengthParameter = 1;
		MinStep = 0.1;
		FlatnessLimit = 0.999;
	}

	#endregion

	#region IDisposable Members

	/// <summary>Resources release.</summary>
	public override void Dispose()
	{
		curveSamples.Clear();
		base.Dispose();
	}

	#endregion

	public void SetMinStep(double value)
	{
		MinStep = value;
	}

	public void SetFlatnessLimit(double value)
	{
		FlatnessLimit = value;
	}

	public override void Recompute()
	{
		RunSubdivision(null);
		BuildLines(UpperSegments, LowerSegments);
	}

	public void GenerateFrom(Point3D[] points)
	{
		RunSubdivision(points);
		BuildLines(UpperSegments, LowerSegments);
	}

	public override void RecomputeStitched()
	{
		RunSubdivision(null);
		BuildLinesAlternate(UpperSegments, LowerSegments);
	}

	/// <summary>
	/// MinStep is derived here, so this overwrites any value given earlier to SetMinStep.
	/// </summary>
	public override void SetResolution(double xx)
	{
		chordLengthParameter = xx;
		MinStep = chordLengthParameter / 10.0;
	}


	protected void RunSubdivision(Point3D[] points)
	{
		MinX = entity.Box.Min.X - 2 * TimeSource.Epsilon();
		MaxX = entity.Box.Max.X + 2 * TimeSource.Epsilon();
		MinY = entity.Box.Min.Y - 2 * TimeSource.Epsilon();
		MaxY = entity.Box.Max.Y + 2 * TimeSource.Epsilon();
		
		// Only Sample(u).Y is used for horizontal lines and Sample(u).X for vertical ones, with u
		// in [0,1].
		PointSegment boundingBox = new PointSegment(new Vector32(MinX, MinY, ZLevel), new Vector32(MaxX, MaxY, ZLevel));
		ModelBase surface = new SegmentSource(boundingBox);
		
		// The u=0 line is stored up front; the u=1 line enters the list only as the upper line of
		// the last accepted interval, which keeps the list ordered by u.
		Task t1 = Task.Run(() =>
		{
			UpperSegments.Clear();
			Vector32 firstStart = new Vector32(MinX, surface.Sample(0).Y, ZLevel);
			Vector32 firstEnd = new Vector32(MaxX, surface.Sample(0).Y, ZLevel);
			Vector32 lastStart = new Vector32(MinX, surface.Sample(1).Y, ZLevel);
			Vector32 lastEnd = new Vector32(MaxX, surface.Sample(1).Y, ZLevel);
			SegmentChain first = new SegmentChain(firstStart, firstEnd);
			SegmentChain last = new SegmentChain(lastStart, lastEnd);
			curveSamples[0].ScanRegion(first);
			curveSamples[0].ScanRegion(last);
			UpperSegments.Add(first);
			SubdivideUpper(surface, 0, 1, new SegmentChain(first), new SegmentChain(last), points);
		});
		Task t2 = Task.Run(() =>
		{
			LowerSegments.Clear();
			Vector32 firstStart = new Vector32(surface.Sample(0).X, MinY, ZLevel);
			Vector32 firstEnd = new Vector32(surface.Sample(0).X, MaxY, ZLevel);
			Vector32 lastStart = new Vector32(surface.Sample(1).X, MinY, ZLevel);
			Vector32 lastEnd = new Vector32(surface.Sample(1).X, MaxY, ZLevel);
			SegmentChain first = new SegmentChain(firstStart, firstEnd);
			SegmentChain last = new SegmentChain(lastStart, lastEnd);
			curveSamples[1].ScanRegion(first);
			curveSamples[1].ScanRegion(last);
			LowerSegments.Add(first);
			SubdivideLower(surface, 0, 1, new SegmentChain(first), new SegmentChain(last), points);
		});
		// Both lists must be complete before BuildLines reads them; an exception from either task
		// surfaces here as an AggregateException.
		Task.WaitAll(new Task[] { t1, t2 });
	}

	/// <summary>
	/// plane0 and plane1 are the traced lines at u0 and u1; the lower half is always visited first,
	/// so lines are appended in increasing u.
	/// </summary>
	protected void SubdivideUpper(ModelBase surface, double u0, double u1, SegmentChain plane0, SegmentChain plane1, Point3D[] points)
	{
		SegmentChain plane;
		double uM = u0 + (u1 - u0) / 2;
		double y = surface.Sample(uM).Y;

		Vector32 ptBot = new Vector32(MinX, y, ZLevel);
		Vector32 ptTop = new Vector32(MaxX, y, ZLevel);

		plane = new SegmentChain(ptBot, ptTop);
		((Polyline)curveSamples[0]).Trace(plane, points);

		double dist = Math.Abs(plane0.Start.Y - plane1.Start.Y);
		if (dist > chordLengthParameter)
		{
			SubdivideUpper(surface, u0, uM, new SegmentChain(plane0), new SegmentChain(plane), points);
			SubdivideUpper(surface, uM, u1, new SegmentChain(plane), new SegmentChain(plane1), points);
		}
		else
		{
			// Within chord length an interval is kept only if flat; a non-flat one splits again
			// while its gap exceeds MinStep and otherwise ends without adding its line.
			if (!IsFlatPatch(new SegmentChain(plane0), new SegmentChain(plane), new SegmentChain(plane1)))
			{
				if (dist > MinStep)
				{
					SubdivideUpper(surface, u0, uM, new SegmentChain(plane0), new SegmentChain(plane), points);
					SubdivideUpper(surface, uM, u1, new SegmentChain(plane), new SegmentChain(plane1), points);
				}
			}
			else
				UpperSegments.Add(plane1);
		}
	}

	protected void SubdivideLower(ModelBase surface, double v0, double v1, SegmentChain plane0, SegmentChain plane1, Point3D[] points)
	{
		SegmentChain plane;
		double vM = v0 + (v1 - v0) / 2;
		double x = surface.Sample(vM).X;

		Vector32 ptBot = new Vector32(x, MinY, ZLevel);
		Vector32 ptTop = new Vector32(x, MaxY, ZLevel);

		plane = new SegmentChain(ptBot, ptTop);
		((Polyline)curveSamples[1]).Trace(plane, points);

		double dist = Math.Abs(plane0.Start.X - plane1.Start.X);
		if (dist > chordLengthParameter)
		{
			SubdivideLower(surface, v0, vM, new SegmentChain(plane0), new SegmentChain(plane), points);
			SubdivideLower(surface, vM, v1, new SegmentChain(plane), new SegmentChain(plane1), points);
		}
		else
		{
			if (!IsFlatPatch(new SegmentChain(plane0), new SegmentChain(plane), new SegmentChain(plane1)))
			{
				if (dist > MinStep)
				{
					SubdivideLower(surface, v0, vM, new SegmentChain(plane0), new SegmentChain(plane), points);
					SubdivideLower(surface, vM, v1, new SegmentChain(plane), new SegmentChain(plane1), points);
				}
			}
			else
				LowerSegments.Add(plane1);
		}
	}

	/// <summary>
	/// Flat only when all three lines have the same piece count and, at each index, both start
	/// points and both end points pass the three-point test; lines with no pieces count as flat.
	/// </summary>
	protected bool IsFlatPatch(SegmentChain plane0, SegmentChain plane, SegmentChain plane1)
	{
		if (plane0.GetPieceCount() != plane1.GetPieceCount())
			return false;

		if (plane0.GetPieceCount() != plane.GetPieceCount())
			return false;

		if (plane.GetPieceCount() != plane1.GetPieceCount())
			return false;

		if (!plane0.IsEmpty())
		{
			for (int i = 0; i < plane0.GetPieceCount(); i++)
			{
				if (!IsFlatPatch(plane0.GetPieceStartPoint(i), plane.GetPieceStartPoint(i), plane1.GetPieceStartPoint(i)))
					return false;

				if (!IsFlatPatch(plane0.GetPieceEndPoint(i), plane.GetPieceEndPoint(i), plane1.GetPieceEndPoint(i)))
					return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Dot of the unit directions p1→p2 and p2→p3 is the cosine of the bend: 1 for straight
	/// continuation, 0 for a right angle.
	/// </summary>
	protected bool IsFlatPatch(Vector32 p1, Vector32 p2, Vector32 p3)
	{
		Vector32 v1 = p2 - p1;
		Vector32 v2 = p3 - p2;

		v1.Unitize();
		v2.Unitize();

		double dot = v1.Dot(v2);

		return dot > FlatnessLimit;
	}
}
