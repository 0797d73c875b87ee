/*
 * Holds a code, a strength and an index, with its ChunkData handle reached only through GetHandle
 * and SetHandle.
 */
using System;

internal sealed class Marker2 : ISurfaceKeyAccessor
{
	private ChunkData handle;

	public char Code;

	public double Strength;

	public uint Index;

	public ChunkData GetHandle()
	{
		return handle;
	}

	public void SetHandle(ChunkData value)
	{
		handle = value;
	}

	public Marker2()
	{
	}
}
