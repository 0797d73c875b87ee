/*
 * A polygon entity made of segments, each with a start, a level, an end and a reversed flag.
 * WriteValues emits a segment count followed by five fields per segment. ReadValues parses that
 * layout back, checks each count against the number of values left, and resolves any handle
 * references it finds against the entity list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class PolygonRecord : Element4
{
	#region MEMBERS
	public PolygonSegment[] segments;
	internal bool closed;
	#endregion

	public PolygonRecord(PolygonSegment[] segments, bool closed, string layer) : base(StringLookup.GetString(1159777672), false, layer, Color.Black)
	{
		this.segments = segments;
		this.closed = closed;
		typeCode = 508;
		typeString = StringLookup.GetString(1159802572);
	}

	/// <summary>
	/// Here segments stays null until ReadValues fills it.
	/// </summary>
	public PolygonRecord(int handle, int erasable) : base(handle, 0, 0, 0, true, false, erasable) 
	{
	}

	internal void SetLevel(int level)
	{
		for (int i = 0; i < segments.Length; ++i)
			segments[i].level = level;
	}

	#region PERSISTENCE
	public override void WriteValues(Dictionary<string, int> layersDict)
	{
		base.WriteValues(layersDict);

		// Needs at least one segment: with none, the index nSegments - 1 below is -1 and throws.
		int nSegments = segments.Length;
		WriteField(nSegments, ',');
		PolygonSegment segment;
		for (int i = 0; i < nSegments - 1; ++i)
		{
			segment = segments[i];

			WriteField(segment.start, ',');
			WriteField(segment.level, ',');
			WriteField(segment.end, ',');
			WriteField(segment.reversed, ',');
			// A zero reference count ends each segment, so ReadValues reads no handle pairs for
			// it.
			WriteField(0, ',');
		}
		
		segment = segments[nSegments - 1];

		WriteField(segment.start, ',');
		WriteField(segment.level, ',');
		WriteField(segment.end, ',');
		WriteField(segment.reversed, ',');
		WriteField(0, ';');
	}

	public override void ReadValues(string ddll, List<Element4> entityList)
	{
		string[] values = GetValues(ddll);

		if (values.Length < 2)
			throw new FormatException();

		int nSegments = TextCodec.ParseLengthValue(values[1]);
		// Each segment needs at least five values after the first two. For example, 12 values
		// allow at most (12 - 2) / 5 = 2 segments.
		if (nSegments < 0 || nSegments > (values.Length - 2) / 5)
			throw new FormatException();

		segments = new PolygonSegment[nSegments];

		int n = 2;
		for (int i = 0; i < nSegments; ++i)
		{
			if (values.Length - n < 5)
				throw new FormatException();

			// Fields come in the order WriteValues writes them: start, level, end (stored minus
			// one) and the reversed flag, which is true only for 1.
			PolygonSegment segment = new PolygonSegment(TextCodec.ParseLengthValue(values[n++]), TextCodec.ParseLengthValue(values[n++]),
				TextCodec.ParseLengthValue(values[n++]) - 1, TextCodec.ParseLengthValue(values[n++]) == 1);

			// Each reference takes two values, and only the second, a handle, is used. A zero or
			// negative count reads none.
			int nReferences = TextCodec.ParseLengthValue(values[n++]);
			if (nReferences > (values.Length - n) / 2)
				throw new FormatException();

			if (nReferences > 0)
			{
				for (int j = 0; j < nReferences; ++j)
				{
					TextCodec.ParseLengthValue(values[n++]);
					int handle = TextCodec.ParseLengthValue(values[n++]);
					ResolveReference(handle, entityList);
				}
			}

			segments[i] = segment;
		}
	}

	#endregion
}
