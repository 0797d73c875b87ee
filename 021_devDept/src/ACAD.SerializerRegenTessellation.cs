/*
 * Holds two serialized record types. The first is a point-list entity whose points are written as
 * comma-separated X, Y, Z fields ending in a semicolon, and read back from the same field layout.
 * The second is a group of references to other elements. Each ResolveState call moves the group
 * one state forward: first it parses child ids from its definition text, then it looks each id up
 * among elements.
 */
using System.Collections;
using System.Collections.Generic;
using devDept.Geometry;

/// <summary>
/// An entity defined by a list of points.
/// </summary>
internal sealed class Point3DEntity : EntityBase
{
	/// <summary>
	/// Must hold at least one point before WriteData runs, because WriteData reads the last element
	/// directly.
	/// </summary>
	public Point3D[] Points;

	public Point3DEntity(Point3D[] points, string layerName)
		: base(StringResolver.Lookup(966157161), false, layerName, System.Drawing.Color.Black)
	{
		Points = points;

		colorIndex = 502;
		colorMethod = StringResolver.Lookup(966189177);
		byLayerThickness = 1;
	}

	/// <summary>
	/// Used when loading: Points stays null until ReadData fills it.
	/// </summary>
	public Point3DEntity(int handle, int ownerHandle)
		: base(handle, 0, 0, 0, true, false, ownerHandle)
	{
	}

	public override void WriteData(Dictionary<string, int> layerIndexes)
	{
		base.WriteData(layerIndexes);

		// After the base fields come the count and then three coordinates per point; two points
		// give the count plus six values, and the final Z ends with ';' instead of ','.
		int count = Points.Length;
		WriteInt(count, ',');
		int i;
		Point3D pt;
		for (i = 0; i < count - 1; i++)
		{
			pt = Points[i];
			WriteDouble(pt.X, ',');
			WriteDouble(pt.Y, ',');
			WriteDouble(pt.Z, ',');
		}

		pt = Points[count - 1];
		WriteDouble(pt.X, ',');
		WriteDouble(pt.Y, ',');
		WriteDouble(pt.Z, ';');
	}

	public override void ReadData(string line, List<EntityBase> entities)
	{
		string[] substrings = EntityBase.SplitFields(line);
		// Field 1 holds the count, and point i takes fields 2+3i to 4+3i; a count of 2 reads
		// fields 2 to 7.
		int count = StringUtility.ParseCount(substrings[1]);

		Points = new Point3D[count];
		for (int i = 0; i < count; i++)
			Points[i] = new Point3D(
				Utility.DoubleParse(substrings[2 + i * 3]),
				Utility.DoubleParse(substrings[3 + i * 3]),
				Utility.DoubleParse(substrings[4 + i * 3])
			);
	}
}

/// <summary>
/// A group of elements referenced by their ids.
/// </summary>
internal sealed class EntityGroup : Element2
{
	private List<int> childIds;
	public List<Element2> Children;

	public EntityGroup(int handle, string name, string text, Hashtable attributes)
		: base(handle, name, text, attributes)
	{
		// Runs one ResolveState step, which from Unparsed only parses the ids; a later call looks
		// up the children.
		childIds = null;
		ResolveState();
	}

	public EntityGroup(List<Element2> children)
	{
		// Copies into a new list, so later changes to the caller's list do not reach the group.
		Children = new List<Element2>();
		foreach (Element2 child in children)
		{
			Children.Add(child);
		}
	}

	internal void GetChildren(ref List<Element2> children)
	{
		// Hands back the group's own list, not a copy.
		children = Children;
	}

	internal override void ResolveState()
	{
		isResolved = false;

		switch (state)
		{
			case ParseState.Unparsed:
				{
					string data = definition;
					int start = data.IndexOf(StringResolver.Lookup(966134208));
					int end = data.IndexOf(StringResolver.Lookup(966134232));
					childIds = new List<int>();
					// Only the text between the two delimiters is split. Each item is trimmed and
					// its first character dropped, so one prefix character followed by 12 gives id
					// 12; unparsable items give -1.
					string list = data.Substring(start + 1, end - start - 1);
					string item = string.Empty;
					int id;
					while (list.Length > 0)
					{
						ValueTextHelper.SplitTopLevelComma(ref list, ref item);
						item = item.Trim();
						item = item.Remove(0, 1);
						childIds.Add(int.TryParse(item, out id) ? id : -1);
					}
					isResolved = false;
					state = ParseState.Parsed;
					break;
				}
			case ParseState.Parsed:
				{
					Children = new List<Element2>();
					for (int i = 0; i < childIds.Count; i++)
					{
						Element2 child = FindElement(childIds[i], elements);
						Children.Add(child);
					}
					// With no children the state stays Parsed, so the lookup runs again on the
					// next call.
					if (Children.Count > 0)
					{
						isResolved = true;
						state = ParseState.Resolved;
					}
					break;
				}
			case ParseState.Resolved:
				isResolved = true;
				break;
		}
	}
}
