/// <summary>
/// Holds four integers read from a bit stream: start, end, offset and step. Only the offset can
/// change after construction.
/// </summary>
internal sealed class BlockBounds {
	private int off;
	private int size;
	private int off2;
	private int size2;
	public BlockBounds(int off, int size, int off2, int size2) {
		this.off = off;
		this.size = size;
		this.off2 = off2;
		this.size2 = size2;
	}

	public int GetStart() { return off; }

	public int GetEnd() { return size; }

	public int GetOffset() { return off2; }

	public void SetOffset(int value) { off2 = value; }

	public int GetStep() { return size2; }

	public static BlockBounds Create(BitReader s, int startPos, int endPos, int offsetPos, int stepPos, int offsetDelta) {
		// C# evaluates arguments left to right, so bits are read in start, end, offset, step
		// order. Start is lowered by 2 and offset raised by offsetDelta. A stepPos of -1 skips the
		// step read and leaves the step at 0.
		return new BlockBounds(s.ReadBits(startPos) - 2, s.ReadBits(endPos), s.ReadBits(offsetPos) + offsetDelta, stepPos != -1 ? s.ReadBits(stepPos) : 0);
	}
}
