using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// A line given by the indices of its two vertices in a vertex array.
	/// </summary>
	[Serializable]
	public class IndexLine : ICloneable, IIndexObject
	{
		/// <summary>Index of the start vertex.</summary>
		public int V1 { get; set; }

		/// <summary>Index of the end vertex.</summary>
		public int V2 { get; set; }

		/// <summary>Creates a line with both indices at zero.</summary>
		public IndexLine()
		{
		}

		/// <summary>Creates a line from two vertex indices.</summary>
		public IndexLine(int v1, int v2)
		{
			V1 = v1;
			V2 = v2;
		}

		/// <summary>True when the mappings would make both ends the same vertex.</summary>
		public virtual bool WouldContainDuplicates(IReadOnlyList<int> mappings)
		{
			return mappings[V1] == mappings[V2];
		}

		/// <summary>Maps the vertex indices through the given table.</summary>
		public virtual void Reindex(IReadOnlyList<int> mappings)
		{
			V1 = mappings[V1];
			V2 = mappings[V2];
		}

		/// <summary>Returns the serializable copy of this line.</summary>
		public virtual devDept.Serialization.IndexLineSurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.IndexLineSurrogate(this);
		}

		/// <summary>Returns a copy of this line.</summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>True for a line with the same start and end indices (the reverse line is another
		/// line): the triangulators find an edge in their outline lists by a new line of its indices.</summary>
		public override bool Equals(object obj)
		{
			return obj is IndexLine other && other.V1 == V1 && other.V2 == V2;
		}

		public override int GetHashCode()
		{
			return V1 * 31 + V2;
		}

		/// <summary>The two indices.</summary>
		public override string ToString()
		{
			return V1 + ", " + V2;
		}
	}
}
