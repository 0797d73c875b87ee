using System;
using System.Drawing;

namespace devDept.Geometry
{
	/// <summary>
	/// A point with a colour.
	/// </summary>
	[Serializable]
	public class PointRGB : Point3D
	{
		/// <summary>Red component.</summary>
		public byte R;

		/// <summary>Green component.</summary>
		public byte G;

		/// <summary>Blue component.</summary>
		public byte B;

		/// <summary>Creates a coloured point from colour components.</summary>
		public PointRGB(double x, double y, double z, byte r, byte g, byte b) : base(x, y, z)
		{
			R = r;
			G = g;
			B = b;
		}

		/// <summary>Creates a coloured point (the alpha channel is dropped).</summary>
		public PointRGB(double x, double y, double z, Color color) : this(x, y, z, color.R, color.G, color.B)
		{
		}

		/// <summary>Returns a copy of this point.</summary>
		public override object Clone()
		{
			return new PointRGB(X, Y, Z, R, G, B);
		}
	}
}
