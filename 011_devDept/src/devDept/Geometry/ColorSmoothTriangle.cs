using System;
using System.Drawing;

namespace devDept.Geometry
{
	/// <summary>
	/// A triangle with one normal index per vertex and its own color (R, G, B), used by the color smooth mesh natures.
	/// </summary>
	[Serializable]
	public class ColorSmoothTriangle : SmoothTriangle, ITriangleSupportsColor
	{
		/// <summary>Red component.</summary>
		public byte R { get; set; }

		/// <summary>Green component.</summary>
		public byte G { get; set; }

		/// <summary>Blue component.</summary>
		public byte B { get; set; }

		/// <summary>Creates an empty triangle.</summary>
		public ColorSmoothTriangle() : base(0, 0, 0)
		{
		}

		/// <summary>Creates a triangle from vertex and normal indices and color components.</summary>
		public ColorSmoothTriangle(int v1, int v2, int v3, int n1, int n2, int n3, byte r, byte g, byte b) : base(v1, v2, v3, n1, n2, n3)
		{
			R = r;
			G = g;
			B = b;
		}

		/// <summary>Creates a triangle whose normal indices are its vertex indices, with a color.</summary>
		public ColorSmoothTriangle(int v1, int v2, int v3, Color color) : this(v1, v2, v3, v1, v2, v3, color.R, color.G, color.B)
		{
		}
	}
}
