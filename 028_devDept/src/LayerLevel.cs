using System.Drawing;

/// <summary>
/// A layer written as a level function property (406, form 3): its level number and name, with the
/// layer color as a color definition of its own.
/// </summary>
internal sealed class LayerLevel : ValueListEntity
{
	public LayerLevel(int level, string name, Color color)
		: base(new object[] { level, name }, name)
	{
		tag = 3;
		hasCopies = true;
		Color = color;
	}
}
