using System;
using System.Drawing;

namespace devDept.Geometry
{
	/// <summary>
	/// A triangle with its own color (R, G, B), used by the color plain mesh natures.
	/// </summary>
	[Serializable]
	public class ColorTriangle : IndexTriangle, ITriangleSupportsColor
	{
		/// <summary>Red component.</summary>
		public byte R { get; set; }

		/// <summary>Green component.</summary>
		public byte G { get; set; }

		/// <summary>Blue component.</summary>
		public byte B { get; set; }

		/// <summary>Creates an empty triangle.</summary>
		public ColorTriangle()
		{
		}

		/// <summary>Creates a triangle from vertex indices and color components.</summary>
		public ColorTriangle(int v1, int v2, int v3, byte r, byte g, byte b) : base(v1, v2, v3)
		{
			R = r;
			G = g;
			B = b;
		}

		/// <summary>Creates a triangle from vertex indices and a color.</summary>
		public ColorTriangle(int v1, int v2, int v3, Color color) : this(v1, v2, v3, color.R, color.G, color.B)
		{
		}
	}
}
