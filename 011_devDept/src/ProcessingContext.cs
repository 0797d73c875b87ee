using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using devDept.Graphics;

internal sealed class ProcessingContext : ISurfaceKeyAccessor
{
	private ChunkData handle;
	public uint vertexCount;
	public uint edgeCount;
	public uint faceCount;
	public uint startIndex;
	public uint endIndex;
	public uint stride;
	public uint offset;
	public uint length;
	public uint capacity;
	public uint version;
	public Frame2 buffer;
	public ProcessingContext()
	{
	}
	[SpecialName]
	public ChunkData GetHandle()
	{
		return handle;
	}
	[SpecialName]
	public void SetHandle(ChunkData value)
	{
		handle = value;
	}
}
