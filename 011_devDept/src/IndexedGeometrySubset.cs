/*
 * Selects a subset of per-vertex data through an index list. Each getter walks the same indices
 * and copies three consecutive values per index from its source, so the outputs stay aligned with
 * one another. Create builds the sources from a ParameterBlock, with integer flags choosing which
 * optional parts are present.
 */
using System.Collections.Generic;

internal sealed class IndexedGeometrySubset
{
	private InterleavedCoords vertexSource;

	private CoordinateBuilder coordinateSource;

	private CoordinateNormalizer pointSource;

	private System.Collections.Generic.IList<int> indices;

	/// <summary>
	/// coordinates and points may be null; the matching getters then return null.
	/// </summary>
	public IndexedGeometrySubset(InterleavedCoords vertices, CoordinateBuilder coordinates, IndexedBlock2 extra, CoordinateNormalizer points, System.Collections.Generic.IList<int> indices)
	{
		this.vertexSource = vertices;
		this.coordinateSource = coordinates;
		this.pointSource = points;
		this.indices = indices;
	}

	public System.Collections.Generic.IList<double> GetFilteredVertices()
	{
		System.Collections.Generic.IList<double> source = this.vertexSource.Interleave();
		System.Collections.Generic.IList<double> filtered = new System.Collections.Generic.List<double>();
		// Index i selects source[3i], source[3i+1] and source[3i+2]. For indices [2, 0] the result
		// is source[6], source[7], source[8], source[0], source[1], source[2]. Every index must be
		// below source.Count / 3, or the lookup throws.
		foreach (int index in this.indices)
		{
			filtered.Add(source[index * 3]);
			filtered.Add(source[index * 3 + 1]);
			filtered.Add(source[index * 3 + 2]);
		}
		return filtered;
	}

	/// <summary>
	/// Applies the same selection as GetFilteredVertices to the coordinate builder's values.
	/// </summary>
	public System.Collections.Generic.IList<double> GetFilteredCoordinates()
	{
		if (this.coordinateSource == null)
		{
			return null;
		}
		System.Collections.Generic.IList<double> source = this.coordinateSource.GetCoordinates();
		System.Collections.Generic.IList<double> filtered = new System.Collections.Generic.List<double>();
		foreach (int index in this.indices)
		{
			filtered.Add(source[index * 3]);
			filtered.Add(source[index * 3 + 1]);
			filtered.Add(source[index * 3 + 2]);
		}
		return filtered;
	}

	/// <summary>
	/// Texture values are floats, but they use the same stride of three values per index.
	/// </summary>
	public System.Collections.Generic.IList<float> GetFilteredTextureCoords()
	{
		if (this.pointSource == null)
		{
			return null;
		}
		System.Collections.Generic.IList<float> source = this.pointSource.GetPoints();
		System.Collections.Generic.IList<float> filtered = new System.Collections.Generic.List<float>();
		foreach (int index in this.indices)
		{
			filtered.Add(source[index * 3]);
			filtered.Add(source[index * 3 + 1]);
			filtered.Add(source[index * 3 + 2]);
		}
		return filtered;
	}

	/// <summary>
	/// A nonzero flag means the part is present. C# evaluates arguments left to right, so the calls
	/// on source always run in this order: vertices, coordinates when flagged, the extra block,
	/// points, then indices.
	/// </summary>
	public static IndexedGeometrySubset Create(ParameterBlock source, int hasExtra, int hasPoints, int hasCoordinates)
	{
		InterleavedCoords vertices = InterleavedCoords.FromModel(source);
		IndexedGeometrySubset result;
		if (hasCoordinates != 0)
		{
			CoordinateBuilder coordinates = CoordinateBuilder.FromSource(source);
			result = new IndexedGeometrySubset(vertices, coordinates, (hasExtra != 0) ? IndexedBlock2.Read(source) : null, (hasPoints != 0) ? CoordinateNormalizer.Read(source) : null, IndexReader.ReadMappedIndices(source, ElementKind.Indices));
		}
		else
		{
			result = new IndexedGeometrySubset(vertices, null, (hasExtra != 0) ? IndexedBlock2.Read(source) : null, (hasPoints != 0) ? CoordinateNormalizer.Read(source) : null, IndexReader.ReadMappedIndices(source, ElementKind.Indices));
		}
		return result;
	}
}
