using System.Collections.Generic;
using System.Diagnostics;

namespace devDept.Graphics
{
	public class vertexBufferData
	{
		/// <summary>
		/// Hidden from the debugger view and reached only through the internal get and set methods.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		NativeBounds vertexBuffer;

		public int startVertex;
		public List<int> nElementsPerChunk = new List<int>();
		/// <summary>
		/// Starts at -1, unlike the other counters, which start at 0.
		/// </summary>
		public int startIndex = -1;
		public int firstChunk;
		public int lastChunk;

		public vertexBufferData()
		{
		}

		internal NativeBounds GetVertexBuffer()
		{
			return vertexBuffer;
		}

		internal void SetVertexBuffer(NativeBounds value)
		{
			this.vertexBuffer = value;
		}

	}
}
