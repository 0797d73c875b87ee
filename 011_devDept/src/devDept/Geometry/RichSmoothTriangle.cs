using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A triangle with one normal and one texture coordinate index per vertex, used by the rich smooth mesh nature.
	/// </summary>
	[Serializable]
	public class RichSmoothTriangle : SmoothTriangle, ITriangleSupportsTextureCoords
	{
		/// <summary>Texture coordinate index of the first vertex.</summary>
		public int T1 { get; set; }

		/// <summary>Texture coordinate index of the second vertex.</summary>
		public int T2 { get; set; }

		/// <summary>Texture coordinate index of the third vertex.</summary>
		public int T3 { get; set; }

		/// <summary>Creates an empty triangle.</summary>
		public RichSmoothTriangle()
		{
		}

		/// <summary>Creates a triangle whose normal and texture coordinate indices are its vertex indices.</summary>
		public RichSmoothTriangle(int v1, int v2, int v3) : this(v1, v2, v3, v1, v2, v3, v1, v2, v3)
		{
		}

		/// <summary>Creates a triangle from vertex, normal and texture coordinate indices.</summary>
		public RichSmoothTriangle(int v1, int v2, int v3, int n1, int n2, int n3, int t1, int t2, int t3) : base(v1, v2, v3, n1, n2, n3)
		{
			T1 = t1;
			T2 = t2;
			T3 = t3;
		}
	}
}
