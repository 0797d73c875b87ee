internal class ElementBase {
	protected uint[] indices;

	public ElementBase() {
	}

	/// <summary>
	/// Returns the array itself; it stays null until a subclass assigns it.
	/// </summary>
	public uint[] GetIndices() {
		return indices;
	}
}
