/*
 * Builds a PNG image in memory from RGB or RGBA pixels at eight bits per channel and serializes
 * it. Create sizes a raw scanline buffer, SetPixel fills it in place, and WriteTo or ToBytes write
 * the signature, a header chunk, a chunk holding the zlib-wrapped compressed buffer and a final
 * empty chunk. Pixels that are never set stay zero.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

internal sealed class PngEncoder
{
    private readonly byte[] data;
    private readonly bool hasAlpha;
    private readonly int width;
    private readonly int height;
    private readonly int bytesPerPixel;
    private PngEncoder(byte[] data, bool hasAlpha, int width, int height, int bytesPerPixel)
    {
        this.data = data;
        this.hasAlpha = hasAlpha;
        this.width = width;
        this.height = height;
        this.bytesPerPixel = bytesPerPixel;
    }

    public static PngEncoder Create(int width, int height, bool hasAlpha)
    {
        // Each row gets one leading byte for its PNG filter type, which stays zero (no filtering).
        // For width 2 and height 3 without alpha the buffer is 3*2*3+3 = 21 bytes, 7 per row.
        int bytesPerPixel = hasAlpha ? 4 : 3;
        return new PngEncoder(new byte[ height * width * bytesPerPixel + height ], hasAlpha, width, height, bytesPerPixel);
    }

    public PngEncoder SetPixel(byte red, byte green, byte blue, int x, int y)
    {
        return SetPixel(new ColorValue(red, green, blue), x, y);
    }

    public PngEncoder SetPixel(ColorValue color, int x, int y)
    {
        // Skips y whole rows of width*bytesPerPixel+1 bytes, then the row's filter byte. In the
        // 2-by-3 RGB example, x=1 and y=2 give 2*7+1+3 = 18, so bytes 18 to 20 are written. Only
        // the array itself checks bounds.
        int position = y * (width * bytesPerPixel + 1) + 1 + x * bytesPerPixel;
        data[position++] = color.GetRed();
        data[position++] = color.GetGreen();
        data[position++] = color.GetBlue();
        // Without alpha the color's alpha value is dropped.
        if (hasAlpha)
        {
            data[position] = color.GetAlpha();
        }

        return this;
    }

    public byte[] ToBytes()
    {
        MemoryStream stream = new MemoryStream();
        try
        {
            WriteTo(stream);
            return stream.ToArray();
        }
        finally
        {
            stream.Dispose();
        }
    }

    public void WriteTo(System.IO.Stream stream)
    {
        stream.Write(PngSignatureHeader.Signature, 0, PngSignatureHeader.Signature.Length);
        ChunkWriter chunk = new ChunkWriter(stream);
        // 13 is the size of the PNG header fields that follow: width and height, four bytes each,
        // then one byte each for bit depth, color type, compression, filter and interlace method.
        chunk.lsv(13);
        chunk.lsu(PngHeader.IhdrTag);
        ByteWriter2.whx(chunk, width);
        ByteWriter2.whx(chunk, height);
        chunk.WriteByte((byte)8);
        ColorTypeFlags colorType = ColorTypeFlags.ColorUsed;
        if (hasAlpha)
        {
            colorType |= ColorTypeFlags.AlphaChannelUsed;
        }

        chunk.WriteByte((byte)colorType);
        chunk.WriteByte((byte)0);
        chunk.WriteByte((byte)0);
        chunk.WriteByte((byte)0);
        chunk.lsw();
        // The chunk length must be written before its data, so the whole buffer is compressed up
        // front.
        byte[] compressed = Compress(data);
        chunk.lsv(compressed.Length);
        chunk.lsu(Encoding.ASCII.GetBytes(StringTable.plg(-909067232)));
        chunk.Write(compressed, 0, compressed.Length);
        chunk.lsw();
        chunk.lsv(0);
        chunk.lsu(Encoding.ASCII.GetBytes(StringTable.plg(-909067237)));
        chunk.lsw();
    }

    private static byte[] Compress(byte[] raw)
    {
        MemoryStream buffer = new MemoryStream();
        byte[] result;
        long position;
        try
        {
            // The final true leaves the buffer open, so Close can flush the last deflate block
            // while the buffer's length and bytes can still be read.
            DeflateStream deflate = new DeflateStream(buffer, System.IO.Compression.CompressionLevel.Fastest, true);
            try
            {
                deflate.Write(raw, 0, raw.Length);
                deflate.Close();
                buffer.Seek(0L, System.IO.SeekOrigin.Begin);
                result = new byte[ 2L + buffer.Length + 4L ];
                // 120 and 1 form a zlib header (deflate method, 32K window) whose 16-bit value,
                // 30721, is a multiple of 31, as zlib requires. The raw deflate bytes follow it.
                result[0] = 120;
                result[1] = 1;
                int count = 0;
                int value;
                while ((value = buffer.ReadByte()) != -1)
                {
                    result[2 + count] = (byte)value;
                    count++;
                }

                int checksum = Checksum.owp(raw);
                position = 2L + buffer.Length;
                // The checksum of the uncompressed data is stored most significant byte first,
                // ending the zlib stream.
                result[position++] = (byte)(checksum >> 24);
                result[position++] = (byte)(checksum >> 16);
                result[position++] = (byte)(checksum >> 8);
                result[position] = (byte)checksum;
                return result;
            }
            finally
            {
                deflate.Dispose();
            }
        }
        finally
        {
            buffer.Dispose();
        }
    }
}
