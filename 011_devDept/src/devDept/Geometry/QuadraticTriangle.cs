using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A six-node triangle: the three corner indices and the three mid-edge indices (V4, V5, V6).
	/// </summary>
	[Serializable]
	public class QuadraticTriangle : IndexTriangle
	{
		/// <summary>Fourth (mid-edge) vertex index.</summary>
		public int V4 { get; set; }

		/// <summary>Fifth (mid-edge) vertex index.</summary>
		public int V5 { get; set; }

		/// <summary>Sixth (mid-edge) vertex index.</summary>
		public int V6 { get; set; }

		/// <summary>Creates a triangle from its six vertex indices.</summary>
		public QuadraticTriangle(int v1, int v2, int v3, int v4, int v5, int v6) : base(v1, v2, v3)
		{
			V4 = v4;
			V5 = v5;
			V6 = v6;
		}
	}
}
