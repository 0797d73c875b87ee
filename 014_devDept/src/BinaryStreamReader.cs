/*
 * Reads primitive values, length-prefixed strings and character runs from a ByteSource, decoding
 * text with one UTF-8 decoder that is kept across calls. Fixed-size values are loaded into the
 * shared byteBuffer by FillBuffer and then assembled in the byte order each method spells out; for
 * several types this is a permutation of the bytes rather than a simple order. Floats, doubles and
 * decimals are rearranged into a shared scratch array before conversion. When the source is a
 * BufferedByteSource, ReadInt32 and character reads take bytes straight from its buffer. Once
 * closed, stream is null and EnsureOpen makes the readers throw.
 */
using System;
using System.IO;
using System.Text;

internal sealed class BinaryStreamReader : IDisposable
{
	private ByteSource stream;		// The underlying stream.
	private byte[] byteBuffer;
	private Decoder decoder;

	private byte[] charBytes;
	private char[] singleChar;
	private char[] charBuffer;
	private int maxCharsSize;
	private bool is2BytesPerChar;
	private bool isBuffered;
	private byte[] scratch;
	private MemoryStream scratchStream;
	private BinaryReader scratchReader;

	/// <summary>
	/// The only path to the private constructor, so every instance uses UTF-8 and is2BytesPerChar
	/// is always false.
	/// </summary>
	public BinaryStreamReader(ByteSource input) : this(input, new UTF8Encoding())
	{
	}

	private BinaryStreamReader(ByteSource input, Encoding encoding)
	{
		if (input == null)
		{
			throw new ArgumentNullException();
		}
		if (encoding == null)
		{
			throw new ArgumentNullException();
		}

		if (!input.CanRead())
		{
			throw new ArgumentException();
		}

		stream = input;
		decoder = encoding.GetDecoder();
		// The most chars that 128 bytes can decode to; this sizes charBuffer for ReadString's
		// 128-byte chunks.
		maxCharsSize = encoding.GetMaxCharCount(128);
		// The floor of 16 lets byteBuffer also hold the 16 bytes that ReadDecimal loads through
		// FillBuffer.
		int minBufferSize = encoding.GetMaxByteCount(1);  // max bytes per one char
		if (minBufferSize < 16)
			minBufferSize = 16;

		byteBuffer = new byte[minBufferSize];
		charBuffer = null;
		charBytes = null;
		is2BytesPerChar = (encoding is UnicodeEncoding);
		// Decided once here; ReadInt32 and InternalReadChars cast stream to BufferedByteSource on
		// the strength of this flag.
		isBuffered = (stream is BufferedByteSource);
	}

	public ByteSource GetBaseStream() { return stream; }

	public void Close()
	{
		Dispose(true);
	}

	// Closes this reader and releases any system resources associated with the
	// reader. Following a call to Close, any operations on the reader
	// may raise exceptions. 
	// 
	private void Dispose(bool disposing)
	{
		if (disposing)
		{
			// stream is cleared before Close is called, so even if Close throws, EnsureOpen will
			// refuse further reads.
			ByteSource inp = stream;
			stream = null;
			if (inp != null)
				inp.Close();
		}
		stream = null;
		byteBuffer = null;
		decoder = null;
		charBytes = null;
		singleChar = null;
		charBuffer = null;
	}

	void IDisposable.Dispose()
	{
		Dispose(true);
	}

	// Returns the next available character and does not advance the byte or character position.
	public int PeekChar()
	{
		EnsureOpen();
		// Without seeking the position cannot be restored, so -1 is returned, the same value as
		// end of stream.
		if (!stream.CanSeek())
			return -1;

		long origPos = stream.GetPosition();
		int ch = ReadCharCode();
		stream.SetPosition(origPos);
		return ch;
	}

	// Reads the next character from the current stream and advances the current position of the stream by one character. 
	public int ReadCharCode()
	{
		EnsureOpen();
		return InternalReadOneChar();
	}

	public bool ReadBoolean()
	{
		FillBuffer(1);
		return byteBuffer[0] != 0;
	}

	public byte ReadByte()
	{
		EnsureOpen();
		// Reads directly from the source rather than through byteBuffer; -1 at end of stream is
		// turned into an exception.
		int b_ = stream.ReadByte();
		if (b_ == -1) throw new Exception();
		return (byte)b_;
	}

	public sbyte ReadSByte()
	{
		FillBuffer(1);
		return (sbyte)byteBuffer[0];
	}

	public char ReadChar()
	{
		int value = ReadCharCode();
		if (value == -1) throw new Exception();
		return (char)value;
	}

	// Constructs a Decimal from a byte buffer containing the default binary representation
	// of a decimal.
	private static decimal MakeDecimal(int lo, int mid, int hi, int flags)
	{
		// Bit 31 of flags is the sign and bits 16–23 hold the scale, which is decimal's own
		// layout.
		bool isNegative = (flags & int.MinValue) != 0;
		byte scale = (byte)(flags >> 16);
		return new decimal(lo, mid, hi, isNegative, scale);
	}

	internal static decimal DecimalFromBytes(byte[] buffer)
	{
		// Four little-endian Int32 words in the order lo, mid, hi, flags; the buffer must hold at
		// least 16 bytes.
		int lo = buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
		int mid = buffer[4] | (buffer[5] << 8) | (buffer[6] << 16) | (buffer[7] << 24);
		int hi = buffer[8] | (buffer[9] << 8) | (buffer[10] << 16) | (buffer[11] << 24);
		int flags = buffer[12] | (buffer[13] << 8) | (buffer[14] << 16) | (buffer[15] << 24);
		return MakeDecimal(lo, mid, hi, flags);
	}

	// Reads the next string from the current stream and advances the current position of the stream by 
	// the string length with respect to the encoding, in characters.
	public string ReadString()
	{
		int currPos = 0;
		int n;
		EnsureOpen();
		// A negative n comes from a prefix whose decoded value sets bit 31.
		n = Read7BitEncodedInt(); // Length of the string in bytes, not chars
		if (n < 0)
		{
			throw new IOException();
		}

		if (n == 0)
		{
			return string.Empty;
		}

		if (charBytes == null)
		{
			charBytes = new byte[128];
		}

		if (charBuffer == null)
		{
			charBuffer = new char[maxCharsSize];
		}

		StringBuilder sb = null;
		do
		{
			// Reads at most 128 bytes per pass to fit charBytes. The decoder keeps any multi-byte
			// character that is split between passes, and currPos counts bytes, not chars.
			int readLength = ((n - currPos) > 128) ? 128 : (n - currPos);

			int m = stream.Read(charBytes, 0, readLength);

			if (m == 0)
			{
				throw new Exception();
			}

			int charsRead = decoder.GetChars(charBytes, 0, m, charBuffer, 0);

			// Fast path: if the whole string arrived in the first read, no StringBuilder is
			// created.
			if (currPos == 0 && m == n)
			{ // Case for single string read
				return new string(charBuffer, 0, charsRead);
			}
			else
			{ // need to allocate a new string builder with lengh of whole string.
				if (sb == null)
				{
					sb = new StringBuilder(n);
				}
				sb.Append(charBuffer, 0, charsRead);
				currPos += m;
			}
		} while (currPos < n);

		return sb.ToString();
	}

	// Reads a specified maximum number of characters from the current stream, advances 
	// the current position of the stream by that number of characters, and returns the 
	// data as an array of characters. 
	public int ReadChars(char[] chars, int index, int count)
	{
		if (chars == null) throw new ArgumentNullException(StringTable.GetString(1542152749), StringTable.GetString(1542152920));
		if (index < 0) throw new ArgumentOutOfRangeException();
		if (count < 0) throw new ArgumentOutOfRangeException();
		// index + count must fit within chars.
		if (chars.Length - index < count) throw new ArgumentException();

		EnsureOpen();
		return InternalReadChars(chars, index, count);
	}

	/// <summary>
	/// Loops until count chars are decoded or the source ends, and returns how many were decoded.
	/// Each pass asks for as many bytes as chars remain (twice as many for a two-byte encoding),
	/// capped at 128. Since every UTF-8 char takes at least one byte, a pass never decodes more
	/// chars than remain.
	/// </summary>
	private int InternalReadChars(char[] buffer, int index, int count)
	{
		int charsRead = 0;
		int bytesRead;

		// Assumption: input array of size N will result in an output array of size <= N
		int charsRemaining = count;

		if (charBytes == null)
		{
			charBytes = new byte[128];
		}
		while (charsRemaining > 0)
		{

			bytesRead = charsRemaining;

			// We special-case Unicode because UTF-8 will return an incorrect value
			if (is2BytesPerChar)
			{
				bytesRead <<= 1;
			}

			if (bytesRead > 128)
			{
				bytesRead = 128;
			}
			if (isBuffered)
			{
				// Decodes straight from the source's buffer, starting at its old offset; Advance
				// returns how many bytes it actually consumed.
				BufferedByteSource source = (BufferedByteSource)stream;
				int oldpos = source.GetOffset();
				bytesRead = source.Advance(bytesRead);
				if (bytesRead == 0)
				{
					// At end of input the count decoded so far is returned, which can be less than
					// requested.
					return (count - charsRemaining);
				}
				charsRead = decoder.GetChars(source.GetBuffer(), oldpos, bytesRead, buffer, index);
			}
			else
			{
				bytesRead = stream.Read(charBytes, 0, bytesRead);
				if (bytesRead == 0)
				{
					return (count - charsRemaining);
				}

				charsRead = decoder.GetChars(charBytes, 0, bytesRead, buffer, index);
			}
			charsRemaining -= charsRead;
			index += charsRead;
		}

		return count;
	}

	// private helper methods 
	private int InternalReadOneChar()
	{
		// Feeds one byte at a time (two for a two-byte encoding) to the decoder until it yields a
		// char, so a three-byte UTF-8 character takes three passes; returns -1 if the source ends
		// first. If decoding throws, a seekable source is first moved back by the bytes consumed
		// in this call.
		int charsRead = 0;
		long posSav = 0;
		if (stream.CanSeek())
		{
			posSav = stream.GetPosition();
		}
		if (charBytes == null)
		{
			charBytes = new byte[128];
		}
		if (singleChar == null)
		{
			singleChar = new char[1];
		}

		do
		{
			int bytes = is2BytesPerChar ? 2 : 1;
			int ch = stream.ReadByte();
			charBytes[0] = (byte)ch;
			// At end of stream charBytes[0] holds 0xFF, but bytes becomes 0 so that byte is never
			// decoded.
			if (ch == -1) bytes = 0;
			if (bytes == 2)
			{
				ch = stream.ReadByte();
				charBytes[1] = (byte)ch;
				// If the second byte is missing, the first byte is decoded on its own.
				if (ch == -1) bytes = 1;
			}
			if (bytes == 0)
			{ // EOF
				return -1;
			}

			try
			{
				charsRead = decoder.GetChars(charBytes, 0, bytes, singleChar, 0);
			}
			catch
			{
				// Handle surrogate char   
				if (stream.CanSeek())
					stream.Seek((posSav - stream.GetPosition()), 1);

				// Throw 
				throw;
			}
		} while (charsRead == 0);

		return singleChar[0];
	}

	// Reads characters from the stream and advances the current position of the
	// stream in accordance with the Encoding used and the specific character
	// being read from the stream.

	public char[] ReadCharArray(int count)
	{
		EnsureOpen();
		if (count < 0)
			throw new ArgumentOutOfRangeException();

		char[] chars = new char[count];
		int n = InternalReadChars(chars, 0, count);
		if (n != count)
		{
			char[] copy = new char[n];
			// BlockCopy counts bytes, so n chars take 2 * n bytes.
			Buffer.BlockCopy(chars, 0, copy, 0, 2 * n);  // sizeof(char)
			chars = copy;
		}

		return chars;
	}

	// Reads bytes from the stream and advances the current position of the
	// stream by the number of bytes read. 
	 
	public int ReadIntoBuffer(byte[] buffer, int index, int count)
	{
		if (buffer == null)
			throw new ArgumentNullException();
		if (index < 0)
			throw new ArgumentOutOfRangeException();
		if (count < 0)
			throw new ArgumentOutOfRangeException();
		if (buffer.Length - index < count)
			throw new ArgumentException();

		EnsureOpen();

		return stream.Read(buffer, index, count);
	}

	private void EnsureOpen()
	{
		if (stream == null) throw new Exception();
	}

	// Reads a specified maximum number of bytes from the current stream into a 
	// byte array, beginning at the current byte position, and advances the 
	// current position of the stream by that number of bytes. 
	 
	public byte[] ReadByteArray(int count)
	{
		if (count < 0)
			throw new ArgumentOutOfRangeException();
		EnsureOpen();
		byte[] result = new byte[count];
		int numRead = 0;
		do
		{
			// Each read fills from numRead with the remaining count; a zero read stops the loop
			// and the array is trimmed to what arrived, so this returns short rather than
			// throwing.
			int n = stream.Read(result, numRead, count);
			if (n == 0)
				break;
			numRead += n;
			count -= n;
		} while (count > 0);

		if (numRead != result.Length)
		{
			// Trim array.  This should happen on EOF & possibly net streams.
			byte[] copy = new byte[numRead];
			Buffer.BlockCopy(result, 0, copy, 0, numRead);
			result = copy;
		}
		return result;
	}

	private void FillBuffer(int numBytes)
	{
		EnsureOpen();

		int bytesRead = 0;
		int n = 0;

		// Unlike ReadByteArray, every path here throws if the source ends before numBytes bytes
		// have been read.
		if (numBytes == 1)
		{
			n = stream.ReadByte();
			if (n == -1)
				throw new Exception();

			byteBuffer[0] = (byte)n;
			return;
		}

		do
		{
			n = stream.Read(byteBuffer, bytesRead, numBytes - bytesRead);
			if (n == 0)
			{
				throw new Exception();
			}
			bytesRead += n;
		} while (bytesRead < numBytes);
	}

	/// <summary>
	/// Little-endian base 128: each byte adds its low 7 bits at the next 7-bit position while its
	/// high bit is set. For example, 0xAC 0x02 gives 44 + (2 &lt;&lt; 7) = 300. Reaching a sixth
	/// byte throws FormatException.
	/// </summary>
	internal int Read7BitEncodedInt()
	{
		int count = 0;
		int shift = 0;
		byte b;
		// Read all bytes with high bit set, up to five bytes. 
		do
		{
			if (shift == 5 * 7)  // 5 bytes max per Int32, shift += 7
				throw new FormatException();
			b = ReadByte();
			count |= (b & 0x7F) << shift;
			shift += 7;
		} while ((b & 0x80) != 0); // high bit set

		return count;
	}

	// Reads a 4-byte signed integer from the current stream. The current position
	// of the stream is advanced by four.
	 
	public int ReadInt32()
	{
		// Unbuffered order: byte 3 is the most significant, then bytes 0, 1 and 2. So 01 02 03 04
		// gives 0x04010203.
		if (isBuffered)
		{
			return ((BufferedByteSource)stream).ReadInt32();
		}
		FillBuffer(4);
		return (byteBuffer[3] << 24) | (byteBuffer[1] << 8) | (byteBuffer[0] << 16) | byteBuffer[2];
	}

	// Reads a 4-byte unsigned integer from the current stream.
	public uint ReadUInt32()
	{
		FillBuffer(4);
		// Order from most to least significant is bytes 1, 3, 0, 2. So 01 02 03 04 gives
		// 0x02040103.
		return ((uint)byteBuffer[2] | ((uint)byteBuffer[0] << 8) | ((uint)byteBuffer[1] << 24) | ((uint)byteBuffer[3] << 16));
	}

	// Reads an 8-byte signed integer from the current stream. The  
	// current position of the stream is advanced by eight.
	public long ReadInt64()
	{
		FillBuffer(8);
		var a = byteBuffer;
		// Low word is bytes 4, 3, 2, 1 and high word is bytes 6, 5, 0, 7, each most significant
		// first; casting the low word to uint keeps a set top bit from sign-extending into the
		// high word.
		return (long)(((uint)(a[4] << 24 | a[2] << 8 | a[1] | a[3] << 16)) | ((ulong)(a[6] << 24 | a[0] << 8 | a[5] << 16 | a[7]) << 32));
	}

	// Reads an 8-byte unsigned integer from the current stream. 
	public ulong ReadUInt64()
	{
		FillBuffer(8);
		var a = byteBuffer;
		// Low word is bytes 1, 2, 6, 3 and high word is bytes 7, 4, 0, 5, each most significant
		// first.
		return (uint)(a[3] | a[6] << 8 | a[1] << 24 | a[2] << 16) | ((ulong)(a[4] << 16 | a[0] << 8 | a[5] | a[7] << 24) << 32);
	}

	// Reads a 2-byte signed integer from the current stream. The current
	// position of the stream is advanced by two.
	public short ReadInt16()
	{
		FillBuffer(2);
		var a = byteBuffer;
		// Byte 0 is the high byte and byte 1 the low byte; ReadUInt16 uses the same order.
		return (short)(a[1] | a[0] << 8);
	}

	// Reads a 2-byte unsigned integer from the current stream. The current
	// position of the stream is advanced by two.
	public ushort ReadUInt16()
	{
		FillBuffer(2);
		var a = byteBuffer;
		return (ushort)(a[1] | a[0] << 8);
	}

	private byte[] GetScratch()
	{
		byte[] buffer = scratch;
		if (buffer == null)
		{
			// One 16-byte array is shared by ReadSingle2, ReadDouble2 and ReadDecimal, and is
			// overwritten on each call.
			scratch = buffer = new byte[16];
		}
		return buffer;
	}

	// Reads a 4-byte floating point value from the current stream. The 
	// current position of the stream is advanced by four.
	public float ReadSingle2()
	{
		FillBuffer(4);
		var a = byteBuffer;
		var buffer = GetScratch();
		// Rearranged so that scratch[0..3] = a[2], a[0], a[3], a[1], which BinaryReader then reads
		// as a little-endian float.
		buffer[3] = a[1];
		buffer[2] = a[3];
		buffer[0] = a[2];
		buffer[1] = a[0];
		return GetScratchReader(buffer).ReadSingle();
	}

	// Reads an 8-byte floating point value from the current stream. The 
	// position of the stream is advanced by eight.
	public double ReadDouble2()
	{
		FillBuffer(8);
		var a = byteBuffer;
		var buffer = GetScratch();
		// scratch[0..7] ends up as a[4], a[7], a[2], a[5], a[6], a[1], a[3], a[0], which is then
		// read as a little-endian double.
		buffer[2] = a[2];
		buffer[0] = a[4];
		buffer[4] = a[6];
		buffer[7] = a[0];
		buffer[3] = a[5];
		buffer[5] = a[1];
		buffer[1] = a[7];
		buffer[6] = a[3];
		return GetScratchReader(buffer).ReadDouble();
	}

	// Reads a 16-byte decimal value from the current stream, with the low, middle, and high 32 bits
	// of the 96-bit integer and the sign and scale specified.  
	public decimal ReadDecimal()
	{
		FillBuffer(16);
		var a = byteBuffer;
		var buffer = GetScratch();
		// After this permutation, DecimalFromBytes reads scratch as the lo, mid, hi and flags
		// words.
		buffer[8] = a[2];
		buffer[6] = a[6];
		buffer[0] = a[5];
		buffer[4] = a[13];
		buffer[13] = a[9];
		buffer[1] = a[3];
		buffer[10] = a[10];
		buffer[9] = a[14];
		buffer[14] = a[4];
		buffer[11] = a[15];
		buffer[7] = a[7];
		buffer[5] = a[8];
		buffer[2] = a[0];
		buffer[3] = a[11];
		buffer[15] = a[1];
		buffer[12] = a[12];
		return DecimalFromBytes(buffer);
	}

	/// <summary>
	/// Creates the MemoryStream and BinaryReader once and reuses them. Rewinding before the write
	/// makes each call overwrite from offset 0 instead of appending; all 16 scratch bytes are
	/// written even though only 4 or 8 are read.
	/// </summary>
	private BinaryReader GetScratchReader(byte[] a)
	{
		MemoryStream ms = scratchStream;
		BinaryReader r = scratchReader;
		if (ms == null)
		{
			scratchStream = ms = new MemoryStream(8);
			scratchReader = r = new BinaryReader(ms);
		}
		else
		{
			r.BaseStream.Position = 0;
		}
		ms.Write(a, 0, a.Length);
		ms.Position = 0;
		return r;
	}
}
