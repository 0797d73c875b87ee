using System.Collections.Generic;
using System.Drawing;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve
	{
		/// <summary>
		/// Gives the exported element the colour (red, green and blue from 0 to 1) and adds it to
		/// the elements of the curve's layer; a layer not in the dictionary gets nothing (the rule
		/// Mesh.AssignColors follows).
		/// </summary>
		private void AddToLayerElements(Element2 element, Color color, Dictionary<string, List<Element2>> elementsByLayer)
		{
			element.Coordinates = new double[3] { color.R / 255.0, color.G / 255.0, color.B / 255.0 };
			if (elementsByLayer.TryGetValue(LayerName, out List<Element2> elements))
				elements.Add(element);
		}
	}
}
