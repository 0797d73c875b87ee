using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// A triangle given by the indices of its three vertices in a vertex array.
	/// </summary>
	[Serializable]
	public class IndexTriangle : ICloneable, IIndexObject
	{
		/// <summary>Index of the first vertex.</summary>
		public int V1 { get; set; }

		/// <summary>Index of the second vertex.</summary>
		public int V2 { get; set; }

		/// <summary>Index of the third vertex.</summary>
		public int V3 { get; set; }

		/// <summary>Creates a triangle with all indices at zero.</summary>
		public IndexTriangle()
		{
		}

		/// <summary>Creates a triangle from three vertex indices.</summary>
		public IndexTriangle(int v1, int v2, int v3)
		{
			V1 = v1;
			V2 = v2;
			V3 = v3;
		}

		/// <summary>Creates a copy of another triangle's indices.</summary>
		protected IndexTriangle(IndexTriangle another) : this(another.V1, another.V2, another.V3)
		{
		}

		/// <summary>The three indices.</summary>
		public int[] ToArray()
		{
			return new int[] { V1, V2, V3 };
		}

		/// <summary>Replaces every occurrence of a vertex index with another.</summary>
		public void ReplaceVertexIndex(int oldIndex, int newIndex)
		{
			if (V1 == oldIndex)
				V1 = newIndex;
			if (V2 == oldIndex)
				V2 = newIndex;
			if (V3 == oldIndex)
				V3 = newIndex;
		}

		/// <summary>The vertex index that is neither of the two given ones (-1 when the edge is not in this triangle).</summary>
		public int GetThirdVertex(int first, int second)
		{
			if ((V1 == first && V2 == second) || (V1 == second && V2 == first))
				return V3;
			if ((V2 == first && V3 == second) || (V2 == second && V3 == first))
				return V1;
			if ((V3 == first && V1 == second) || (V3 == second && V1 == first))
				return V2;
			return -1;
		}

		/// <summary>True when the mappings would make two vertices of this triangle the same.</summary>
		public virtual bool WouldContainDuplicates(IReadOnlyList<int> mappings)
		{
			int a = mappings[V1], b = mappings[V2], c = mappings[V3];
			return a == b || b == c || c == a;
		}

		/// <summary>Maps the vertex indices through the given table.</summary>
		public virtual void Reindex(IReadOnlyList<int> mappings)
		{
			V1 = mappings[V1];
			V2 = mappings[V2];
			V3 = mappings[V3];
		}

		/// <summary>Returns a copy of this triangle.</summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>The three indices.</summary>
		public override string ToString()
		{
			return V1 + ", " + V2 + ", " + V3;
		}
	}
}
