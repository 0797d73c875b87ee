/*
 * Models a placed reference to another named definition, carrying a kind number, three offsets and
 * a scale factor. Prepare must run before writing: it splits the scale out of the placement
 * matrix, numbers a child record for the transform and sets extent. WriteFlagEntry writes the
 * referenced definition's number, zero offsets and the scale, while ProcessChildren reads back the
 * kind, the offsets and an optional scale.
 */
using devDept.Geometry;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

internal sealed class TransformedSection : GridEntity
{
	public int kind;

	private string referenceName;

	public double paramA;

	public double paramB;

	public double paramC;

	public double scale;

	private double[,] transform;

	public TransformedSection(string name, double[,] matrix, bool visible, string layerName, Color color)
		: base(matrix, visible, layerName, color)
	{
		paramA = 0.0;
		paramB = 0.0;
		paramC = 0.0;
		scale = 1.0;
		transform = matrix;
		referenceName = name;
		isFlagged = 408;
		label = StringResources.Resolve(923233150);
	}

	public TransformedSection(int first, int second, int third, int fourth, bool flagA, bool flagB, int count)
		: base(first, second, third, fourth, flagA, flagB, count)
	{
	}

	public override void Prepare(ref int number, string name)
	{
		AddCopy(ref number);
		double factor;
		TransformationRecord section = new TransformationRecord(transform, name).ExtractScale(out factor);
		scale = factor;
		section.Prepare(ref number, name);
		// extent is taken after the child is prepared but before the child gets its own number.
		extent = number;
		section.AssignNumber(ref number);
		children.Add(section);
	}

	public override void WriteFlagEntry(Dictionary<string, int> references)
	{
		base.WriteFlagEntry(references);
		// referenceName must already be a key in references, or the lookup throws
		// KeyNotFoundException.
		AppendNumber(references[referenceName], ',');
		AppendFloat(0.0, ',');
		AppendFloat(0.0, ',');
		AppendFloat(0.0, ',');
		AppendFloat(scale, ';');
	}

	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		string[] array = Entity2.SplitFields(line);
		kind = StringCodec.ParseLengthPrefix(array[1]);
		paramA = Utility.DoubleParse(array[2]);
		paramB = Utility.DoubleParse(array[3]);
		paramC = Utility.DoubleParse(array[4]);
		// A line with only five fields (indices 0 to 4) gets a scale of 1.0.
		scale = ((array.Length > 5) ? Utility.DoubleParse(array[5]) : 1.0);
	}

	public override void WriteSection(TextWriter writer, ref int recordIndex)
	{
		int number = 0;
		// Instances made by the numeric constructor have no transform and write number 0.
		if (transform != null)
		{
			number = (hasCopies ? children[1].GetNumber() : children[0].GetNumber());
		}
		WriteRecords(writer, startIndex, 0, 0, 0, number, 0, recordIndex, 0, 0);
		recordIndex += 2;
	}

	/// <summary>
	/// A reference to the block read from the subfigure definition the record points to (named by
	/// that definition's entry number), moved by the record's translation and scaled by its factor.
	/// </summary>
	public override devDept.Eyeshot.Entities.Entity CreateEntity(List<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, bool simplify)
	{
		// The invariant culture keeps the block name as plain digits, such as "12" for kind 12,
		// under any locale.
		string blockName = kind.ToString(System.Globalization.CultureInfo.InvariantCulture);
		Transformation transformation = new Translation(paramA, paramB, paramC) * new Scaling(scale);
		return Placed(new devDept.Eyeshot.Entities.BlockReference(transformation, blockName), entities);
	}
}
