internal class ElementBase {
	protected uint[] Nodes;

	public ElementBase() {
	}

	/// <summary>
	/// Returns the array itself; it stays null until a subclass assigns it.
	/// </summary>
	public uint[] GetIndices() {
		return Nodes;
	}

	/// <summary>
	/// Number of vertices (corner nodes) of the element; the bare base has none.
	/// </summary>
	public virtual uint GetVertexCount() {
		return 0;
	}

	/// <summary>
	/// Number of sides (faces of a solid, edges of a face) of the element; the bare base has none.
	/// </summary>
	public virtual uint GetSideTotal() {
		return 0;
	}

	/// <summary>
	/// Number of nodes of the element, corner and mid-side; the bare base has none.
	/// </summary>
	public virtual uint NodeCountAlt() {
		return 0;
	}

	/// <summary>
	/// Shape quality of the element over the given points; the bare base has no shape and gives 0.
	/// </summary>
	public virtual double ComputeQuality(Geometry2 points) {
		return 0.0;
	}
}
