/*
 * Mutable holder of draw-range data: starting vertex and index, a chunk range with per-chunk
 * element counts, and a SharpDX primitive topology kept behind internal get and set methods.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace devDept.Graphics
{
	public class vertexBufferData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		SharpDX.Direct3D.PrimitiveTopology vertexBuffer;

		public int startVertex;
		public List<int> nElementsPerChunk = new List<int>();
		/// <summary>
		/// Starts at -1 until assigned.
		/// </summary>
		public int startIndex = -1;
		public int firstChunk;
		public int lastChunk;

		public vertexBufferData()
		{
		}

		internal SharpDX.Direct3D.PrimitiveTopology GetVertexBuffer()
		{
			return vertexBuffer;
		}

		internal void SetVertexBuffer(SharpDX.Direct3D.PrimitiveTopology value)
		{
			this.vertexBuffer = value;
		}

	}
}
