using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
internal sealed class ZlibFilter : IDataTransform
{
	private readonly bool isComplete = true;

	public bool IsComplete()
	{
		return isComplete;
	}

	public byte[] Transform(IReadOnlyList<byte> data, PropertyMap parameters, int generation)
	{
		if (data == null)
		{
			throw new global::System.ArgumentNullException(StringTable.lha(873864997));
		}
		PropertyMap decodeParameters = ParamFactory.FindElement(parameters, generation);
		int predictor = ItemLookupExtensions.GetIntOrDefault(decodeParameters, InternedString.Key386, -1);
		byte[] array = data.ToArray();
		byte[] array2;
		try
		{
			array2 = Inflate(array);
			// A predictor of -1 means the setting is absent, so the inflated bytes are returned as
			// they are.
			if (predictor == -1)
			{
				return array2;
			}
			// Each setting has a default: 1, 8 and 1, and the first one is capped at 32.
			int imageRow = global::System.Math.Min(ItemLookupExtensions.GetIntOrDefault(decodeParameters, InternedString.Key96, 1), 32);
			int imageColumn = ItemLookupExtensions.GetIntOrDefault(decodeParameters, InternedString.Key42, 8);
			int defaultColumnAddition = ItemLookupExtensions.GetIntOrDefault(decodeParameters, InternedString.Key98, 1);
			return PredictorApplier.Unfilter(array2, predictor, imageRow, imageColumn, defaultColumnAddition);
		}
		catch
		{
			return array;
		}
	}

	private byte[] Inflate(byte[] data)
	{
		using MemoryStream memoryStream = new MemoryStream(data);
		using MemoryStream memoryStream2 = new MemoryStream();
		// Skips the two-byte zlib header because DeflateStream reads raw deflate data. The
		// trailing checksum is not read.
		memoryStream.ReadByte();
		memoryStream.ReadByte();
		try
		{
			using DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress);
			deflateStream.CopyTo(memoryStream2);
			return memoryStream2.ToArray();
		}
		catch (InvalidDataException ex)
		{
			throw new ProcessingException(StringTable.lha(873864976), ex);
		}
	}

	public byte[] Deflate(Stream source, PropertyMap parameters, int generation)
	{
		MemoryStream memoryStream = new MemoryStream();
		try
		{
			source.CopyTo(memoryStream);
		}
		finally
		{
			if (memoryStream != null)
			{
				((global::System.IDisposable)memoryStream).Dispose();
			}
		}
		// ToArray is valid after the Dispose above, because MemoryStream keeps its buffer.
		byte[] array = memoryStream.ToArray();
		MemoryStream memoryStream2 = new MemoryStream();
		try
		{
			using (DeflateStream deflateStream = new DeflateStream(memoryStream2, CompressionLevel.Fastest))
			{
				deflateStream.Write(array, 0, array.Length);
				// Close flushes the last deflate block. MemoryStream.ToArray still works after the
				// stream is closed.
				deflateStream.Close();
				byte[] array2 = memoryStream2.ToArray();
				// The output is a zlib wrapper: a 2-byte header, the raw deflate data, then a
				// 4-byte Adler-32. For example, 10 compressed bytes give 16 bytes in total.
				byte[] array3 = new byte[2 + array2.Length + 4];
				array3[0] = 120;
				array3[1] = 1;
				global::System.Array.Copy(array2, 0, array3, 2, array2.Length);
				int checksum = Checksum.Adler32(array);
				int offset = 2 + array2.Length;
				// The checksum is written big-endian, most significant byte first, and is computed
				// over the uncompressed input.
				array3[offset++] = (byte)(checksum >> 24);
				array3[offset++] = (byte)(checksum >> 16);
				array3[offset++] = (byte)(checksum >> 8);
				array3[offset] = (byte)checksum;
				return array3;
			}
		}
		finally
		{
			if (memoryStream2 != null)
			{
				((global::System.IDisposable)memoryStream2).Dispose();
			}
		}
	}
}
