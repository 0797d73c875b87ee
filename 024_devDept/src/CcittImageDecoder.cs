/*
 * Decodes CCITT fax-compressed data into a packed 1-bit-per-pixel buffer. Transform reads the
 * width, row count, K and alignment flags, and GetEncoding chooses the fax scheme from K and the
 * data's opening bits. A DecoderStream then fills a byte-padded buffer through ReadAll, and the
 * bits are inverted unless a flag is set. The decoder is disposed in finally on every path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
#pragma warning disable CS1591

sealed class CcittImageDecoder : IDataTransform
{

	readonly bool complete = true;

	public CcittImageDecoder() { }

	[global::System.Runtime.CompilerServices.SpecialName]
	public bool IsComplete() => complete;

	public byte[] Transform(
		IReadOnlyList<byte> data,
		PropertyMap parameters,
		int index
		)
	{
		PropertyMap decodeParameters = ParamFactory.khp(parameters, index);

		int
		rows,
		height;

		byte[] buffer;

		int columns = ItemLookupExtensions.GetIntOrDefault(
			 decodeParameters, InternedString.Key98, 1728
			);

		rows = ItemLookupExtensions.GetIntOrDefault(
			decodeParameters, InternedString.Key420, 0
			);

		height = ItemLookupExtensions.GetIntOrDefault(
			parameters, InternedString.Key238,
			InternedString.Key236, 0
			);

		// When both row counts are positive the outer height wins; otherwise the larger is taken,
		// so a missing (0) value falls back to the other.
		if (rows > 0 && height > 0)
		{
			rows = height;
		}
		else
		{
			rows = Math.Max(
				rows,
				height
			);
		}
		int k = ItemLookupExtensions.GetIntOrDefault(
		decodeParameters,
		InternedString.Key273, 0
		);

		bool byteAligned = ItemLookupExtensions.GetBool(
			decodeParameters,
			InternedString.Key171,
			false);
		FaxEncoding encoding =
			 GetEncoding(data,
			k);

		DecoderStream decoder =
			new(new MemoryStream(
				 data.ToArray()),
				columns,
				 encoding,
				byteAligned
				);

		try
		{
			if (columns <= 0 || rows < 0)
			{
				throw new InvalidOperationException(
					string.Format("Invalid CCITT image size: {0} columns, {1} rows.", columns, rows));
			}

			// Rows are padded to whole bytes, e.g. 1728 columns gives (1728+7)/8 = 216 bytes per
			// row; long arithmetic keeps the product from overflowing before the limit check.
			long size = ((long)columns + 7) / 8 * rows;
			if (size > Array.MaxLength)
			{
				throw new InvalidOperationException(
					string.Format("CCITT image of {0} columns and {1} rows is too large.", columns, rows));
			}

			buffer
				= new byte[size];

			ReadAll(decoder, buffer);

			if (!ItemLookupExtensions.GetBool(decodeParameters,
				InternedString.Key46, false))
			{
				Invert(buffer);
			}
			return buffer;
		}
		finally
		{
			decoder.Dispose();
		}
	}


	static FaxEncoding GetEncoding(
		IReadOnlyList<byte> data,
		int k)
	{
		if (k == 0) {
			FaxEncoding encoding = FaxEncoding.Group3_1D;
			// The scan below reads bits 12 through 159, so 160 bits (20 bytes) must exist.
			if (data.Count < 20)
			{
				throw new InvalidOperationException(
					StringTable.lha(873864132));
			}

			if (data[0] != 0 ||
				(data[1] >> 4 != 1 &&
					data[1] != 1))
			{
				encoding =
					FaxEncoding.ModifiedHuffman;
				short code =
					(short)(
						 (data[0] << 8) +
						 (data[1] & 0xff) >>
							4
						);


				// Shifts one bit at a time through a 12-bit window; a window equal to 1 switches
				// the result back to Group3_1D.
				for (int bit = 12; bit < 0xA0; bit++)
				{
					code =
						(short)(
						(code << 1) +
						(data[
							bit / 8]
						 >> 7 - bit % 8 & 1)
						);
					if ((code &

					4095) == 1)
					{
						return FaxEncoding.Group3_1D;
					}
				}
			}
			return encoding;
		}

		// Positive K selects Group3_2D, negative K Group4_2D.
		if (k > 0) {
			return FaxEncoding.Group3_2D;
		}
		return FaxEncoding.Group4_2D;
	}

	static void ReadAll(DecoderStream decoder, byte[] buffer)
	{
		int offset = 0;
		int read;

		// Stops on a negative count or a full buffer; a short stream leaves the trailing bytes
		// zero.
		while ((read =
			 decoder.Read(buffer, offset,
			buffer.Length - offset)) >-1)
		{
			offset += read;
			if (offset >= buffer.Length) { break; }
		}
		decoder.Close();
	}

	static void Invert(byte[] buffer)
	{
		for (int i =
			0,
			length =
				buffer.Length;
			i <
				length; i++)
		{
			buffer[i] =
				(byte)~buffer[i];
		}
	}
}
#pragma warning restore CS1591
