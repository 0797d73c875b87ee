/*
 * Represents an IGES boundary entity, type 141, which pairs each model-space curve with a
 * parameter-space curve on the surface identified by dependentId. One constructor builds it for
 * export from matching curve arrays. The other is used on import, where ReadParameterData fills
 * the type, preference, pointers, flags and referenced indices from the parameter text. For
 * export, CreateChildren must run before BuildParameterString, because BuildParameterString reads
 * the curves back from children by position.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Iges;

internal sealed class BoundaryEntity : Entity
{
	public int dependentId;

	private int curveType;

	private int preference;

	private Entity[] parameterCurves;

	private Entity[] modelCurves;

	private int[] referencedIndices;

	private int[] flags;

	private int[] pointers;

	public BoundaryEntity(int dependentId, Entity[] parameterCurves, Entity[] modelCurves, string layer) : base(StringResolver.GetString(-436284990), false, layer, Color.Black)
	{
		this.dependentId = dependentId;
		this.parameterCurves = parameterCurves;
		this.modelCurves = modelCurves;
		entityTypeNumber = 141;
		entityLabel = StringResolver.GetString(-436279071);
	}

	public BoundaryEntity(int entityType, int parameterData, int parameterLineCount, int form, bool visible, bool dependent, int sequence) : base(entityType, parameterData, parameterLineCount, form, visible, dependent, sequence)
	{
	}

	public int[] GetReferencedIndices()
	{
		return referencedIndices;
	}

	public int[] GetPointers()
	{
		return pointers;
	}

	public int[] GetFlags()
	{
		return flags;
	}

	/// <summary>
	/// Children are added in pairs, model curve first and then parameter curve, so curve i sits at
	/// children[2i] and its parameter curve at children[2i+1]. Both arrays must be at least as long
	/// as modelCurves.
	/// </summary>
	public override void CreateChildren(ref int id, string layer)
	{
		base.CreateChildren(ref id, layer);
		for (int i = 0; i < modelCurves.Length; i++)
		{
			Entity modelCurve = modelCurves[i];
			modelCurve.AssignID(ref id);
			children.Add(modelCurve);
			Entity parameterCurve = parameterCurves[i];
			parameterCurve.AssignID(ref id);
			children.Add(parameterCurve);
		}
	}

	public override void BuildParameterString(Dictionary<string, int> ids)
	{
		base.BuildParameterString(ids);
		// Writes a fixed type of 1 and preference of 2, then the surface id and the curve count.
		// Each curve then gets its id, a sense of 1, a count of one parameter curve and that
		// curve's id, and a ';' closes the final value.
		AddIntegerParameter(1, ',');
		AddIntegerParameter(2, ',');
		AddIntegerParameter(dependentId, ',');
		int count = parameterCurves.Length;
		AddIntegerParameter(count, ',');
		for (int i = 0; i < count; i++)
		{
			Entity modelCurve = children[i * 2];
			AddIntegerParameter(modelCurve.EntityID, ',');
			AddIntegerParameter(1, ',');
			AddIntegerParameter(1, ',');
			Entity parameterCurve = children[i * 2 + 1];
			if (i == count - 1)
			{
				AddIntegerParameter(parameterCurve.EntityID, ';');
			}
			else
			{
				AddIntegerParameter(parameterCurve.EntityID, ',');
			}
		}
	}

	/// <summary>
	/// MarkDependent is called for the surface, for each curve pointer and for every referenced
	/// index. referencedIndices joins the index runs of all curves into one array.
	/// </summary>
	public override void ReadParameterData(string parameters, List<Entity> entities)
	{
		string[] values = Entity.SplitParameters(parameters);
		curveType = IntParser.Parse(values[1]);
		preference = IntParser.Parse(values[2]);
		dependentId = IntParser.Parse(values[3]);
		MarkDependent(dependentId, entities);
		int position;
		int curve;
		int count = IntParser.Parse(values[4]);
		pointers = new int[count];
		flags = new int[count];
		List<int> indices = new List<int>();
		// values[0] holds the entity type, so fields start at 1, and each curve then takes three
		// values plus its own run of indices. For example, '141,1,2,7,1,9,1,1,11' yields surface
		// 7, pointer 9, flag 1 and index 11.
		position = 5;
		for (curve = 0; curve < count; curve++)
		{
			pointers[curve] = IntParser.Parse(values[position]);
			MarkDependent(pointers[curve], entities);
			flags[curve] = IntParser.Parse(values[position + 1]);
			int curveCount = IntParser.Parse(values[position + 2]);
			position += 3;
			for (int j = 0; j < curveCount; j++)
			{
				int index = IntParser.Parse(values[position]);
				indices.Add(index);
				MarkDependent(index, entities);
				position++;
			}
			MarkDependent(pointers[curve], entities);
		}
		referencedIndices = indices.ToArray();
	}
}
