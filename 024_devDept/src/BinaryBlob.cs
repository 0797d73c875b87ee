using System;
using System.Diagnostics;
using System.IO;

internal sealed partial class BinaryBlob : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte[] data;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool signed;

	public BinaryBlob(MemoryHandle source)
	{
		// The buffer is sized from the handle's full length and filled from offset zero.
		SetData(new byte[source.Length]);
		source.Read(GetData(), 0, GetData().Length);
	}

	public BinaryBlob(Stream source)
	{
		// Only the bytes from the current position to the end are copied; the cast to int fails
		// for streams longer than int.MaxValue.
		int num = (int)(source.Length - source.Position);
		byte[] destination = new byte[num];
		// A single Read call is used, so a stream that returns fewer bytes leaves the tail of the
		// buffer zeroed.
		source.Read(destination, 0, num);
		SetData(destination);
	}

	public BinaryBlob(byte[] source)
	{
		SetData(source);
	}

	public BinaryBlob(nint address, int byteCount)
	{
		SetData(new byte[byteCount]);
		NativeMemory.Copy<byte>(address, GetData(), 0, GetData().Length);
	}

	protected internal BinaryBlob(NativeBuffer2 output)
	{
		// The native buffer is copied into managed memory and then disposed, so the blob never
		// keeps a pointer into it.
		SetData(new byte[(int)output.GetLength()]);
		NativeMemory.Copy<byte>(output.GetPointer(), GetData(), 0, GetData().Length);
		output.Dispose();
	}

	public byte[] GetData()
	{
		return data;
	}

	private void SetData(byte[] value)
	{
		data = value;
	}

	public static SignResult SignBytes(byte[] source, string destination, RecordHandle record, SignKey key, NameValuePair[] entries, IContentStream content, string path, SignFlags flags, MemoryHandle extra)
	{
		return SignBytesNamed(source, (string)null, destination, record, key, entries, content, path, flags, extra);
	}

	public static SignResult SignNative(nint source, int fileSize, string sourceName, string destination, RecordHandle record, SignKey key, NameValuePair[] entries, IContentStream content, string path, SignFlags flags, MemoryHandle extra)
	{
		if (string.IsNullOrWhiteSpace(destination))
		{
			throw new ArgumentNullException(StringTable.Get(873902606));
		}
		// A source name is required unless the destination starts with one of two known prefixes,
		// compared in upper case.
		if (!destination.ToUpperInvariant().StartsWith(StringTable.Get(873902709)) && !destination.ToUpperInvariant().StartsWith(StringTable.Get(873902691)) && string.IsNullOrWhiteSpace(sourceName))
		{
			throw new ArgumentNullException(StringTable.Get(873902702));
		}
		NativeBuffer2 output = null;
		NativeBuffer2 message = null;
		// A missing extra buffer is passed as a zero address with a zero length, so the native
		// side sees both as empty.
		ComInterface2 status = NativeSigner.Sign(source, (BoxedValue)fileSize, path, NormalizeEntries(entries), content, sourceName, destination, record, key, flags, extra != null ? extra.GetAddress() : IntPtr.Zero, (BoxedValue)(extra != null ? (int)extra.Length : 0), out output, out message);
		// On failure with a message, the exception is thrown only when the feature flag is on;
		// otherwise the failure is returned inside the result.
		if (status.IsFailure())
		{
			if (message != null)
			{
				if (FeatureFlags.CacheEnabled)
				{
					throw new SigningException(status, NativeMemory.ToText(message));
				}
			}
			else
			{
				throw new CodedException(status);
			}
		}
		// The output blob is null when the native call produced no buffer.
		return new SignResult((output == null) ? null : new BinaryBlob(output), status, NativeMemory.ToText(message));
	}

	public static SignResult SignBytesSimple(byte[] source, string destination, RecordHandle record, SignKey key, string path)
	{
		return SignBytesNamed(source, (string)null, destination, record, key, (NameValuePair[])null, (IContentStream)null, path, SignFlags.None, (MemoryHandle)null);
	}

	public static SignResult SignBytesNamed(byte[] source, string sourceName, string destination, RecordHandle record, SignKey key, string path)
	{
		return SignBytesNamed(source, sourceName, destination, record, key, (NameValuePair[])null, (IContentStream)null, path, SignFlags.None, (MemoryHandle)null);
	}

	public static SignResult SignText(string path, string destination, RecordHandle record, SignKey key, NameValuePair[] entries, IContentStream content)
	{
		return SignTextNamed(path, (string)null, destination, record, key, entries, content);
	}

	public static SignResult SignTextNamed(string path, string sourceName, string destination, RecordHandle record, SignKey key, NameValuePair[] entries, IContentStream content)
	{
		return SignTextNamed(FileApi.ReadAllText(path), sourceName, destination, record, key, entries, content, path, SignFlags.None, (MemoryHandle)null);
	}

	public bool IsSigned()
	{
		return signed;
	}

	private void SetSigned(bool value)
	{
		signed = value;
	}

	public string Describe()
	{
		return Describe(SignOptions.None, (string)null);
	}

	public string Describe(SignOptions options)
	{
		return Describe(options, (string)null);
	}

	public static BinaryBlob FromStream(Stream source)
	{
		return new BinaryBlob(NativeMemory.ReadAll(source));
	}

	public void WriteTo(Stream destination)
	{
		// An empty blob writes nothing to the destination.
		if (GetData().Length == 0)
		{
			return;
		}
		destination.Write(GetData(), 0, GetData().Length);
	}

	public static string Verify(byte[] source, NameValuePair[] entries, IContentStream content, string sourceName)
	{
		string message = null;
		return Verify(source, entries, content, out message, sourceName);
	}

	public static string VerifyNative(nint source, int fileSize, NameValuePair[] entries, IContentStream content, out string message, string sourceName)
	{
		NativeBuffer2 output = null;
		NativeBuffer2 details = null;
		message = null;
		try
		{
			// The out buffers are assigned by the native call, so a message buffer can already be
			// filled when it throws.
			NativeSigner.Verify(source, (BoxedValue)fileSize, sourceName, NormalizeEntries(entries), content, out output, out details);
		}
		catch (CodedException ex)
		{
			// When the native side supplied details, the coded error is rethrown as a signing
			// error carrying that text; otherwise the original exception propagates.
			if (details != null)
			{
				message = NativeMemory.ToText(details);
				throw new SigningException(ex.GetErrorCode(), message);
			}
			throw;
		}
		return NativeMemory.ToText(output);
	}

	public static string Encode(string sourceName)
	{
		string message = null;
		if (sourceName == null)
		{
			throw new ArgumentNullException(StringTable.Get(873902671));
		}
		string text = FileApi.ReadAllText(sourceName);
		// An empty or null file content is rejected before any bytes are encoded.
		if (string.IsNullOrEmpty(text))
		{
			throw new ArgumentNullException(StringTable.Get(873902778));
		}
		return Verify(EncodingBase.Default.GetBytes(text), (NameValuePair[])null, (IContentStream)null, out message, sourceName);
	}

	public static string Encode(string sourceName, NameValuePair[] entries, IContentStream content)
	{
		string message = null;
		return EncodeChecked(sourceName, entries, content, out message);
	}

	public static string EncodeChecked(string sourceName, NameValuePair[] entries, IContentStream content, out string message)
	{
		if (sourceName == null)
		{
			throw new ArgumentNullException(StringTable.Get(873902753));
		}
		return Verify(FileApi.ReadAllText(sourceName), entries, content, out message, string.Empty);
	}

	public static implicit operator byte[](BinaryBlob blob)
	{
		return blob.GetData();
	}

	public static BinaryBlob Wrap(Stream source)
	{
		return new BinaryBlob(source);
	}

	public static BinaryBlob FromText(string path)
	{
		return new BinaryBlob(FileApi.ReadAllBytes(path));
	}

	/// <summary>
	/// The native side expects the list to end with an entry whose name and value are both null;
	/// null or empty input becomes null.
	/// </summary>
	internal static NameValuePair[] NormalizeEntries(NameValuePair[] source)
	{
		if (source == null)
		{
			return null;
		}
		if (source.Length == 0)
		{
			return null;
		}
		// A list that already ends with the null pair is returned as is, so the terminator is
		// never added twice.
		if (source[source.Length - 1].Name == null && source[source.Length - 1].Value == null)
		{
			return source;
		}
		// For example, three entries become a new array of four with the null pair last; the
		// caller's array is not modified.
		NameValuePair[] array = new NameValuePair[source.Length + 1];
		Array.Copy(source, array, source.Length);
		array[source.Length] = new NameValuePair(null, null);
		return array;
	}

	public void Dispose()
	{
	}

	/// <summary>
	/// Reads the chunk table of a compiled shader container: the chunk count is at byte 28 and each
	/// chunk's offset follows from byte 32, four bytes per entry.
	/// </summary>
	public HeaderInfo ReadHeader()
	{
		byte[] bytes = GetData();
		uint chunkCount = BitConverter.ToUInt32(bytes, 28);
		int programChunk = -1;
		int signatureChunk = -1;
		for (int index = 0; index < chunkCount; index++)
		{
			int offset = BitConverter.ToInt32(bytes, 32 + 4 * index);
			ResourceOwner tag = (ResourceOwner)BitConverter.ToUInt32(bytes, offset);
			// Either of two tags marks the program chunk; if both appear, the later one wins.
			if (tag == (ResourceOwner)StringTable.Get(873902764) || tag == (ResourceOwner)StringTable.Get(873902747))
			{
				programChunk = offset;
			}
			if (tag == (ResourceOwner)StringTable.Get(873902726))
			{
				signatureChunk = offset;
			}
		}
		if (programChunk == -1)
		{
			throw new ArgumentException(StringTable.Get(873902733));
		}
		// The version word sits 8 bytes into the program chunk: bits 0 to 3 give the minor
		// version, bits 4 to 7 the major, and bits 16 to 31 the shader kind.
		int version = BitConverter.ToInt32(bytes, programChunk + 8);
		int minor = ExtractBits(version, 0, 3);
		int major = ExtractBits(version, 4, 7);
		ImageMachine kind = (ImageMachine)ExtractBits(version, 16, 31);
		int variant = 0;
		int extra = 0;
		// The signature scan runs only for version 4.0 and only when a signature chunk exists;
		// otherwise variant and extra stay zero.
		if (signatureChunk != -1 && major == 4 && minor == 0)
		{
			byte low = (byte)((kind == ImageMachine.Vertex) ? 254 : 255);
			byte high = byte.MaxValue;
			// The chunk end is its start plus the 8-byte chunk header plus the size stored at
			// offset 4.
			long end = signatureChunk + 8 + BitConverter.ToUInt32(bytes, signatureChunk + 4);
			for (int position = signatureChunk + 16; position < end; position += 4)
			{
				if (bytes[position + 2] == low && bytes[position + 3] == high)
				{
					// The first element whose bytes 2 and 3 match sets the variant to 3 when its
					// first byte is 1, and to 1 otherwise.
					variant = (bytes[position] == 1) ? 3 : 1;
					break;
				}
			}
			extra = 9;
		}
		return new HeaderInfo(kind, major, minor, extra, variant);
	}

	/// <summary>
	/// Bounds are inclusive; for example bits 4 to 7 of 0x45 give mask 0xF0 and result 4.
	/// </summary>
	private static int ExtractBits(int value, int from, int to)
	{
		int mask = 0;
		for (int bit = from; bit <= to; bit++)
		{
			mask |= 1 << bit;
		}
		return (value & mask) >> from;
	}
}
