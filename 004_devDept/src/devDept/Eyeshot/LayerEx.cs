using System;
using System.Drawing;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A layer the DWG/DXF reader makes: with its line type, line weight and locked state, and
	/// the name of the external reference it came from.
	/// </summary>
	[Serializable]
	public class LayerEx : Layer, IReadWriteDataEx
	{
		public LayerEx(string name, Color color, string lineTypeName, double lineWeight, bool visible, bool locked) : base(name, color, visible)
		{
			LineTypeName = lineTypeName;
			LineWeight = (float)lineWeight;
			Locked = locked;
		}

		/// <summary>Name of the external reference the layer came from; empty for the drawing's own.</summary>
		public string XRefName { get; private set; }

		public void SetXrefName(string name)
		{
			XRefName = name;
		}

		/// <summary>Puts <paramref name="prefix"/> before the name of the external reference.</summary>
		public void AddXrefPrefix(string prefix)
		{
			SetXrefName(prefix + XRefName);
		}
	}
}
