/*
 * Defines two small model types. IndexedEntry is a bookmark node that wraps a BoundItem and caches
 * that item's index when it is constructed. SegmentEntity is a straight segment element with start
 * and end points, which it writes as six delimited coordinates and reads back from split fields 1
 * to 6.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class IndexedEntry : BookmarkNode
{
	private readonly int index;
	private readonly BoundItem source;

	public IndexedEntry(string name, int position, BoundItem source, IReadOnlyList<BookmarkNode> children)
		: base(name, position, children)
	{
		// A null source is rejected, and its index is read only once here, so later changes in the
		// source are not reflected by GetIndex.
		this.source = source ?? throw new ArgumentNullException(StringTable.Get(-909068477));
		index = source.GetIndex();
	}

	public int GetIndex()
	{
		return index;
	}

	public BoundItem GetSource()
	{
		return source;
	}

	public override string ToString()
	{
		return string.Format(StringTable.Get(-909068362), GetIndex(), GetLevel(), GetName());
	}
}

internal sealed class SegmentEntity : ElementBase2
{
	public Point3D Start;
	public Point3D End;

	public SegmentEntity(Point3D start, Point3D end, bool visible, string layerName, Color color, bool locked)
		: base(StringTable.Get(-908933875), visible, layerName, color)
	{
		Start = start;
		End = end;
		EntityType = 110;
		EntityLabel = StringTable.Get(-909053325);
	}

	/// <summary>
	/// Leaves Start and End at their defaults until ReadParameters fills them.
	/// </summary>
	public SegmentEntity(int id, int layer, int style, int color, bool visible, bool selected, int flags)
		: base(id, layer, style, color, visible, selected, flags)
	{
	}

	public Point3D GetStart()
	{
		return Start;
	}

	public Point3D GetEnd()
	{
		return End;
	}

	/// <summary>
	/// The base fields are written first, followed by the start X, Y, Z and the end X, Y, Z. Commas
	/// separate the values and ';' ends the record.
	/// </summary>
	public override void WriteParameters(Dictionary<string, int> table)
	{
		base.WriteParameters(table);
		WriteValue(Start.X, ',');
		WriteValue(Start.Y, ',');
		WriteValue(Start.Z, ',');
		WriteValue(End.X, ',');
		WriteValue(End.Y, ',');
		WriteValue(End.Z, ';');
	}

	/// <summary>
	/// Field 0 is not read here. Fields 1 to 3 form Start and fields 4 to 6 form End, so a text
	/// with fewer than seven fields throws IndexOutOfRangeException.
	/// </summary>
	public override void ReadParameters(string text, List<ElementBase2> elements)
	{
		string[] fields = ElementBase2.SplitFields(text);
		Start = new Point3D(devDept.Geometry.Utility.DoubleParse(fields[1]), devDept.Geometry.Utility.DoubleParse(fields[2]), devDept.Geometry.Utility.DoubleParse(fields[3]));
		End = new Point3D(devDept.Geometry.Utility.DoubleParse(fields[4]), devDept.Geometry.Utility.DoubleParse(fields[5]), devDept.Geometry.Utility.DoubleParse(fields[6]));
	}
}
