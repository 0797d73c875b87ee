using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using devDept.Geometry;

internal sealed class Codec
{
    public Codec()
    {
    }

    private static string[][] entries = new string[46][]
    {
        new string[2]
        {
            StringResources.GetString(923151901),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923151901),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923151901),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923151901),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923151868),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923151868),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923151868),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923151868),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923151859),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923151859),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923151859),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923151859),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923151849),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923151849),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923151849),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923151849),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152812),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923152812),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923152812),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923152812),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152802),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923152802),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923152802),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923152802),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152792),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923152792),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923152792),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923152792),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152782),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923152782),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923152782),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923152782),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152822),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923152822),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923152822),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923152822),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152822),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152822),
            StringResources.GetString(923151839)
        },
        new string[2]
        {
            StringResources.GetString(923152822),
            StringResources.GetString(923151831)
        },
        new string[2]
        {
            StringResources.GetString(923152832),
            StringResources.GetString(923159821)
        },
        new string[2]
        {
            StringResources.GetString(923152832),
            StringResources.GetString(923151892)
        },
        new string[2]
        {
            StringResources.GetString(923152832),
            StringResources.GetString(923151884)
        },
        new string[2]
        {
            StringResources.GetString(923152832),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152832),
            StringResources.GetString(923151876)
        },
        new string[2]
        {
            StringResources.GetString(923152832),
            StringResources.GetString(923151839)
        },
        new string[2]
        {
            StringResources.GetString(923152832),
            StringResources.GetString(923151831)
        }
    };

    public static short ToByteAsShort(sbyte a)
    {
        // Masking with 0xFF reads the signed byte as unsigned: -1 gives 255.
        return (short)(a & 0xFF);
    }

    public static long ToUnsignedLong(int a)
    {
        // The mask widens to unsigned 32 bits, so -1 becomes 4294967295 instead of sign-extending.
        return a & 0xFFFFFFFFu;
    }

    public static int[] Copy(int[] a)
    {
        int[] array = new int[a.Length];
        Array.Copy(a, 0, array, 0, a.Length);
        return array;
    }

    public static float[] Copy(float[] a)
    {
        float[] array = new float[a.Length];
        Array.Copy(a, 0, array, 0, a.Length);
        return array;
    }

    /// <summary>
    /// Each row is copied separately, so the result shares no inner arrays with the input.
    /// </summary>
    public static float[][] Copy(float[][] a)
    {
        float[][] array = new float[a.Length][];
        for (int i = 0; i < a.Length; i++)
        {
            array[i] = Copy(a[i]);
        }

        return array;
    }

    /// <summary>
    /// The first two bytes are skipped as a zlib header before raw deflate data; any failure is
    /// rethrown as InvalidOperationException with only the message kept.
    /// </summary>
    public static byte[] Inflate(byte[] a)
    {
        try
        {
            MemoryStream memoryStream = new MemoryStream();
            using (MemoryStream memoryStream2 = new MemoryStream(a))
            {
                memoryStream2.ReadByte();
                memoryStream2.ReadByte();
                using (DeflateStream deflateStream = new DeflateStream(memoryStream2, CompressionMode.Decompress))
                {
                    deflateStream.CopyTo(memoryStream);
                }
            }

            return memoryStream.ToArray();
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(ex.Message);
        }
    }

    /// <summary>
    /// Codes start at 1: code k reads row k - 1, so 0 or anything above 46 throws.
    /// </summary>
    public static string GetLabel(int a)
    {
        return entries[a - 1][0];
    }

    /// <summary>
    /// The value text is parsed with the invariant culture, so the result never depends on the
    /// machine's locale.
    /// </summary>
    public static int GetValue(int a)
    {
        return int.Parse(entries[a - 1][1], NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Maps integer codes back onto the [b[0], b[1]] range with 2^c steps (capped at 2^32 - 1 for c
    /// of 32 or more). With min 0, max 1 and c = 8, code 128 gives (128 - 0.5) / 256 = 0.498. If
    /// min equals max the scale is infinite and every result is min.
    /// </summary>
    public static IList<double> Dequantize(IList<int> a, float[] b, int c)
    {
        float min = b[0];
        float max = b[1];
        long range = 0xFFFFFFFFL;
        if (c < 32)
        {
            range = 1L << c;
        }

        double scale = (double)range / (double)(max - min);
        IList<double> list = new List<double>();
        for (int i = 0; i < a.Count; i++)
        {
            list.Add((a[i] - 0.5) / scale + min);
        }

        return list;
    }

    /// <summary>
    /// Reinterprets the int's bits as an IEEE single float, not a numeric cast: 0x3F800000 gives
    /// 1.0.
    /// </summary>
    public static double ReinterpretFloat(int a)
    {
        return BitConverter.ToSingle(BitConverter.GetBytes(a), 0);
    }

    public static long[] ToLongArray(IList<int> a)
    {
        long[] array = new long[a.Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = a[i];
        }

        return array;
    }

    public static int[] ToIntArray(IList<int> a)
    {
        int[] array = new int[a.Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = a[i];
        }

        return array;
    }
}
