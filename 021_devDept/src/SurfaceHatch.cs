/*
 * Hatch profile that adds a pattern name, offsets, angle and scale to ProfileBase. BuildChildren
 * reserves a handle, builds a normalised HatchPattern from the boundary points (which also sets
 * Scale) and adds it as a child. WriteParameters writes the pattern's index looked up by name,
 * three zeros and Scale. Parse reads the same values back from text. WriteOutput writes one record
 * that refers to the handle of one of the children.
 */
using System;
using System.Drawing;
using devDept.Geometry;

internal sealed class SurfaceHatch : ProfileBase
{
	public int PatternIndex;

	private string patternName;

	public double OffsetX;

	public double OffsetY;

	public double Angle;

	public double Scale;

	private double[,] points;

	public SurfaceHatch(string name, double[,] boundaryPoints, bool closed, string layer, Color color)
		: base(boundaryPoints, closed, layer, color)
	{
		OffsetX = 0.0;
		OffsetY = 0.0;
		Angle = 0.0;
		Scale = 1.0;
		points = boundaryPoints;
		patternName = name;
		TypeCode = 408;
		TypeName = StringResolver.Lookup(965893679);
	}

	public SurfaceHatch(int id, int index, int offset, int count, bool isVisible, bool isClosed, int colorIndex)
		: base(id, index, offset, count, isVisible, isClosed, colorIndex)
	{
	}

	public override void BuildChildren(ref int handle, string layer)
	{
		ReserveHandle(ref handle);
		// Normalize reports the scale it applied through Scale, which WriteParameters writes
		// later.
		HatchPattern pattern = new HatchPattern(points, layer).Normalize(out Scale);
		pattern.BuildChildren(ref handle, layer);
		Handle = handle;
		pattern.AssignHandle(ref handle);
		Children.Add(pattern);
	}

	public override void WriteParameters(System.Collections.Generic.Dictionary<string, int> indices)
	{
		base.WriteParameters(indices);
		// A pattern name missing from indices makes the dictionary lookup throw
		// KeyNotFoundException.
		WriteInt(indices[patternName], ',');
		// Offsets and angle are written as zero whatever the fields hold.
		WriteDouble(0.0, ',');
		WriteDouble(0.0, ',');
		WriteDouble(0.0, ',');
		WriteDouble(Scale, ';');
	}

	public override void Parse(string text, System.Collections.Generic.List<EntityBase> entities)
	{
		string[] fields = EntityBase.SplitFields(text);
		// Field 0 is skipped. The pattern index comes from field 1, the offsets and angle from
		// fields 2 to 4, and Scale falls back to 1.0 when only five fields are present.
		PatternIndex = StringUtility.ParseCount(fields[1]);
		OffsetX = Utility.DoubleParse(fields[2]);
		OffsetY = Utility.DoubleParse(fields[3]);
		Angle = Utility.DoubleParse(fields[4]);
		Scale = fields.Length > 5 ? Utility.DoubleParse(fields[5]) : 1.0;
	}

	public override void WriteOutput(System.IO.TextWriter writer, ref int lineNumber)
	{
		int childHandle = 0;
		if (Owner != null)
		{
			// With an outer loop the second child's handle is written, otherwise the first.
			// Without an owner the handle stays 0.
			if (HasOuterLoop)
			{
				childHandle = Children[1].GetHandle();
			}
			else
			{
				childHandle = Children[0].GetHandle();
			}
		}
		WriteRecord(writer, RecordName, 0, 0, 0, childHandle, 0, lineNumber, 0, 0);
		lineNumber = lineNumber + 2;
	}
}
