using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

internal sealed class ZlibCodec : IDecoder
{
    private readonly bool usesZlibHeader = true;

    public ZlibCodec()
    {
    }

    public bool IsEnabled()
    {
        return this.usesZlibHeader;
    }

    public byte[] Decode(IReadOnlyList<byte> bytes, ValueDictionary custom, int defaultVersion)
    {
        if (bytes == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984690548));

        ValueDictionary valueMap = ItemResolver.ResolveItem(custom, defaultVersion);

        // -1 means no predictor entry, and the inflated bytes are returned without filtering.
        int num1 = ComponentRegistry.GetInt(valueMap, ComponentTypes.Predictor, -1);

        var bytes2 = bytes.ToArray();

        try
        {
            var bytes1 = Uncompress(bytes2);

            if (num1 == -1)
                return bytes1;

            // Colors is capped at 32. Colors, BitsPerComponent and Columns default to 1, 8 and 1
            // when absent.
            return PredictorFilter.Apply(bytes1, num1, Math.Min(ComponentRegistry.GetInt(valueMap, ComponentTypes.Colors, 1), 32), ComponentRegistry.GetInt(valueMap, ComponentTypes.BitsPerComponent, 8), ComponentRegistry.GetInt(valueMap, ComponentTypes.Columns, 1));
        }
        // The data may not be compressed, so it is returned as is
        catch { }

        return bytes2;
    }

    private byte[] Uncompress(byte[] aBase64InputData)
    {
        using (var ms = new MemoryStream(aBase64InputData))
        {
            using (var outputStream = new MemoryStream())
            {
                // Skips the two-byte zlib header because DeflateStream reads raw deflate data
                // only. The trailing checksum is not checked.
                ms.ReadByte();
				ms.ReadByte();

                try
                {
                    using (var def = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Decompress))
                        def.CopyTo(outputStream);
                }
                catch (InvalidDataException ex)
                {
                    throw new ProcessingException(ResourceStrings.GetString(984690537), ex);
                }

                return outputStream.ToArray();
            }
		}
	}

    public byte[] Encode(Stream aInputStream, ValueDictionary custom, int defaultVersion)
    {
        byte[] bytes;
        int num;

        using (var ms = new MemoryStream())
        {
            aInputStream.CopyTo(ms);
            bytes = ms.ToArray();
        }

        using (var outputStream = new MemoryStream())
        {
            using (var def = new System.IO.Compression.DeflateStream(outputStream, System.IO.Compression.CompressionLevel.Fastest))
            {
                def.Write(bytes, 0, bytes.Length);
                def.Close();
                var newByteArray = outputStream.ToArray();

                // Output is the 2-byte zlib header, the raw deflate data, then a 4-byte Adler-32.
                // For 100 deflated bytes the result is 106 bytes.
                var result = new byte[2 + newByteArray.Length + 4];
                result[0] = 0x78;
                result[1] = 0x01;
                newByteArray.CopyTo(result, 2);

                // The checksum covers the uncompressed input, not the deflated bytes.
                var crc = Adler32.Compute(bytes);

                num = 2 + newByteArray.Length;
                // The checksum is stored most significant byte first.
                result[num++] = (byte)(crc >> 24);
                result[num++] = (byte)(crc >> 16);
                result[num++] = (byte)(crc >> 8);
                result[num] = (byte)(crc);

                return result;
            }
        }
    }
}
