/*
 * Holds a dimension and a list of integer values as an Entity2 record, and both writes them out
 * and parses them back.
 */
using System.Collections.Generic;

internal sealed class IndexListElement : Entity2
{
	public int dimension;

	public int[] values;

	private int header;

	public IndexListElement(int dimension, int[] values, bool flag, string name, System.Drawing.Color color)
		: base(StringResources.GetString(923234295), flag, name, color)
	{
		this.dimension = dimension;
		this.values = values;
		isFlagged = 143;
		label = StringResources.GetString(923234280);
	}

	public IndexListElement(int id, int first, int second, int third, bool firstFlag, bool secondFlag, int count)
		: base(id, first, second, third, firstFlag, secondFlag, count)
	{
	}

	public override void WriteFlagEntry(Dictionary<string, int> ids)
	{
		base.WriteFlagEntry(ids);
		// The layout is 0, dimension, count, then each value, with ';' after the last. For
		// example, dimension 3 with values {5, 7} gives 0,3,2,5,7;
		AppendNumber(0, ',');
		AppendNumber(dimension, ',');
		int num = values.Length;
		AppendNumber(num, ',');
		for (int i = 0; i < num; i++)
		{
			if (i == num - 1)
			{
				AppendNumber(values[i], ';');
			}
			else
			{
				AppendNumber(values[i], ',');
			}
		}
	}

	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		string[] array = Entity2.SplitFields(line);
		header = StringCodec.ParseLengthPrefix(array[1]);
		dimension = StringCodec.ParseLengthPrefix(array[2]);
		MarkHalfway(dimension, entities);
		// Field 3 gives the count, and the values follow from field 4 on. The dimension and each
		// value are passed to MarkHalfway with entities.
		values = new int[StringCodec.ParseLengthPrefix(array[3])];
		if (values.Length == 0)
		{
			return;
		}
		for (int i = 0; i < values.Length; i++)
		{
			values[i] = StringCodec.ParseLengthPrefix(array[4 + i]);
			MarkHalfway(values[i], entities);
		}
	}
}
