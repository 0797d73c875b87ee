/*
 * Entity record that groups other entities by index. On output, Prepare numbers each child and
 * keeps those numbers, and WriteFlagEntry writes them out. On input, ProcessChildren reads the
 * indices back from a comma-separated record, and CreateEntity joins the curves they refer to.
 * ElementIndices stays null until Prepare or ProcessChildren fills it.
 */
using System.Collections.Generic;
using System.Drawing;

internal sealed class IndexedEntity : Entity2
{
	public int[] ElementIndices;

	private Entity2[] entities;

	public IndexedEntity(Entity2[] entities, bool isPhantom, string layerName, Color color, bool visibility)
		: base(StringResources.GetString(923234295), isPhantom, layerName, color)
	{
		this.entities = entities;
		isFlagged = 102;
		label = StringResources.GetString(923234250);
	}

	public IndexedEntity(int quick, int slow, int lod, int vtx, bool lit, bool normals, int id)
		: base(quick, slow, lod, vtx, lit, normals, id)
	{
	}

	public int[] GetElementIndices()
	{
		return ElementIndices;
	}

	public override void ProcessChildren(string data, List<Entity2> list)
	{
		// Field 1 of the record holds the count and fields 2 onward hold the indices, so a record
		// such as "x,2,5,9;" yields two indices, parsed from 5 and 9. The trailing ';' is trimmed
		// before the split.
		string[] array = data.TrimEnd(';').Split(',');
		int count = StringCodec.ParseLengthPrefix(array[1]);
		ElementIndices = new int[count];
		for (int i = 0; i < count; i++)
		{
			ElementIndices[i] = StringCodec.ParseLengthPrefix(array[2 + i]);
			MarkHalfway(ElementIndices[i], list);
		}
	}

	public override void WriteFlagEntry(Dictionary<string, int> map)
	{
		base.WriteFlagEntry(map);
		// An empty index array ends the record right after its count.
		if (ElementIndices.Length == 0)
		{
			AppendNumber(entities.Length, ';');
			return;
		}
		// The count written is entities.Length, which equals ElementIndices.Length after Prepare
		// has run.
		AppendNumber(entities.Length, ',');
		for (int i = 0; i < ElementIndices.Length - 1; i++)
		{
			AppendNumber(ElementIndices[i], ',');
		}
		AppendNumber(ElementIndices[ElementIndices.Length - 1], ';');
	}

	public override void Prepare(ref int number, string name)
	{
		base.Prepare(ref number, name);
		// Each child is prepared first, and its recorded index is the value number holds just
		// before AssignNumber is called for that child.
		ElementIndices = new int[entities.Length];
		for (int i = 0; i < entities.Length; i++)
		{
			Entity2 entity = entities[i];
			entity.Prepare(ref number, name);
			ElementIndices[i] = number;
			entity.AssignNumber(ref number);
			entity.SetName(StringResources.GetString(923229361));
			children.Add(entity);
		}
	}

	/// <summary>
	/// The composite curve of the curves the record lists; the members that make no curve are left out.
	/// </summary>
	public override devDept.Eyeshot.Entities.Entity CreateEntity(List<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, bool simplify)
	{
		List<devDept.Eyeshot.Entities.ICurve> curves = new List<devDept.Eyeshot.Entities.ICurve>();
		foreach (int index in ElementIndices ?? new int[0])
		{
			// The list position is index / 2, and any index whose half lies past the end of the
			// list is skipped.
			if (index / 2 >= entities.Count)
				continue;
			if (entities[index / 2].CreateEntity(entities, blocks, simplify) is devDept.Eyeshot.Entities.ICurve curve)
				curves.Add(curve);
		}
		if (curves.Count == 0)
			return null;
		return Placed(new devDept.Eyeshot.Entities.CompositeCurve(curves), entities);
	}
}
