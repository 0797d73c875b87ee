/*
 * Stores a color as an Entity2 record. Its red, green and blue channels are written as percentages
 * and read back into a System.Drawing.Color.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class ColorElement: Entity2
{
	public ColorElement(System.Drawing.Color color, string name): base(StringResources.GetString(923234265), false, name, color)
	{
		isFlagged = 314;
		label = StringResources.GetString(923200919);
	}

	public ColorElement(int id, int first, int second, int third, bool firstFlag, bool secondFlag, int count): base(id, first, second, third, firstFlag, secondFlag, count)
	{
	}

	public override void WriteFlagEntry(Dictionary<string, int> ids)
	{
		base.WriteFlagEntry(ids);
		// Each channel byte becomes a percentage from 0 to 100, so 128 gives about 50.2. The last
		// value ends the record with ';'.
		double red = 100 * Color.R / 255.0;
		double green = 100 * Color.G / 255.0;
		double blue = 100 * Color.B / 255.0;
		AppendFloat(red, ',');
		AppendFloat(green, ',');
		AppendFloat(blue, ';');
	}

	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		// Fields 1 to 3 carry the red, green and blue percentages, so 50.2 maps back to 128.
		string[] array = Entity2.SplitFields(line);
		// Each channel is rounded to the nearest step and capped at 255, the most FromArgb accepts.
		int red = System.Math.Min(255, (int)System.Math.Round(Utility.DoubleParse(array[1]) * 255.0 / 100.0));
		int green = System.Math.Min(255, (int)System.Math.Round(Utility.DoubleParse(array[2]) * 255.0 / 100.0));
		int blue = System.Math.Min(255, (int)System.Math.Round(Utility.DoubleParse(array[3]) * 255.0 / 100.0));
		Color = System.Drawing.Color.FromArgb(red, green, blue);
	}

	public System.Drawing.Color GetColor()
	{
		return Color;
	}
}
