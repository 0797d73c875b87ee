using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A mesh edge kept in the list of its start vertex: the end vertex V2 and the two triangles on
	/// its sides (Mum and Dad, -1 where there is none).
	/// </summary>
	[Serializable]
	public class SharedEdge
	{
		/// <summary>End vertex index.</summary>
		public int V2;

		/// <summary>Index of the first triangle on the edge, -1 when none.</summary>
		public int Mum = -1;

		/// <summary>Index of the second triangle on the edge, -1 on a boundary edge.</summary>
		public int Dad = -1;
	}
}
