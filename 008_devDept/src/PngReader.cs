/*
 * Parses a PNG-style stream into a LoadedImage. The stream holds an eight-byte signature, then a
 * 13-byte header chunk, then chunks made of a length, a four-letter type, data and a four-byte
 * checksum. Reading stops when no further chunk header can be read or after the end marker. Data
 * chunks are joined into one compressed buffer, and a palette chunk may build a palette. Each
 * chunk's checksum is verified before the optional per-chunk callback runs. Afterwards the buffer
 * is inflated and passed through aqd's two steps to form the pixels.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

internal static class PngReader
{
	public static LoadedImage Read(Stream stream, ImageLoadOptions options)
	{
		Stream source = stream;
		// This overload only converts options into settings through pry, then uses the single
		// parsing path below.
		amz settings = new amz();
		settings.pry(options);
		return Read(source, settings);
	}

	public static LoadedImage Read(Stream stream, amz settings)
	{
		if (stream == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984657196));
		}
		if (!stream.CanRead)
		{
			throw new ArgumentException(ResourceStrings.GetString(984657185) + stream.GetType().FullName + ResourceStrings.GetString(984657346));
		}
		// ReadSignature uses ReadByte, so a stream shorter than eight bytes puts -1 values into
		// the signature instead of throwing here; the agae() check decides acceptance.
		cvd signature = ReadSignature(stream);
		if (!signature.agae())
		{
			throw new ArgumentException(string.Format(ResourceStrings.GetString(984657381), signature));
		}
		// This buffer is reused: ReadHeader fills it with the header's trailing four bytes, and
		// each loop pass refills it with that chunk's checksum.
		byte[] checksumBytes = new byte[4];
		ImageHeader header = ReadHeader(stream, checksumBytes);
		bool endReached = false;
		bko palette = null;
		using (MemoryStream output = new MemoryStream())
		{
			using (MemoryStream compressed = new MemoryStream())
			{
				while (TryReadChunkHeader(stream, out bxb chunk))
				{
					// After the end marker, any further chunk header stops reading, unless
					// settings exists and prz() returns true, in which case the extra chunk
					// throws.
					if (endReached)
					{
						if (!(settings?.prz() == true))
						{
							break;
						}
						throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984657315), chunk));
					}
					long length = chunk.aaxs();
					// Lengths are bounded by the bytes left only on seekable streams. Elsewhere
					// remaining is long.MaxValue, so only negative lengths fail. For example, a
					// length of 100 with 40 bytes left throws.
					long remaining = stream.CanSeek ? Math.Max(0L, stream.Length - stream.Position) : long.MaxValue;
					if (length < 0 || length > remaining)
					{
						throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984657439), chunk.aaxs(), chunk, stream.CanSeek ? remaining : 0L));
					}
					byte[] data = new byte[chunk.aaxs()];
					// A single Read call must deliver the whole chunk; any shorter count throws
					// instead of retrying.
					int read = stream.Read(data, 0, data.Length);
					if (read != data.Length)
					{
						throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984657439), chunk.aaxs(), chunk, read));
					}
					// When aaxu() is true, the type must be one of three known keys or
					// NotSupportedException is thrown. Otherwise only one key is acted on, and
					// only once a palette exists.
					if (chunk.aaxu())
					{
						string key = chunk.aaxt();
						if (key == ResourceStrings.GetString(984657625))
						{
							// This length test runs even when the palette is then ignored: 12
							// bytes pass, 13 throw.
							if (chunk.aaxs() % 3 != 0)
							{
								throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984657618), chunk.aaxs()));
							}
							if ((header.ColorType() & ImageFlags.PaletteUsed) == ImageFlags.PaletteUsed)
							{
								palette = new bko(data);
							}
						}
						else if (key == ResourceStrings.GetString(984657158))
						{
							// Data chunks are appended in stream order, so compressed data split
							// across chunks is rejoined before inflation.
							compressed.Write(data, 0, data.Length);
						}
						else if (key == ResourceStrings.GetString(984657211))
						{
							endReached = true;
						}
						else
						{
							throw new NotSupportedException(string.Format(ResourceStrings.GetString(984657567), chunk));
						}
					}
					else if (chunk.aaxt() == ResourceStrings.GetString(984657759) && palette != null)
					{
						palette.yjk(data);
					}
					read = stream.Read(checksumBytes, 0, checksumBytes.Length);
					if (read != 4)
					{
						throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984657744), read));
					}
					int computed = (int)awt.ttq(Encoding.ASCII.GetBytes(chunk.aaxt()), data);
					// The stored checksum is big-endian: bytes 0x00 0x00 0x01 0x02 give 258.
					// Casting the computed value to int keeps both sides in the same sign when the
					// top bit is set.
					int expected = (checksumBytes[0] << 24) + (checksumBytes[1] << 16) + (checksumBytes[2] << 8) + checksumBytes[3];
					if (computed != expected)
					{
						throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984657691), computed, expected, chunk.aaxt()));
					}
					// The callback runs only for chunks whose checksum matched.
					settings?.prx()?.__nd5e7330a752e1af88544e2fa(stream, header, chunk, data, checksumBytes);
				}
				compressed.Flush();
				// DeflateStream expects raw deflate data, so the two-byte zlib header at the start
				// of the joined buffer is skipped.
				compressed.Seek(2L, SeekOrigin.Begin);
				using (DeflateStream deflateStream = new DeflateStream(compressed, CompressionMode.Decompress))
				{
					deflateStream.CopyTo(output);
					deflateStream.Close();
				}
			}
			byte[] pixels = output.ToArray();
			// aqd.rst derives two values from the header, and the first is also handed to
			// ImageFactory along with the transformed pixels.
			var (first, second) = aqd.rst(header);
			pixels = aqd.rsu(pixels, header, first, second);
			// With no palette, the third argument is false.
			return new LoadedImage(header, new ImageFactory(pixels, first, palette, header), palette?.yjh() ?? false);
		}
	}

	private static cvd ReadSignature(Stream stream)
	{
		return new cvd(stream.ReadByte(), stream.ReadByte(), stream.ReadByte(), stream.ReadByte(), stream.ReadByte(), stream.ReadByte(), stream.ReadByte(), stream.ReadByte());
	}

	private static bool TryReadChunkHeader(Stream stream, out bxb chunk)
	{
		chunk = default(bxb);
		// The position is taken before the header bytes are read, so it marks where the chunk
		// begins. A non-seekable stream cannot report it, so -1 is used there.
		long position = stream.CanSeek ? stream.Position : -1L;
		if (!xs.loe(stream, out var bytes))
		{
			return false;
		}
		// Bytes 0-3 of the chunk header hold the length and bytes 4-7 hold the ASCII type name.
		int length = xs.loa(bytes, 0);
		string type = Encoding.ASCII.GetString(bytes, 4, 4);
		chunk = new bxb(position, length, type);
		return true;
	}

	private static ImageHeader ReadHeader(Stream stream, byte[] checksumBytes)
	{
		if (!TryReadChunkHeader(stream, out var chunk))
		{
			throw new ArgumentException(ResourceStrings.GetString(984657883));
		}
		if (chunk.aaxt() != ResourceStrings.GetString(984657821))
		{
			throw new ArgumentException(string.Format(ResourceStrings.GetString(984657814), chunk));
		}
		// Exactly 13 bytes are required: two four-byte dimensions followed by five single-byte
		// fields at offsets 8 to 12.
		if (chunk.aaxs() != 13)
		{
			throw new ArgumentException(string.Format(ResourceStrings.GetString(984657827), chunk));
		}
		byte[] array = new byte[13];
		int num = stream.Read(array, 0, array.Length);
		if (num != 13)
		{
			throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984653921), num));
		}
		// The header's trailing four bytes go into the shared buffer so the stream lands on the
		// next chunk header.
		num = stream.Read(checksumBytes, 0, checksumBytes.Length);
		if (num != 4)
		{
			throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984657744), num));
		}
		int width = xs.loa(array, 0);
		int height = xs.loa(array, 4);
		byte bitDepth = array[8];
		byte colorType = array[9];
		byte compression = array[10];
		byte filter = array[11];
		byte interlace = array[12];
		return new ImageHeader(width, height, bitDepth, (ImageFlags)colorType, (CompressionMethod)compression, (ScalingMode)filter, (InterlaceMethod)interlace);
	}
}
