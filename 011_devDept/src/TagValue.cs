/*
 * A mutable struct that pairs a ushort code with a handle reached through GetHandle and SetHandle.
 * Since it is a value type, setting the handle on a copy leaves the original unchanged.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal struct TagValue : ISurfaceKeyAccessor
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ChunkData handle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ushort Code;

	[SpecialName]
	public readonly ChunkData GetHandle()
	{
		return handle;
	}

	[SpecialName]
	public void SetHandle(ChunkData value)
	{
		handle = value;
	}
}
