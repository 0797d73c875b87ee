using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// A triangle with one normal index per vertex (N1, N2, N3).
	/// </summary>
	[Serializable]
	public class SmoothTriangle : IndexTriangle, ITriangleSupportsNormals
	{
		/// <summary>Normal index of the first vertex.</summary>
		public int N1 { get; set; }

		/// <summary>Normal index of the second vertex.</summary>
		public int N2 { get; set; }

		/// <summary>Normal index of the third vertex.</summary>
		public int N3 { get; set; }

		/// <summary>Creates an empty triangle.</summary>
		public SmoothTriangle()
		{
		}

		/// <summary>Creates a triangle whose normal indices are its vertex indices.</summary>
		public SmoothTriangle(int v1, int v2, int v3) : this(v1, v2, v3, v1, v2, v3)
		{
		}

		/// <summary>Creates a triangle from vertex and normal indices.</summary>
		public SmoothTriangle(int v1, int v2, int v3, int n1, int n2, int n3) : base(v1, v2, v3)
		{
			N1 = n1;
			N2 = n2;
			N3 = n3;
		}
	}
}
