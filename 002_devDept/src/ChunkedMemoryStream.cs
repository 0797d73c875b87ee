using System;

/// <summary>
/// In-memory byte buffer made of fixed-size blocks.
/// </summary>
internal sealed class ChunkedMemoryStream : IDisposable
{
	/// <summary>
	/// The default block size.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static readonly int DefaultBufferSize = 1024;

	/// <summary>
	/// The allocated blocks.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private System.Collections.Generic.List<byte[]> _memory;

	/// <summary>
	/// The current block; null once disposed.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private byte[] _current;

	/// <summary>
	/// Position in the stream.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long _position;

	/// <summary>
	/// Position inside the current block.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int _heapPointer;

	/// <summary>
	/// Length of the stream.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long _length;

	/// <summary>
	/// Index of the current block.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int _currentBlockIndex;

	/// <summary>
	/// Index of the last allocated block.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int _currentBlockSelectedMaximum;

	/// <summary>
	/// Initializes a new instance of the ChunkedMemoryStream class.
	/// </summary>
	public ChunkedMemoryStream() : this(DefaultBufferSize)
	{
	}


	/// <summary>
	/// The initializer runs before the constructor body, which then overwrites this value.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int _blockSize = DefaultBufferSize;

	/// <summary>
	/// Initializes a new instance of the ChunkedMemoryStream class that has the specified block size.
	/// </summary>
	/// <param name="bufferSize">
	/// The block size.
	/// </param>
	private ChunkedMemoryStream(int bufferSize)
	{
		_memory = new System.Collections.Generic.List<byte[]>();
		_blockSize = bufferSize;
		_current = new byte[_blockSize];
		_memory.Add(_current);

		// zero premliminary props
		_length = 0;
		_heapPointer = 0;
		_position = 0;
		_currentBlockIndex = 0;
		_currentBlockSelectedMaximum = 0;
	}

	/// <summary>
	/// Initializes a new instance of the ChunkedMemoryStream class over the given bytes.
	/// </summary>
	/// <param name="buffer">
	/// The bytes making up the stream.
	/// </param>
	public ChunkedMemoryStream(byte[] buffer)
	{
		_memory = new System.Collections.Generic.List<byte[]>(1);
		// The caller's array becomes the only block without being copied, so writes change it. The
		// block size equals the array length (the default size for an empty array), and the whole array counts as data.
		_blockSize = buffer.Length > 0 ? buffer.Length : DefaultBufferSize;
		_current = buffer.Length > 0 ? buffer : new byte[_blockSize];
		_memory.Add(_current);

		// zero premliminary props
		_position = 0;
		_heapPointer = 0;
		_length = buffer.Length;
		_currentBlockIndex = 0;
		_currentBlockSelectedMaximum = 0;
	}

	/// <summary>
	/// Initializes a new instance of the ChunkedMemoryStream class with the content of a reader.
	/// </summary>
	/// <param name="binaryReader">
	/// The reader to copy.
	/// </param>
	public ChunkedMemoryStream(System.IO.BinaryReader binaryReader) : this(DefaultBufferSize)
	{
		// The reader is copied in 8192-byte pieces, and the stream is rewound to 0 afterwards.
		byte[] intermediateBuffer = new byte[8192];
		int read = 0;
		while ((read = binaryReader.Read(intermediateBuffer, 0, 8192)) > 0)
		{
			Write(intermediateBuffer, 0, read);
		}

		Seek(0);
	}

	/// <summary>
	/// Performs a memory clone of the ChunkedMemoryStream, so that both instances are completely disconnected.
	/// </summary>
	/// <returns>
	/// The copy.
	/// </returns>
	public ChunkedMemoryStream Clone()
	{
		ChunkedMemoryStream copyTo = new ChunkedMemoryStream(_blockSize)
		{
			_memory = new System.Collections.Generic.List<byte[]>(_memory.Count)
		};

		foreach (var current in _memory)
		{
			// Every block is copied, so writes to either stream do not affect the other.
			var destinationIntermediate = new byte[current.Length];
			Array.Copy(sourceArray: current,
				sourceIndex: 0,
				destinationArray: destinationIntermediate,
				destinationIndex: 0,
				length: current.Length);
			copyTo._memory.Add(item: destinationIntermediate);
		}

		if (_current != null)
		{
			copyTo._current = copyTo._memory[_currentBlockIndex];
		}
		else
		{
			copyTo._current = null;
		}

		copyTo._position = _position;
		copyTo._heapPointer = _heapPointer;
		copyTo._length = _length;
		copyTo._currentBlockIndex = _currentBlockIndex;
		copyTo._currentBlockSelectedMaximum = _currentBlockSelectedMaximum;
		return copyTo;
	}

	/// <summary>
	/// Disposes of the buffer
	/// </summary>
	public void Dispose()
	{
		// A null _current is the disposed marker that ThrowIfDisposed checks.
		_current = null;
		_memory.Clear();
		_position = 0;
		_heapPointer = 0;
		_length = 0;
		_currentBlockIndex = 0;
	}

	/// <summary>
	/// Discards the data and makes the buffer ready for use again.
	/// </summary>
	public void Reset()
	{
		_memory.Clear();
		// This allocates a fresh first block, so the buffer can be used again even after Dispose.
		_current = new byte[_blockSize];
		_memory.Add(_current);
		_position = 0;
		_heapPointer = 0;
		_length = 0;
		_currentBlockIndex = 0;
		_currentBlockSelectedMaximum = 0;
	}

	/// <summary>
	/// Seeks the buffer to the specified position.
	/// </summary>
	/// <param name="offset">
	/// The index to seek to
	/// </param>
	public void Seek(long offset)
	{
		ThrowIfDisposed();
		if (offset < 0)
			throw new InvalidOperationException(string.Format(
				StringTable.plg(-909068134), offset));
		_position = offset;

		// An offset at or past the length sets _position to it, but the block and in-block
		// pointers go to the end of the data.
		if (_position < _length) // this will mean that there is already a block allocated, so just write
		{
			_currentBlockIndex = (int)(_position / _blockSize);
			_heapPointer = (int)(_position % _blockSize);
			_current = _memory[_currentBlockIndex];
		}
		else // move to the end of the data
		{
			_currentBlockIndex = _currentBlockSelectedMaximum;
			_current = _memory[_currentBlockIndex];
			_heapPointer = (int)(_length - (long)_currentBlockIndex * _blockSize);
		}
	}

	/// <summary>
	/// Returns the current position of the stream
	/// </summary>
	/// <returns>
	/// The current position.
	/// </returns>
	public long GetPosition()
	{
		ThrowIfDisposed();
		return _position;
	}

	/// <summary>
	/// Reads the next byte from the stream.
	/// </summary>
	/// <returns>
	/// The value of the next byte in the stream, or -1 at the end
	/// </returns>
	public int ReadByte()
	{
		ThrowIfDisposed();

		if (_position >= _length)
		{
			return -1;
		}

		// move to the next heap block
		if (_heapPointer >= _blockSize)
		{
			if (_currentBlockIndex >= _currentBlockSelectedMaximum)
			{
				return -1;
			}

			_current = _memory[++_currentBlockIndex];
			_heapPointer = 0;
		}

		_position++;
		return _current[_heapPointer++] & 0xFF;
	}

	/// <summary>
	/// Reads up to count bytes from the stream.
	/// </summary>
	/// <param name="bytes">
	/// The destination array.
	/// </param>
	/// <param name="offset">
	/// The starting index in the destination array.
	/// </param>
	/// <param name="count">
	/// The maximum number of bytes to read.
	/// </param>
	/// <returns>
	/// The number of bytes read.
	/// </returns>
	public int Read(byte[] bytes, int offset, int count)
	{
		ThrowIfDisposed();
		if (_position >= _length) // if we are outside of the length of the buffer, nothing can be read
		{
			return 0;
		}

		int worked = ReadChunk(bytes, offset, count);
		// If the first chunk ended exactly at a block end, the next ReadChunk returns 0 and the
		// check below moves on to the next block.
		while ((worked < count) && (Available() > 0))
		{
			worked += ReadChunk(bytes, offset + worked, count - worked);

			// check to see if we need to jump onto another heap block
			if (_heapPointer == _blockSize)
			{
				MoveToInternalNextBlock();
			}
		}

		return worked;
	}

	/// <summary>
	/// Reads from the current block only. Does not loop, stops at a block boundary
	/// </summary>
	/// <param name="bytes">
	/// </param>
	/// <param name="offset">
	/// </param>
	/// <param name="count">
	/// </param>
	/// <returns>
	/// The number of bytes read.
	/// </returns>
	private int ReadChunk(byte[] bytes, int offset, int count)
	{
		if (_position >= _length)
		{
			return 0; // we have no buffer to copy from;
		}

		// With a 1024-byte block, the pointer at 1000, count 100 and 500 bytes left, only 24 bytes
		// are copied here.
		int blockDifference = (int)System.Math.Min(count, _length - _position);
		int freeBlocks = _blockSize - _heapPointer;

		// nothing left in the current block
		if (freeBlocks == 0)
		{
			return 0;
		}

		// we can copy everything without boundaries being crossed
		if (blockDifference < freeBlocks)
		{
			System.Array.Copy(sourceArray: _current,
				sourceIndex: _heapPointer,
				destinationArray: bytes,
				destinationIndex: offset,
				length: blockDifference);
			_heapPointer += blockDifference;
			_position += blockDifference;
			return blockDifference;
		}

		{
			// copy up to the end of the current block
			System.Array.Copy(sourceArray: _current,
				sourceIndex: _heapPointer,
				destinationArray: bytes,
				destinationIndex: offset,
				length: freeBlocks);
			_heapPointer += freeBlocks;
			_position += freeBlocks;
			return freeBlocks;
		}
	}

	/// <summary>
	/// Returns the amount of bytes in the stream.
	/// </summary>
	/// <returns>
	/// The amount of bytes in the stream.
	/// </returns>
	public long GetLength()
	{
		ThrowIfDisposed();
		return _length;
	}

	/// <summary>
	/// Writes a byte to the stream.
	/// </summary>
	/// <param name="writeValue">
	/// The value of writeValue parameter.
	/// </param>
	public void WriteByte(int writeValue)
	{
		ThrowIfDisposed();
		FillGap();
		if (_heapPointer >= _blockSize)
		{
			// The total is kept under int.MaxValue; adding a whole block makes the check trip up
			// to one block early.
			if (_position + _blockSize >= int.MaxValue)
			{
				throw new OutOfMemoryException(StringTable.plg(-909068035));
			}

			MoveToNextBlock();
		}

		_current[_heapPointer++] = (byte)writeValue;
		_position++;

		// update length as appropriate
		if (_position > _length)
		{
			_length = _position;
		}

		// After filling a block the next one is entered at once, so _heapPointer stays below
		// _blockSize after a write.
		if (_heapPointer >= _blockSize)
		{
			if (_position + _blockSize >= int.MaxValue)
			{
				throw new OutOfMemoryException(StringTable.plg(-909068035));
			}

			MoveToNextBlock();
		}
	}

	/// <summary>
	/// Writes a buffer to the stream.
	/// </summary>
	/// <param name="buffer">
	/// The data to be written
	/// </param>
	public void Write(byte[] buffer)
	{
		Write(buffer, 0, buffer.Length);
	}

	/// <summary>
	/// Writes an array of data into the stream at position, continuing until length bytes have been committed
	/// to the stream.
	/// </summary>
	/// <param name="bytes">
	/// The bytes to be written.
	/// </param>
	/// <param name="index">
	/// The stating index.
	/// </param>
	/// <param name="length">
	/// The length of the bytes to be written.
	/// </param>
	public void Write(byte[] bytes, int index, int length)
	{
		ThrowIfDisposed();
		FillGap();
		long endLength = _position + length;

		// block copy data where necessary
		int freeBlocks = _blockSize - _heapPointer;
		// A length equal to the free space also takes this path and ends in a fresh block at
		// offset 0. With 1024-byte blocks, the pointer at 1000 and 3000 bytes, this writes 24 +
		// 2·1024 + 928 bytes, leaving the pointer at 928.
		if (length >= freeBlocks)
		{
			if (endLength > int.MaxValue)
			{
				throw new OutOfMemoryException(StringTable.plg(-909068035));
			}

			System.Array.Copy(sourceArray: bytes,
				sourceIndex: index,
				destinationArray: _current,
				destinationIndex: _heapPointer,
				length: freeBlocks);
			index += freeBlocks;
			long remaining = length - freeBlocks;
			int freeCount = (int)remaining / _blockSize;
			for (var indexCount = 0; indexCount < freeCount; indexCount++)
			{
				MoveToNextBlock();
				System.Array.Copy(sourceArray: bytes,
					sourceIndex: index,
					destinationArray: _current,
					destinationIndex: _heapPointer,
					length: _blockSize);
				index += _blockSize;
			}

			remaining -= (long)freeCount * _blockSize;

			// The last, partial block is always entered, even when nothing remains for it.
			if (remaining >= 0)
			{
				MoveToNextBlock();
				if (remaining > 0)
				{
					System.Array.Copy(sourceArray: bytes,
						sourceIndex: index,
						destinationArray: _current,
						destinationIndex: _heapPointer,
						length: (int)remaining);
				}

				_heapPointer = (int)remaining;
			}
		}
		else // there is no heap boundary being crossed here in that case
		{
			System.Array.Copy(sourceArray: bytes,
				sourceIndex: index,
				destinationArray: _current,
				destinationIndex: _heapPointer,
				length: length);
			_heapPointer += length;
		}

		_position += length;
		if (_position > _length)
		{
			_length = _position;
		}
	}

	/// <summary>
	/// Moves the position to the next block, allocating it when needed.
	/// </summary>
	private void MoveToNextBlock()
	{
		// Blocks already allocated, for example after seeking back, are reused before new ones are
		// allocated.
		if (_currentBlockSelectedMaximum > _currentBlockIndex)
		{
			MoveToInternalNextBlock();
			return;
		}

		_current = new byte[_blockSize];
		_memory.Add(_current);
		_heapPointer = 0;
		_currentBlockSelectedMaximum++;
		_currentBlockIndex++;
	}

	/// <summary>
	/// Moves the position to the next allocated block.
	/// </summary>
	private void MoveToInternalNextBlock()
	{
		// Throws when the current block is the last allocated one.
		if (_currentBlockIndex == _currentBlockSelectedMaximum)
		{
			throw new InvalidOperationException(StringTable.plg(-909068065));
		}

		_heapPointer = 0;
		_current = _memory[++_currentBlockIndex];
	}

	/// <summary>
	/// Fills the space between the end of the data and the position with zero bytes.
	/// </summary>
	private void FillGap()
	{
		long gap = _position - _length;
		if (gap <= 0)
		{
			return;
		}

		_position = _length;
		for (long i = 0; i < gap; i++)
		{
			WriteByte(0);
		}
	}

	/// <summary>
	/// Throws an ObjectDisposedException exception if the buffer is disposed
	/// </summary>
	private void ThrowIfDisposed()
	{
		if (_current == null)
		{
			throw new ObjectDisposedException(StringTable.plg(-909066459));
		}
	}

	/// <summary>
	/// Indicates whether the buffer has been disposed
	/// </summary>
	/// <returns>
	/// 'true' or 'false'.
	/// </returns>
	public bool IsDisposed()
	{
		return _current == null;
	}

	/// <summary>
	/// Indicates whether the end of the stream has been reached
	/// </summary>
	/// <returns>
	/// True or false.
	/// </returns>
	public bool IsAtEnd()
	{
		ThrowIfDisposed();
		return _position >= _length;
	}

	/// <summary>
	/// Returns how many bytes remain after the current position, capped at int.MaxValue
	/// </summary>
	/// <returns>
	/// The number of bytes remaining.
	/// </returns>
	public int Available()
	{
		return (int)System.Math.Min(GetLength() - GetPosition(), int.MaxValue);
	}

	/// <summary>
	/// Resets the position of the stream back to 0
	/// </summary>
	public void Rewind()
	{
		Seek(0);
	}

	/// <summary>
	/// Returns the next byte without consuming it.
	/// </summary>
	/// <returns>
	/// The value of the next byte in the stream, or -1 at the end
	/// </returns>
	public int TryReadByte()
	{
		// Peeks at the next byte; the position is unchanged afterwards.
		int worked = ReadByte();

		// only step back when a byte has actually been read
		if (worked != -1)
		{
			SeekBack(1);
		}

		return worked;
	}

	/// <summary>
	/// Moves the position back by the given number of bytes.
	/// </summary>
	/// <param name="length">
	/// The number of bytes to step back.
	/// </param>
	public void SeekBack(int length)
	{
		ThrowIfDisposed();
		Seek(GetPosition() - length);
	}

	/// <summary>
	/// Reads the given number of bytes.
	/// </summary>
	/// <param name="length">
	/// The value of the length parameter.
	/// </param>
	/// <returns>
	/// The bytes read.
	/// </returns>
	public byte[] ReadExactly(int length)
	{
		byte[] remainder = new byte[length];
		int worked = Read(remainder);
		while (worked < length)
		{
			int read = Read(remainder, worked, length - worked);
			if (read <= 0)
			{
				throw new System.IO.EndOfStreamException();
			}

			worked += read;
		}

		return remainder;
	}

	/// <summary>
	/// Reads bytes into the whole array.
	/// </summary>
	/// <param name="bytes">
	/// The destination array.
	/// </param>
	/// <returns>
	/// The number of bytes read.
	/// </returns>
	public int Read(byte[] bytes)
	{
		return Read(bytes, 0, bytes.Length);
	}

	/// <summary>
	/// Pushes a single byte back onto the stream.
	/// </summary>
	/// <param name="value">
	/// The byte pushed back.
	/// </param>
	public void Unread(int value)
	{
		// Only the position moves back; the value passed in is not written, so the stream's own
		// byte is read again.
		SeekBack(1);
	}

	/// <summary>
	/// Pushes the given bytes back onto the stream.
	/// </summary>
	/// <param name="bytes">
	/// The value of bytes parameter.
	/// </param>
	public void Unread(byte[] bytes)
	{
		SeekBack(bytes.Length);
	}

	/// <summary>
	/// Pushes part of the given bytes back onto the stream.
	/// </summary>
	/// <param name="bytes">
	/// The value of bytes parameter.
	/// </param>
	/// <param name="offset">
	/// The value of the offset parameter.
	/// </param>
	/// <param name="length">
	/// The value of the length parameter.
	/// </param>
	public void Unread(byte[] bytes, int offset, int length)
	{
		// Steps back by length minus offset; offset 2 and length 10 step back 8 bytes.
		SeekBack(length - offset);
	}
}
