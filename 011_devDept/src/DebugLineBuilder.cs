/*
 * Adds red debug lines for an edge hit test. A translucent line with alpha 50 covers the whole
 * span from Start to End. Each piece the base class records then gets a solid line of weight 2,
 * with the piece's Min and Max mapped to points by PointAt.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class DebugLineBuilder : EdgeHitTester
{
	public DebugLineBuilder(Vector32 start, Vector32 end, Segment2D segment = null)
		: base(start, end, segment)
	{
		// The two-point form accepts only spans whose ends have equal Y, and throws otherwise.
		if (start.Y != end.Y)
		{
			throw new Exception(StringResources.GetString(923209434));
		}
	}

	public DebugLineBuilder(SegmentChain chain)
		: base(chain)
	{
	}

	public void AddDebugLines(IList<Entity> entities, double size)
	{
		Line item = new Line(Start.X, Start.Y, End.X, End.Y)
		{
			ColorMethod = colorMethodType.byEntity,
			Color = Color.FromArgb(50, Color.Red)
		};
		entities.Add(item);
		foreach (Edge2 piece in Pieces)
		{
			Vector32 from = PointAt(piece.Min);
			Vector32 to = PointAt(piece.Max);
			Line line = new Line(from.X, from.Y, from.Z, to.X, to.Y, to.Z)
			{
				LineWeightMethod = colorMethodType.byEntity,
				LineWeight = 2f,
				ColorMethod = colorMethodType.byEntity,
				Color = Color.Red
			};
			entities.Add(line);
		}
	}
}
