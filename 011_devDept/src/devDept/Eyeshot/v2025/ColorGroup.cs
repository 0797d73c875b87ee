/*
 * A named, colored group that, when prepared, adds a ColorElement child carrying its color and
 * numbers it through the caller's shared counter.
 */
using System.Drawing;

namespace devDept.Eyeshot.v2025;

internal sealed class ColorGroup : yr
{
	public ColorGroup(int id, string name, Color color)
		: base(new object[] { id, name }, name)
	{
		base.Color = color;
		base.hasCopies = true;
		base.label = StringResources.GetString(923233414);
		base.tag = 3;
	}

	public override void Prepare(ref int number, string name)
	{
		ColorElement colorElement = new ColorElement(base.Color, name);
		// The counter goes through a local into AssignNumber and is written back, so the caller
		// sees the advanced value.
		int num = number;
		colorElement.AssignNumber(ref num);
		number = num;
		base.children.Add(colorElement);
	}
}
