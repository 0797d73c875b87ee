/*
 * Walks a chunk tree in a stream as its own enumerator of StreamChunk. Each MoveNext reads a
 * four-byte id and a four-byte size; for ids flagged isList or isRiff it reads a second id and
 * takes 4 off the size, then records the data offset. A caller steps into a container with
 * EnterContainer, so the next MoveNext reads from its data, and leaves with ExitContainer, which
 * pops it and seeks past its end; MoveNext also pops containers whose end it has reached.
 * Enumeration ends when the stack empties, and after that or after a rejected header every call
 * throws through CheckState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

internal sealed class RecordStream : IEnumerator<StreamChunk>, IEnumerable<StreamChunk>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Stream stream;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly long startPosition;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly BinaryReader reader;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Stack<StreamChunk> chunkStack;

	/// <summary>
	/// Set by EnterContainer so the next MoveNext starts inside the current chunk instead of after
	/// it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool enteringContainer;

	/// <summary>
	/// Once finished or failed is set, CheckState makes every later call throw, Reset included.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool finished;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool failed;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StreamChunk current;

	public RecordStream(Stream stream)
	{
		this.stream = stream;
		startPosition = stream.Position;
		reader = new BinaryReader(stream);
		chunkStack = new Stack<StreamChunk>();
	}

	/// <summary>
	/// Does nothing; the stream and the BinaryReader are left open.
	/// </summary>
	public void Dispose()
	{
	}

	public bool MoveNext()
	{
		CheckState();

		if (current != null)
		{
			long position = current.Offset();
			if (enteringContainer)
			{
				enteringContainer = false;
			}
			else
			{
				position += current.Length();
				// Chunks are padded to even offsets: data starting at 12 with length 5 ends at 17,
				// so the next header is read at 18.
				if ((position & 1L) != 0L)
				{
					position++;
				}
			}
			stream.Position = position;

			// Peek needs a non-empty stack, so once the first chunk is read a caller must call
			// EnterContainer before advancing.
			StreamChunk parent = chunkStack.Peek();
			long parentEnd = parent.Offset() + parent.Length();
			// Reaching the parent's end closes it and any ancestor ending there too. An empty stack
			// ends enumeration, and CheckState then rejects any further call.
			while (stream.Position >= parentEnd)
			{
				chunkStack.Pop();
				if (chunkStack.Count == 0)
				{
					break;
				}
				parent = chunkStack.Peek();
				parentEnd = parent.Offset() + parent.Length();
			}
			if (chunkStack.Count == 0)
			{
				finished = true;
				return false;
			}
		}

		SharpDX.Multimedia.FourCC id = reader.ReadUInt32();
		bool isList = id == (SharpDX.Multimedia.FourCC)StringTable.GetString(873913619);
		bool isRiff = id == (SharpDX.Multimedia.FourCC)StringTable.GetString(873913630);
		uint size = 0u;

		// The first id read must be the one flagged isRiff; anything else marks the stream failed
		// and throws.
		if (stream.Position == startPosition + 4L && !isRiff)
		{
			failed = true;
			throw new InvalidOperationException(StringTable.GetString(873913605));
		}

		size = reader.ReadUInt32();
		if (isList | isRiff)
		{
			// A root size larger than the stream length minus its 8 header bytes is rejected the
			// same way.
			if (isRiff && size > stream.Length - 8L)
			{
				failed = true;
				throw new InvalidOperationException(StringTable.GetString(873913605));
			}
			// The size counted the second four-byte id read next, so 4 is subtracted to leave the
			// data length.
			size -= 4u;
			id = reader.ReadUInt32();
		}

		current = new StreamChunk(stream, id, size, (uint)stream.Position, isList, isRiff);
		return true;
	}

	private void CheckState()
	{
		if (finished)
		{
			throw new InvalidOperationException(StringTable.GetString(873913700));
		}
		if (failed)
		{
			throw new InvalidOperationException(StringTable.GetString(873913675));
		}
	}

	/// <summary>
	/// Returns the live stack, so a caller's changes affect later MoveNext and ExitContainer calls.
	/// </summary>
	public Stack<StreamChunk> GetNesting()
	{
		return chunkStack;
	}

	public void Reset()
	{
		CheckState();
		// Rewinds to the start position and clears current; the nesting stack is left as it is.
		current = null;
		stream.Position = startPosition;
	}

	public void ExitContainer()
	{
		CheckState();
		StreamChunk chunk = chunkStack.Pop();
		stream.Position = chunk.Offset() + chunk.Length();
	}

	public void EnterContainer()
	{
		CheckState();
		chunkStack.Push(current);
		enteringContainer = true;
	}

	public IList<StreamChunk> ToList()
	{
		List<StreamChunk> chunks = new List<StreamChunk>();
		foreach (StreamChunk chunk in this)
		{
			chunks.Add(chunk);
		}
		return chunks;
	}

	public StreamChunk Current
	{
		get
		{
			CheckState();
			return current;
		}
	}

	/// <summary>
	/// Returns this same object, so every enumeration shares one position and nesting state.
	/// </summary>
	public IEnumerator<StreamChunk> GetEnumerator()
	{
		return this;
	}

	object IEnumerator.Current
	{
		get
		{
			CheckState();
			return Current;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
