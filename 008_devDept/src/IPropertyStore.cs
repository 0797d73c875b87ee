/// <summary>
/// Keyed reads and writes of offsets and states; the reads use the try pattern.
/// </summary>
internal interface IPropertyStore
{
	bool TryReadOffset(NodeKey key, out long offset);

	void WriteOffset(NodeKey key, long offset);

	bool TryReadState(NodeKey key, out Resolution state);

	void WriteState(Resolution state, bool flag);
}
