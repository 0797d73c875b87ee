using System;

/// <summary>
/// A stream over native memory (a locked or mapped resource, or a native buffer it keeps alive
/// until disposed); GetPointer gives the address at the current position.
/// </summary>
internal class BufferView : SharpDX.DataStream
{
	private NativeBuffer buffer;

	public BufferView(IntPtr userBuffer, long sizeInBytes, bool canRead, bool canWrite)
		: base(userBuffer, sizeInBytes, canRead, canWrite)
	{
	}

	public BufferView(int sizeInBytes, bool canRead, bool canWrite)
		: base(sizeInBytes, canRead, canWrite)
	{
	}

	public BufferView(NativeBuffer buffer)
		: base(buffer.GetHandle(), (long)buffer.GetLength(), true, true)
	{
		this.buffer = buffer;
	}

	public IntPtr GetPointer()
	{
		return PositionPointer;
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		if (disposing && buffer != null)
		{
			buffer.Dispose();
			buffer = null;
		}
	}
}
