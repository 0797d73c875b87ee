using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A triangle with one texture coordinate index per vertex (T1, T2, T3), used by the rich plain mesh nature.
	/// </summary>
	[Serializable]
	public class RichTriangle : IndexTriangle, ITriangleSupportsTextureCoords
	{
		/// <summary>Texture coordinate index of the first vertex.</summary>
		public int T1 { get; set; }

		/// <summary>Texture coordinate index of the second vertex.</summary>
		public int T2 { get; set; }

		/// <summary>Texture coordinate index of the third vertex.</summary>
		public int T3 { get; set; }

		/// <summary>Creates an empty triangle.</summary>
		public RichTriangle()
		{
		}

		/// <summary>Creates a triangle whose texture coordinate indices are its vertex indices.</summary>
		public RichTriangle(int v1, int v2, int v3) : this(v1, v2, v3, v1, v2, v3)
		{
		}

		/// <summary>Creates a triangle from vertex and texture coordinate indices.</summary>
		public RichTriangle(int v1, int v2, int v3, int t1, int t2, int t3) : base(v1, v2, v3)
		{
			T1 = t1;
			T2 = t2;
			T3 = t3;
		}
	}
}
