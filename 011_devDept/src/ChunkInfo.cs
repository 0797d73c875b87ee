using System;

internal sealed class ChunkInfo {

	public TextBuffer Origin;

	public Frame2 Bounds;

	public uint StartIndex;

	public uint Length;

	public ChunkInfo() {
	}

}
