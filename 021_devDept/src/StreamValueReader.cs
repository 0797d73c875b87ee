/*
 * Reads bytes, chars, length-prefixed strings and numeric values from an IByteSource, in the style
 * of BinaryReader. Text is decoded with UTF-8 by default, and the decoder keeps partial characters
 * between reads. Fixed-width numbers are read into a shared buffer by FillBuffer and then put
 * together in the byte orders each method defines. Floating-point values are rearranged into a
 * scratch array and read back through a scratch BinaryReader. When the source is a MemoryBuffer,
 * some reads work directly on its data. Once Close or Dispose runs, every read that checks
 * EnsureOpen throws.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.IO;
using System.Text;

internal sealed class StreamValueReader : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IByteSource source;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte[] buffer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Text.Decoder decoder;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte[] charBytes;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private char[] singleChar;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private char[] charBuffer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int maxCharsSize;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool twoBytesPerChar;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isMemoryBuffer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte[] scratchBytes;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private MemoryStream scratchStream;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BinaryReader scratchReader;

	public StreamValueReader(IByteSource input)
		: this(input, new UTF8Encoding())
	{
	}

	private StreamValueReader(IByteSource input, System.Text.Encoding encoding)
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
		source = input;
		decoder = encoding.GetDecoder();
		// Enough chars for one 128-byte chunk, the largest chunk ReadString decodes at once.
		maxCharsSize = encoding.GetMaxCharCount(128);
		int bufferSize = encoding.GetMaxByteCount(1);
		// Kept at 16 bytes or more so FillBuffer(16) in ReadDecimal fits.
		if (bufferSize < 16)
		{
			bufferSize = 16;
		}
		buffer = new byte[bufferSize];
		charBuffer = null;
		charBytes = null;
		// Only UTF-16 (UnicodeEncoding) reads two bytes per char. The default UTF-8 does not.
		twoBytesPerChar = encoding is System.Text.UnicodeEncoding;
		// Turns on the direct MemoryBuffer paths in InternalReadChars and ReadInt32.
		isMemoryBuffer = source is MemoryBuffer;
	}

	public IByteSource GetSource()
	{
		return source;
	}

	public void Close()
	{
		Dispose(true);
	}

	private void Dispose(bool disposing)
	{
		// The source is closed only when disposing. All fields are then nulled so EnsureOpen fails
		// on later use.
		if (disposing)
		{
			IByteSource current = source;
			source = null;
			if (current != null)
			{
				current.Close();
			}
		}
		source = null;
		buffer = null;
		decoder = null;
		charBytes = null;
		singleChar = null;
		charBuffer = null;
	}

	void IDisposable.Dispose()
	{
		Dispose(true);
	}

	public int PeekChar()
	{
		EnsureOpen();
		// Peeking needs to rewind, so an unseekable source reports -1 without reading.
		if (!source.CanSeek())
		{
			return -1;
		}
		long position = source.ReadPosition();
		int value = ReadCodePoint();
		source.SetPosition(position);
		return value;
	}

	public int ReadCodePoint()
	{
		EnsureOpen();
		return InternalReadOneChar();
	}

	public bool ReadBoolean()
	{
		FillBuffer(1);
		// Any nonzero byte reads as true.
		return buffer[0] != 0;
	}

	public byte ReadByte()
	{
		EnsureOpen();
		int value = source.ReadByte();
		if (value == -1)
		{
			throw new Exception();
		}
		return (byte)value;
	}

	public sbyte ReadSByte()
	{
		FillBuffer(1);
		return (sbyte)buffer[0];
	}

	public char ReadChar()
	{
		int value = ReadCodePoint();
		if (value == -1)
		{
			throw new Exception();
		}
		return (char)value;
	}

	private static decimal DecimalFromParts(int low, int mid, int high, int flags)
	{
		// The sign is bit 31 of flags, and the scale is bits 16 to 23, which the byte cast
		// truncates to. The decimal constructor rejects a scale above 28.
		bool isNegative = (flags & -2147483648) != 0;
		byte scale = (byte)(flags >> 16);
		return new decimal(low, mid, high, isNegative, scale);
	}

	internal static decimal DecimalFromBytes(byte[] bytes)
	{
		// Each 32-bit part is read little-endian from four consecutive bytes: low, mid, high, then
		// flags.
		int low = bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | (bytes[3] << 24);
		int mid = bytes[4] | (bytes[5] << 8) | (bytes[6] << 16) | (bytes[7] << 24);
		int high = bytes[8] | (bytes[9] << 8) | (bytes[10] << 16) | (bytes[11] << 24);
		int flags = bytes[12] | (bytes[13] << 8) | (bytes[14] << 16) | (bytes[15] << 24);
		return DecimalFromParts(low, mid, high, flags);
	}

	public string ReadString()
	{
		int length;
		int totalRead = 0;
		EnsureOpen();
		// The prefix is the string's length in bytes, not chars.
		length = Read7BitEncodedInt();
		if (length < 0)
		{
			throw new System.IO.IOException();
		}
		if (length == 0)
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
		System.Text.StringBuilder builder = null;
		do
		{
			// Reads at most 128 bytes per pass. A multibyte character split across passes is held
			// by the decoder until its remaining bytes arrive.
			int readLength = ((length - totalRead) > 128) ? 128 : (length - totalRead);
			int bytesRead = source.Read(charBytes, 0, readLength);
			// The source ending before the announced length is an error.
			if (bytesRead == 0)
			{
				throw new Exception();
			}
			int charsRead = decoder.GetChars(charBytes, 0, bytesRead, charBuffer, 0);
			// If the whole string arrives in the first read, it is built straight from charBuffer
			// without a StringBuilder.
			if ((totalRead == 0) && (bytesRead == length))
			{
				return new string(charBuffer, 0, charsRead);
			}
			if (builder == null)
			{
				builder = new System.Text.StringBuilder(length);
			}
			builder.Append(charBuffer, 0, charsRead);
			totalRead += bytesRead;
		}
		while (totalRead < length);
		return builder.ToString();
	}

	public int Read(char[] chars, int index, int count)
	{
		if (chars == null)
		{
			throw new ArgumentNullException(StringResolver.Lookup(966134952), StringResolver.Lookup(966134947));
		}
		if (index < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		if ((chars.Length - index) < count)
		{
			throw new ArgumentException();
		}
		EnsureOpen();
		return InternalReadChars(chars, index, count);
	}

	private int InternalReadChars(char[] chars, int index, int count)
	{
		int charsRead = 0;
		int bytesToRead = 0;
		int remaining = count;
		if (charBytes == null)
		{
			charBytes = new byte[128];
		}
		while (remaining > 0)
		{
			bytesToRead = remaining;
			// The requested chars are turned into a byte count: doubled for UTF-16 and capped at
			// the 128-byte chunk.
			if (twoBytesPerChar)
			{
				bytesToRead = bytesToRead << 1;
			}
			if (bytesToRead > 128)
			{
				bytesToRead = 128;
			}
			if (isMemoryBuffer)
			{
				MemoryBuffer memory = (MemoryBuffer)source;
				int position = memory.GetCursor();
				// Advance returns how many bytes it actually moved past. The decoder then reads
				// them in place from the cursor position saved before the move.
				bytesToRead = memory.Advance(bytesToRead);
				if (bytesToRead == 0)
				{
					// At the end of the source, returns how many chars were read so far, which can
					// be fewer than requested.
					return count - remaining;
				}
				charsRead = decoder.GetChars(memory.GetBuffer(), position, bytesToRead, chars, index);
			}
			else
			{
				bytesToRead = source.Read(charBytes, 0, bytesToRead);
				if (bytesToRead == 0)
				{
					return count - remaining;
				}
				charsRead = decoder.GetChars(charBytes, 0, bytesToRead, chars, index);
			}
			remaining = remaining - charsRead;
			index = index + charsRead;
		}
		return count;
	}

	private int InternalReadOneChar()
	{
		int charsRead = 0;
		long position;
		int byteCount = 0;
		position = 0;
		if (source.CanSeek())
		{
			position = source.ReadPosition();
		}
		if (charBytes == null)
		{
			charBytes = new byte[128];
		}
		if (singleChar == null)
		{
			singleChar = new char[1];
		}
		// Feeds one byte, or two for UTF-16, per pass until the decoder produces a char. A
		// three-byte UTF-8 character takes three passes.
		while (charsRead == 0)
		{
			byteCount = twoBytesPerChar ? 2 : 1;
			int value = source.ReadByte();
			charBytes[0] = (byte)value;
			if (value == -1)
			{
				byteCount = 0;
			}
			if (byteCount == 2)
			{
				value = source.ReadByte();
				charBytes[1] = (byte)value;
				if (value == -1)
				{
					// A missing second byte leaves a single byte to decode.
					byteCount = 1;
				}
			}
			if (byteCount == 0)
			{
				return -1;
			}
			try
			{
				charsRead = decoder.GetChars(charBytes, 0, byteCount, singleChar, 0);
			}
			catch
			{
				if (source.CanSeek())
				{
					// On a decode error, a seekable source is moved back to where this read
					// started: a relative seek by the difference, from the current position.
					source.Seek(position - source.ReadPosition(), 1);
				}
				throw;
			}
		}
		return singleChar[0];
	}

	public char[] ReadChars(int count)
	{
		EnsureOpen();
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		char[] result = new char[count];
		int charsRead = InternalReadChars(result, 0, count);
		// Reading stopped early, so the result is trimmed. BlockCopy counts bytes, hence 2 bytes
		// per char.
		if (charsRead != count)
		{
			char[] copy = new char[charsRead];
			System.Buffer.BlockCopy(result, 0, copy, 0, 2 * charsRead);
			result = copy;
		}
		return result;
	}

	public int Read(byte[] bytes, int index, int count)
	{
		if (bytes == null)
		{
			throw new ArgumentNullException();
		}
		if (index < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		if ((bytes.Length - index) < count)
		{
			throw new ArgumentException();
		}
		EnsureOpen();
		return source.Read(bytes, index, count);
	}

	private void EnsureOpen()
	{
		if (source == null)
		{
			throw new Exception();
		}
	}

	public byte[] ReadBytes(int count)
	{
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		EnsureOpen();
		byte[] result = new byte[count];
		int index = 0;
		do
		{
			// Repeats until count bytes arrive or the source returns 0. A short result is trimmed
			// to what was read.
			int bytesRead = source.Read(result, index, count);
			if (bytesRead == 0)
			{
				break;
			}
			index += bytesRead;
			count -= bytesRead;
		}
		while (count > 0);
		if (index != result.Length)
		{
			byte[] copy = new byte[index];
			System.Buffer.BlockCopy(result, 0, copy, 0, index);
			result = copy;
		}
		return result;
	}

	private void FillBuffer(int count)
	{
		EnsureOpen();
		int bytesRead = 0;
		int read = 0;
		// A single byte is read with ReadByte, and reaching the end throws.
		if (count == 1)
		{
			read = source.ReadByte();
			if (read == -1)
			{
				throw new Exception();
			}
			buffer[0] = (byte)read;
			return;
		}
		// Multibyte values must be read in full, so the loop continues until count bytes arrive
		// and throws if the source ends first.
		do
		{
			read = source.Read(buffer, bytesRead, count - bytesRead);
			if (read == 0)
			{
				throw new Exception();
			}
			bytesRead += read;
		}
		while (bytesRead < count);
	}

	internal int Read7BitEncodedInt()
	{
		int result = 0;
		int shift = 0;
		byte value;
		do
		{
			// Each byte adds 7 bits, and its high bit signals that another byte follows. A fifth
			// byte with the high bit set throws. Example: 0x96 0x01 gives 0x16 | (1 << 7) = 150.
			if (shift == 35)
			{
				throw new FormatException();
			}
			value = ReadByte();
			result = result | ((value & 127) << shift);
			shift = shift + 7;
		}
		while ((value & 128) != 0);
		return result;
	}

	public int ReadInt32()
	{
		if (isMemoryBuffer)
		{
			return ((MemoryBuffer)source).ReadLittleEndianInt32();
		}
		FillBuffer(4);
		// Bytes 01 02 03 04 give 0x03020401: byte 2 is the top byte, then byte 1, byte 3 and byte
		// 0.
		return ((buffer[3] << 8) | (buffer[2] << 24)) | buffer[0] | (buffer[1] << 16);
	}

	public uint ReadUInt32()
	{
		FillBuffer(4);
		// Bytes 01 02 03 04 give 0x04030102: byte 3 is the top byte, then byte 2, byte 0 and byte
		// 1.
		return (uint)((buffer[2] << 16) | (buffer[3] << 24) | (buffer[0] << 8) | buffer[1]);
	}

	public long ReadInt64()
	{
		FillBuffer(8);
		byte[] bytes;
		uint low;
		long high;
		bytes = buffer;
		// The low word takes bytes 6, 0, 7 and 4 from top to bottom. The high word takes bytes 2,
		// 5, 1 and 3 and is shifted up 32 bits.
		low = (uint)(bytes[4] | (bytes[7] << 8) | (bytes[0] << 16) | (bytes[6] << 24));
		high = (long)((bytes[5] << 16) | (bytes[1] << 8) | (bytes[2] << 24) | bytes[3]) << 32;
		return low | high;
	}

	public ulong ReadUInt64()
	{
		FillBuffer(8);
		byte[] bytes;
		uint low;
		ulong high;
		bytes = buffer;
		// The low word takes bytes 3, 0, 6 and 2 from top to bottom. The high word takes bytes 4,
		// 1, 7 and 5.
		low = (uint)((bytes[3] << 24) | bytes[2] | (bytes[6] << 8) | (bytes[0] << 16));
		high = (ulong)(((bytes[1] << 16) | bytes[5] | (bytes[4] << 24) | (bytes[7] << 8))) << 32;
		return low | high;
	}

	public short ReadInt16()
	{
		FillBuffer(2);
		byte[] bytes;
		bytes = buffer;
		// Reads big-endian: byte 0 is the high byte.
		return (short)((bytes[0] << 8) | bytes[1]);
	}

	public ushort ReadUInt16()
	{
		FillBuffer(2);
		byte[] bytes;
		bytes = buffer;
		// Reads little-endian: byte 1 is the high byte.
		return (ushort)((bytes[1] << 8) | bytes[0]);
	}

	private byte[] GetScratchBytes()
	{
		byte[] scratch = scratchBytes;
		if (scratch == null)
		{
			// One lazily created 16-byte array is shared by the float, double and decimal readers.
			scratch = (scratchBytes = new byte[16]);
		}
		return scratch;
	}

	public float ReadSingle2()
	{
		FillBuffer(4);
		byte[] bytes = buffer;
		byte[] scratch = GetScratchBytes();
		// Reorders the bytes to 1, 2, 3, 0 so the little-endian ReadSingle sees the value in its
		// expected order.
		scratch[1] = bytes[2];
		scratch[0] = bytes[1];
		scratch[3] = bytes[0];
		scratch[2] = bytes[3];
		return GetScratchReader(scratch).ReadSingle();
	}

	public double ReadDouble2()
	{
		FillBuffer(8);
		byte[] bytes = buffer;
		byte[] scratch = GetScratchBytes();
		// Reorders the bytes to 3, 6, 0, 4, 2, 5, 7, 1 before the little-endian ReadDouble.
		scratch[1] = bytes[6];
		scratch[2] = bytes[0];
		scratch[5] = bytes[5];
		scratch[7] = bytes[1];
		scratch[4] = bytes[2];
		scratch[0] = bytes[3];
		scratch[3] = bytes[4];
		scratch[6] = bytes[7];
		return GetScratchReader(scratch).ReadDouble();
	}

	public decimal ReadDecimal()
	{
		FillBuffer(16);
		byte[] bytes = buffer;
		byte[] scratch = GetScratchBytes();
		// Rearranges all 16 bytes into the little-endian low, mid, high and flags layout that
		// DecimalFromBytes expects.
		scratch[14] = bytes[13];
		scratch[9] = bytes[1];
		scratch[0] = bytes[3];
		scratch[5] = bytes[15];
		scratch[8] = bytes[6];
		scratch[7] = bytes[2];
		scratch[3] = bytes[8];
		scratch[1] = bytes[4];
		scratch[12] = bytes[12];
		scratch[13] = bytes[14];
		scratch[15] = bytes[5];
		scratch[6] = bytes[0];
		scratch[2] = bytes[9];
		scratch[10] = bytes[7];
		scratch[11] = bytes[10];
		scratch[4] = bytes[11];
		return DecimalFromBytes(scratch);
	}

	private BinaryReader GetScratchReader(byte[] bytes)
	{
		System.IO.MemoryStream stream = scratchStream;
		BinaryReader reader = scratchReader;
		if (stream == null)
		{
			scratchStream = stream = new System.IO.MemoryStream(8);
			scratchReader = reader = new BinaryReader(stream);
		}
		else
		{
			// The scratch stream is reused: it is rewound and then overwritten with all 16 scratch
			// bytes before being rewound again for the read.
			reader.BaseStream.Position = 0;
		}
		stream.Write(bytes, 0, bytes.Length);
		stream.Position = 0;
		return reader;
	}
}
