/*
 * Adapts a .NET Stream to a native byte-stream interface. Read and Write copy between native
 * memory and the stream through a reused staging buffer. Seek and the flush in Stat pass straight
 * to the stream, SetSize does nothing, and commit and region locking throw NotSupportedException.
 * Disposing only drops the stream reference.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

#nullable enable

[Guid("0000000c-0000-0000-C000-000000000046")]
internal sealed class ComStreamWrapper : RefCountedComObject, IByteStream, IStreamBuffer, IHandleProvider, IDisposableChain, IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Stream? _stream;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte[] _buffer = new byte[4096];

	public ComStreamWrapper(Stream stream)
	{
		_stream = stream;
	}

	public unsafe int Read(nint buffer, int count)
	{
		int total = 0;
		while (count > 0)
		{
			int chunk = Math.Min(count, _buffer.Length);
			int read = _stream!.Read(_buffer, 0, chunk);
			// A zero-byte read means end of stream, so the total copied so far is returned, which
			// may be less than requested.
			if (read == 0)
				return total;
			NativeMemory.Write<byte>(new IntPtr((byte*)buffer + total), _buffer, 0, read);
			count -= read;
			total += read;
		}
		return total;
	}

	public unsafe int Write(nint buffer, int count)
	{
		int total = 0;
		while (count > 0)
		{
			int chunk = Math.Min(count, _buffer.Length);
			NativeMemory.Copy<byte>(new IntPtr((byte*)buffer + total), _buffer, 0, chunk);
			_stream!.Write(_buffer, 0, chunk);
			count -= chunk;
			total += chunk;
		}
		return total;
	}

	public long Seek(long offset, SeekOrigin origin)
	{
		return _stream!.Seek(offset, origin);
	}

	public void SetSize(long size)
	{
	}

	public void Stat(FlushMode mode)
	{
		_stream!.Flush();
	}

	public void Commit()
	{
		throw new NotSupportedException();
	}

	public void LockRegion(long offset, long length, LockType lockType)
	{
		throw new NotSupportedException();
	}

	public void UnlockRegion(long offset, long length, LockType lockType)
	{
		throw new NotSupportedException();
	}

	public NativeInfo OpenSubStream(StreamName name)
	{
		long length = _stream!.Length;
		// An empty stream reports its size as int.MaxValue instead of 0.
		if (length == 0)
			length = int.MaxValue;
		return new NativeInfo
		{
			Kind = 2,
			Size = length,
			Height = 2,
			Width = 2,
		};
	}

	public IByteStream __na709e0bebb4085b57daabd52()
	{
		// The new wrapper shares the same Stream, so both see and move one position.
		return new ComStreamWrapper(_stream!);
	}

	protected override void Dispose2(bool disposing)
	{
		// The Stream is not disposed here; its owner stays responsible for closing it.
		_stream = null;
		base.Dispose2(disposing);
	}
}
