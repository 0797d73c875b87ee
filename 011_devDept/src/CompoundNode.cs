/*
 * Builds a compound entity from several items, each followed by a generated ChildElement, and
 * stores the children's numbers for output. Prepare numbers items and children in sequence.
 * WriteFlagEntry writes those numbers as one comma-separated record ended by a semicolon, and
 * ProcessChildren parses the same field order back from a line.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal sealed class CompoundNode : Entity2
{
	public int itemId;

	public int[] childIndices;

	public bool IsClosed;

	private int childCount;

	public int offset2;

	private Entity2[] items;

	public CompoundNode(int itemId, Entity2[] items, bool outerCurve, string stepFile, Color entityColor)
		: base(StringResources.GetString(923234295), outerCurve, stepFile, entityColor)
	{
		this.itemId = itemId;
		this.items = items;
		// The first child's number goes to offset2, so only the remaining items need slots here.
		// An empty items array makes this size negative and throws.
		childIndices = new int[items.Length - 1];
		isFlagged = 0x90;
		label = StringResources.GetString(923233078);
	}

	public CompoundNode(int itemId, int itemType, int row, int numSubItems, bool isOuterBound, bool includeInSTL, int layerIndex)
		: base(itemId, itemType, row, numSubItems, isOuterBound, includeInSTL, layerIndex)
	{
	}

	public override void WriteFlagEntry(Dictionary<string, int> entries)
	{
		base.WriteFlagEntry(entries);
		AppendNumber(itemId, ',');
		// Always written as 1, which ProcessChildren reads back as IsClosed being true.
		AppendNumber(1, ',');
		AppendNumber(childIndices.Length, ',');
		// With no child indices, offset2 is the last field and closes the record with ';'.
		if (childIndices.Length != 0)
		{
			AppendNumber(offset2, ',');
		}
		else
		{
			AppendNumber(offset2, ';');
		}
		// Every index but the last is followed by ','; indices {12, 15} end the record as
		// ",12,15;".
		int num = childIndices.Length - 1;
		if (childIndices.Length > 1)
		{
			for (int i = 0; i < childIndices.Length - 1; i++)
			{
				AppendNumber(childIndices[i], ',');
			}
			AppendNumber(childIndices[num], ';');
		}
		else if (childIndices.Length == 1)
		{
			AppendNumber(childIndices[num], ';');
		}
	}

	public override void Prepare(ref int number, string fileName)
	{
		base.Prepare(ref number, fileName);
		Entity2 item = items[0];
		item.Prepare(ref number, fileName);
		// Read before AssignNumber, so the ChildElement created below refers to the counter value
		// at which this item is numbered.
		int itemNumber = number;
		item.AssignNumber(ref number);
		item.SetName(StringResources.GetString(923229361));
		children.Add(item);
		Entity2 child = new ChildElement(itemId, 0, itemNumber, fileName);
		child.Prepare(ref number, fileName);
		// offset2 here, like childIndices in the loop, keeps the counter value just before each
		// ChildElement is numbered.
		offset2 = number;
		child.AssignNumber(ref number);
		child.SetName(StringResources.GetString(923229361));
		children.Add(child);
		for (int i = 1; i < items.Length; i++)
		{
			Entity2 next = items[i];
			next.Prepare(ref number, fileName);
			int nextNumber = number;
			next.AssignNumber(ref number);
			next.SetName(StringResources.GetString(923229361));
			children.Add(next);
			Entity2 nextChild = new ChildElement(itemId, 0, nextNumber, fileName);
			nextChild.Prepare(ref number, fileName);
			childIndices[i - 1] = number;
			nextChild.AssignNumber(ref number);
			nextChild.SetName(StringResources.GetString(923229361));
			children.Add(nextChild);
		}
	}

	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		string[] array = Entity2.SplitFields(line);
		// Fields 1 to 4 are fixed and child indices start at field 5, matching the order
		// WriteFlagEntry writes. Each number read is passed to MarkHalfway.
		itemId = StringCodec.ParseLengthPrefix(array[1]);
		MarkHalfway(itemId, entities);
		IsClosed = StringCodec.ParseLengthPrefix(array[2]) == 1;
		childCount = StringCodec.ParseLengthPrefix(array[3]);
		offset2 = StringCodec.ParseLengthPrefix(array[4]);
		MarkHalfway(offset2, entities);
		childIndices = new int[childCount];
		if (childCount > 0)
		{
			for (int i = 0; i < childIndices.Length; i++)
			{
				childIndices[i] = StringCodec.ParseLengthPrefix(array[5 + i]);
				MarkHalfway(childIndices[i], entities);
			}
		}
	}
}
