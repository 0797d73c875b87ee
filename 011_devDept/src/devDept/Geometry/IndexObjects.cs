using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// Interface that must be implemented by objects that support reindexing,
	/// based on the correspondences of a <see cref="StructureMappings" />.
	/// </summary>
	public interface IIndexObject
	{
		/// <summary>
		/// Check if reindexing would generate duplicates.
		/// </summary>
		/// <param name="mappings">The structural mappings.</param>
		bool WouldContainDuplicates(IReadOnlyList<int> mappings);

		/// <summary>
		/// Applies the provided structural mappings.
		/// </summary>
		/// <param name="mappings">The structural mappings.</param>
		void Reindex(IReadOnlyList<int> mappings);
	}

    /// <exclude />
    public interface ITriangleSupportsColor
    {
        /// <exclude />
        byte R { get; set; }

        /// <exclude />
        byte G { get; set; }

        /// <exclude />
        byte B { get; set; }
    }
	/// <exclude />
	public interface ITriangleSupportsNormals
	{
		/// <exclude />
		int N1 { get; set; }

		/// <exclude />
		int N2 { get; set; }

		/// <exclude />
		int N3 { get; set; }
	}
	/// <exclude />
	public interface ITriangleSupportsTextureCoords
	{
		/// <exclude />
		int T1 { get; set; }

		/// <exclude />
		int T2 { get; set; }

		/// <exclude />
		int T3 { get; set; }
	}
}
