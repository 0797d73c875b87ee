/*
 * Holds static helpers for turning stored values into usable ones. Small helpers widen signed
 * values to unsigned ranges and copy arrays. Decompress inflates a compressed byte block.
 * DequantizeValues maps integer codes back onto a float range. GetName and GetValue read a fixed
 * table of name and number pairs by 1-based index. ExtractDouble reinterprets the bits of an int.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;

internal sealed class DataConversion
{
    /// <summary>
    /// Each row is a pair of resolved strings: element 0 is returned by GetName, and element 1 is
    /// parsed as an integer by GetValue. Rows are addressed from 1, not 0.
    /// </summary>
    static string[][] typeTable = new string[][]{

        new string[]{StringResolver.Lookup(966223241),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966223241),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966223241),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966223241),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966223250),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966223250),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966223250),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966223250),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966223211),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966223211),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966223211),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966223211),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966223205),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966223205),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966223205),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966223205),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224175),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966224175),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966224175),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966224175),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224185),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966224185),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966224185),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966224185),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224179),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966224179),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966224179),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966224179),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224141),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966224141),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966224141),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966224141),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224213),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966224213),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966224213),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966224213),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224213),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224213),StringResolver.Lookup(966223231)},
        new string[]{StringResolver.Lookup(966224213),StringResolver.Lookup(966223223)},
        new string[]{StringResolver.Lookup(966224219),StringResolver.Lookup(966180458)},
        new string[]{StringResolver.Lookup(966224219),StringResolver.Lookup(966223234)},
        new string[]{StringResolver.Lookup(966224219),StringResolver.Lookup(966139360)},
        new string[]{StringResolver.Lookup(966224219),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224219),StringResolver.Lookup(966223258)},
        new string[]{StringResolver.Lookup(966224219),StringResolver.Lookup(966223231)},
        new string[]{StringResolver.Lookup(966224219),StringResolver.Lookup(966223223)},
    };

    public DataConversion()
    {
    }

    /// <summary>
    /// The mask keeps only the low eight bits, so the result is always 0..255. For example, -1
    /// becomes 255 and -128 becomes 128.
    /// </summary>
    public static short WidenSignedByte(sbyte value)
    {
        return (short)(value & 255);
    }

    /// <summary>
    /// The mask reads the int's 32 bits as unsigned. For example, -1 becomes 4294967295, and
    /// non-negative values are unchanged.
    /// </summary>
    public static long ToUnsignedLong(int value)
    {
        return (value & 4294967295L);
    }

    public static int[] CloneArray(int[] source)
    {
        int[] array = new int[source.Length];
        Array.Copy(source, 0, array, 0, source.Length);
        return array;
    }

    public static float[] CloneArray(float[] source)
    {
        float[] array = new float[source.Length];
        Array.Copy(source, 0, array, 0, source.Length);
        return array;
    }

    /// <summary>
    /// Each row is cloned separately, so the result shares no inner arrays with the source. Writing
    /// to one does not affect the other.
    /// </summary>
    public static float[][] CloneArray(float[][] source)
    {
        float[][] array = new float[source.Length][];
        for (int i = 0; i < source.Length; i++)
        {
            array[i] = CloneArray(source[i]);
        }
        return array;
    }

    public static byte[] Decompress(byte[] data)
    {
        byte[] array;
        try
        {
            MemoryStream memoryStream = new MemoryStream();
            MemoryStream stream = new MemoryStream(data);
            try
            {
                // The first two bytes are consumed and discarded because DeflateStream reads raw
                // deflate data and would fail on any leading header bytes.
                stream.ReadByte();
                stream.ReadByte();
                DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress);
                try
                {
                    // The inflated bytes go into memoryStream, which is read out only after both
                    // input streams are disposed.
                    deflateStream.CopyTo(memoryStream);
                }
                finally
                {
                    if (deflateStream != null)
                    {
                        deflateStream.Dispose();
                    }
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
            array = memoryStream.ToArray();
        }
        catch (Exception ex)
        {
            // Any failure is rethrown as InvalidOperationException carrying only the message, so
            // callers see a single exception type but lose the original type and stack.
            throw new InvalidOperationException(ex.Message);
        }
        return array;
    }

    public static string GetName(int index)
    {
        // Index 1 maps to row 0. An index of 0, or one past the table's row count, throws
        // IndexOutOfRangeException.
        return typeTable[index - 1][0];
    }

    public static int GetValue(int index)
    {
        // The number text is parsed with the invariant culture, so the result does not depend on
        // the machine's locale.
        return int.Parse(typeTable[index - 1][1], NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Converts each integer code to a double in range[0]..range[1] using 2^bits steps. For
    /// example, with bits 8 and range [0, 1], steps is 256 and scale is 256, so code 128 gives (128
    /// - 0.5) / 256 + 0 = 0.498046875.
    /// </summary>
    public static System.Collections.Generic.IList<double> DequantizeValues(System.Collections.Generic.IList<int> values, float[] range, int bits)
    {
        float min = range[0];
        float max = range[1];
        // For 32 bits or more, 1L << bits would not give the intended count, so the step count is
        // capped at uint.MaxValue.
        long steps = uint.MaxValue;
        if (bits < 32)
        {
            steps = 1L << bits;
        }
        // If max equals min, the division gives infinity. Every value then maps to min.
        double scale = steps / (double)(max - min);
        var result = new List<double>();
        for (int i = 0; i < values.Count; i++)
        {
            result.Add((values[i] - 0.5) / scale + min);
        }
        return result;
    }

    /// <summary>
    /// The int is written into a 4-byte buffer, the position is rewound to 0, and the same bytes
    /// are read back as a float. The result is that float, widened to double.
    /// </summary>
    public static double ExtractDouble(int bits)
    {
        ByteBuffer buffer = ByteBuffer.CreateWithOwner(4, null);
        buffer.WriteInt(bits);
        buffer.SetPosition(0L);
        return buffer.ReadFloat();
    }

    /// <summary>
    /// Each int is widened to long element by element, so values keep their sign.
    /// </summary>
    public static long[] ToLongArray(IList<int> values)
    {
        long[] array = new long[values.Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = values[i];
        }
        return array;
    }

    public static int[] ToIntArray(IList<int> values)
    {
        int[] array = new int[values.Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = values[i];
        }
        return array;
    }
}
