/*
 * A grouping element that owns child Element4 objects and keeps their indices in ChildIndices.
 * Link fills ChildIndices from a comma-separated text record and registers each index through
 * AddLink. ReadChildren instead takes the indices from reading offsets, and WriteChildren writes a
 * count followed by the indices. Only the first constructor sets children, which WriteChildren and
 * ReadChildren both read.
 */
using System.Collections.Generic;
using System.Drawing;

internal sealed class SectionGroup : Element4
{
	public int[] ChildIndices;

	private Element4[] children;

	public SectionGroup(Element4[] children, bool visible, string name, Color color, bool closed)
		: base(StringLookup.GetString(1159777672), visible, name, color)
	{
		this.children = children;
		base.TypeCode = 102;
		base.TypeName = StringLookup.GetString(1159819441);
	}

	public SectionGroup(int id, int layer, int colorIndex, int lineType, bool visible, bool locked, int flags)
		: base(id, layer, colorIndex, lineType, visible, locked, flags)
	{
	}

	public int[] GetChildIndices()
	{
		return ChildIndices;
	}

	public override void Link(string text, List<Element4> elements)
	{
		// Trailing semicolons are trimmed and the record is split on commas; parts[0] is skipped,
		// parts[1] supplies the count, and the next count parts supply the indices. A count larger
		// than the listed parts makes the lookup fail.
		string[] parts = text.TrimEnd(';').Split(',');
		int count = TextCodec.ParseLengthValue(parts[1]);
		ChildIndices = new int[count];
		for (int i = 0; i < count; i++)
		{
			ChildIndices[i] = TextCodec.ParseLengthValue(parts[2 + i]);
			AddLink(ChildIndices[i], elements);
		}
	}

	public override void WriteChildren(Dictionary<string, int> handles)
	{
		base.WriteChildren(handles);
		// ChildIndices must already be filled by Link or ReadChildren.
		if (ChildIndices.Length == 0)
		{
			WriteValue(children.Length, ';');
			return;
		}
		WriteValue(children.Length, ',');
		// Every index but the last ends with a comma and the last ends with a semicolon; an
		// empty group ends right after its count.
		for (int i = 0; i < ChildIndices.Length - 1; i++)
		{
			WriteValue(ChildIndices[i], ',');
		}
		WriteValue(ChildIndices[ChildIndices.Length - 1], ';');
	}

	public override void ReadChildren(ref int offset, string text)
	{
		base.ReadChildren(ref offset, text);
		ChildIndices = new int[children.Length];
		for (int i = 0; i < children.Length; i++)
		{
			Element4 child = children[i];
			child.ReadChildren(ref offset, text);
			// Each index is the offset reached after the child read its own children and before it
			// advanced past itself.
			ChildIndices[i] = offset;
			child.Advance(ref offset);
			child.SetTag(StringLookup.GetString(1159797321));
			Items.Add(child);
		}
	}
}
