/*
 * Builds an entity that owns a point, a multi-segment entity and rows of entries, and serializes
 * the row layout as (index, flag) pairs. Prepare hands out consecutive indices in a fixed order:
 * first the point, then the segments, then each row's entries followed by a FlagTable. It records
 * each table's index in Offsets and sets Flags to true. WriteFields writes those pairs and
 * DecodeTable parses them back, so the two must agree on the field layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class IndexedGroup2 : EntityBase
{
	public int[] Offsets;
	public bool[] Flags;
	private Point3DEntity point;
	private MultiSegmentEntity segments;
	private RowEntity[][] rows;

	/// <summary>
	/// Leaves point, segments and rows unset. Offsets and Flags are then filled by DecodeTable.
	/// </summary>
	public IndexedGroup2(int id, int parentId, int offset, int length, bool enabled, bool visible, int kind)
		: base(id, parentId, offset, length, enabled, visible, kind)
	{
	}

	public IndexedGroup2(Point3DEntity point, MultiSegmentEntity segments, RowEntity[][] rows, bool enabled, string name, Color color)
		: base(StringResolver.Lookup(965893867), enabled, name, color)
	{
		this.point = point;
		this.segments = segments;
		this.rows = rows;
		TypeId = 186;
		TypeName = StringResolver.Lookup(966093210);
	}

	public override void Prepare(ref int index, string scope)
	{
		base.Prepare(ref index, scope);

		// The index is read before AssignIndex advances it, so pointIndex is the point's own
		// index, and the segments are linked to it.
		int pointIndex = index;
		point.AssignIndex(ref index);
		point.SetTag(StringResolver.Lookup(965886562));
		Children.Add(point);

		segments.SetSegmentValue(pointIndex);
		segments.Prepare(ref index, scope);
		// The segments prepare their own children first and only then take an index. That index
		// becomes the parent of every row entry.
		int segmentsIndex = index;
		segments.AssignIndex(ref index);
		segments.SetTag(StringResolver.Lookup(965886562));
		Children.Add(segments);

		Offsets = new int[rows.Length];
		Flags = new bool[rows.Length];

		for (int i = 0; i < rows.Length; i++)
		{
			Offsets[i] = AddRow(rows[i], ref index, segmentsIndex);
			Flags[i] = true;
		}
	}

	/// <summary>
	/// Returns the index given to the row's FlagTable, which comes after all of the row's entries.
	/// </summary>
	private int AddRow(RowEntity[] row, ref int index, int parentIndex)
	{
		int count = row.Length;
		int[] indices = new int[count];
		bool[] enabled = new bool[count];

		for (int i = 0; i < count; i++)
		{
			RowEntity entry = row[i];
			entry.ParentIndex = parentIndex;
			enabled[i] = entry.Enabled;
			entry.Prepare(ref index, Scope);
			// Captured after the entry's Prepare and before its AssignIndex, so it is the index
			// the entry itself takes.
			indices[i] = index;
			entry.AssignIndex(ref index);
			entry.SetTag(StringResolver.Lookup(965886562));
			Children.Add(entry);
		}

		// The table pairs each entry's index with the enabled state read before Prepare ran.
		FlagTable table = new FlagTable(indices, enabled, Scope);
		int tableIndex = index;
		table.AssignIndex(ref index);
		table.SetTag(StringResolver.Lookup(965886562));
		Children.Add(table);
		return tableIndex;
	}

	public override void WriteFields(Dictionary<string, int> map)
	{
		base.WriteFields(map);

		// Offsets must hold at least one element. With Offsets {10, 20, 30} and all flags true,
		// the writes are 10 ',' 1 ',' 2 ',' 20 ',' 1 ',' 30 ',' 1 ';'. With one row they are 10
		// ',' 1 ',' 0 ';'.
		WriteValue(Offsets[0], ',');
		WriteValue(Convert.ToByte(Flags[0]), ',');
		WriteValue(Offsets.Length - 1, Offsets.Length > 1 ? ',' : ';');

		int count = Offsets.Length;
		for (int i = 1; i < count - 1; i++)
		{
			WriteValue(Offsets[i], ',');
			WriteValue(Convert.ToByte(Flags[i]), ',');
		}

		if (count > 1)
		{
			WriteValue(Offsets[count - 1], ',');
			WriteValue(Convert.ToByte(Flags[count - 1]), ';');
		}
	}

	public override void DecodeTable(string text, List<EntityBase> entities)
	{
		// Field 0 is skipped. Fields 1 to 3 are the first offset, the first flag and the count of
		// further pairs, and pairs start at field 4.
		string[] fields = EntityBase.SplitFields(text);
		int firstOffset = StringUtility.ParseCount(fields[1]);
		bool firstFlag = StringUtility.ParseCount(fields[2]) == 1;
		int count = StringUtility.ParseCount(fields[3]);

		// The count excludes the first pair, so the arrays get one extra slot. This matches
		// WriteFields, which writes Offsets.Length - 1.
		Offsets = new int[count + 1];
		Flags = new bool[count + 1];
		Offsets[0] = firstOffset;
		Flags[0] = firstFlag;

		for (int i = 0; i < count; i++)
		{
			Offsets[i + 1] = StringUtility.ParseCount(fields[4 + i * 2]);
			Flags[i + 1] = StringUtility.ParseCount(fields[5 + i * 2]) == 1;
		}
	}
}
