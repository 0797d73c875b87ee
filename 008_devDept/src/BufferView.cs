using System;

/// <summary>
/// A stream over native memory (a locked or mapped resource, or a blob it keeps alive until
/// disposed); GetPointer gives the address at the current position.
/// </summary>
internal class BufferView : SharpDX.DataStream
{
	public BufferView(IntPtr userBuffer, long sizeInBytes, bool canRead, bool canWrite)
		: base(userBuffer, sizeInBytes, canRead, canWrite)
	{
	}

	public BufferView(int sizeInBytes, bool canRead, bool canWrite)
		: base(sizeInBytes, canRead, canWrite)
	{
	}

	public BufferView(SharpDX.Direct3D.Blob buffer)
		: base(buffer)
	{
	}

	public IntPtr GetPointer()
	{
		return PositionPointer;
	}
}
