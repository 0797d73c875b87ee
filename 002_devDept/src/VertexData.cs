/*
 * Decodes a block of vertex floats from a data source and splits each interleaved record into
 * separate lists. ReadFrom reads an expected byte count and then a signed size. A negative size
 * means raw floats follow; a positive one means compressed bytes, which are expanded and checked
 * against the expected count. The three flags then decide which optional fields each record holds.
 */
using System;
using System.Collections.Generic;

internal sealed class VertexData
{
    private IList<float> normals;
    private IList<double> precisePositions;
    private IList<double> preciseNormals;

    public VertexData(IList<float> texCoords, IList<float> normals, IList<double> precisePositions, IList<double> preciseNormals)
    {
        this.normals = normals;
        this.precisePositions = precisePositions;
        this.preciseNormals = preciseNormals;
    }

    public IList<double> GetPreciseNormals()
    {
        return preciseNormals;
    }

    public IList<double> GetPrecisePositions()
    {
        return precisePositions;
    }

    public IList<float> GetNormals()
    {
        return normals;
    }

    public static VertexData ReadFrom(DataSource source, int texCoordsFlag, int normalsFlag, int precisionFlag)
    {
        BinaryReader2 item = source.GetReader();
        int num = item.ReadInt32();
        int num2 = item.ReadInt32();
        float[] array = null;
        // int.MinValue is rejected first because negating it would overflow.
        if (num2 == int.MinValue)
        {
            throw new ArgumentException(StringTable.GetString(-908867575) + num2.ToString());
        }
        else if (num2 < 0)
        {
            // In the raw case the size is a byte count, so -48 yields 48 / 4 = 12 floats.
            num2 *= -1;
            int count = num2 / 4;
            List<float> values = new List<float>();
            for (int i = 0; i < count; i++)
            {
                values.Add(item.ReadSingle());
            }
            array = values.ToArray();
        }
        else if (num2 > 0)
        {
            byte[] b2 = ArrayCopier.Decompress(item.ReadBytes(num2));
            if (b2.Length != num)
                throw new InvalidOperationException(StringTable.GetString(-908867099) + num.ToString() + StringTable.GetString(-908867548) + b2.Length.ToString());
            // The expanded bytes are read through a second reader with the source's options and
            // byte order, so the floats decode the same way as raw ones.
            BinaryReader2 expanded = BinaryReader2.Create(b2.Length, item.Options);
            expanded.Write(b2, 0, b2.Length);
            expanded.Rewind();
            expanded.Endianness(item.Endianness());
            array = new float[b2.Length / 4];
            for (int j = 0; j < array.Length; j++)
            {
                array[j] = expanded.ReadSingle();
            }
        }
        else
        {
            throw new ArgumentException(StringTable.GetString(-908867575) + num2.ToString());
        }

        List<float> list = new List<float>();
        List<float> list2 = new List<float>();
        List<double> list3 = new List<double>();
        List<double> list4 = new List<double>();
        bool flag = texCoordsFlag == 1;
        bool flag2 = normalsFlag == 1;
        bool flag3 = precisionFlag == 1;
        // Only a flag equal to 1 enables a field; with all three on, a record holds 2 + 3 + 3 + 3
        // = 11 floats.
        int stride = 3 + (flag ? 2 : 0) + (flag2 ? 3 : 0) + (flag3 ? 3 : 0);
        int num3 = 0;
        // Trailing floats that do not fill a whole record are ignored.
        while (num3 + stride <= array.Length)
        {
            if (flag)
            {
                list.Add(Convert.ToSingle(array[num3++]));
                list.Add(Convert.ToSingle(array[num3++]));
            }

            if (flag2)
            {
                list2.Add(Convert.ToSingle(array[num3++]));
                list2.Add(Convert.ToSingle(array[num3++]));
                list2.Add(Convert.ToSingle(array[num3++]));
            }

            if (flag3)
            {
                list3.Add(Convert.ToDouble(array[num3++]));
                list3.Add(Convert.ToDouble(array[num3++]));
                list3.Add(Convert.ToDouble(array[num3++]));
            }

            // The final three values of every record are always present and become what
            // GetPreciseNormals returns, while the optional third triple goes to
            // GetPrecisePositions.
            list4.Add(Convert.ToDouble(array[num3++]));
            list4.Add(Convert.ToDouble(array[num3++]));
            list4.Add(Convert.ToDouble(array[num3++]));
        }

        return new VertexData(list, list2, list3, list4);
    }
}
