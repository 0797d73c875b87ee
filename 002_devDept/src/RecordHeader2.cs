/// <summary>
/// Reads a record's index, a NameInfo header and an int value from a DataSource's BinaryReader2 and
/// keeps the reader it used. Unpack reads these straight from the source reader unless a check on
/// the source passes and decode is true. In that case it reads two ints and a value. Only if the
/// first int and the value are both 2 does it read the next (second int minus one) bytes, pass them
/// to ArrayCopier.qdi and load the result into a new reader. It then reads the fields through a
/// copied source bound to that reader and records the byte count as padding.
/// </summary>
internal sealed class RecordHeader2
{
    private int index;

    private NameInfo header;

    private BinaryReader2 stream;

    private int padding;

    public RecordHeader2(int index, NameInfo header, int value, BinaryReader2 stream)
    {
        stream.wxa(index);
        this.index = index;
        this.header = header;
        this.stream = stream;
    }

    public RecordHeader2(int index, NameInfo header, int value, long original, int kind, int padding, BinaryReader2 stream)
    {
        stream.wxa(padding);
        this.index = index;
        this.header = header;
        this.padding = padding;
        this.stream = stream;
    }

    public NameInfo GetHeader()
    {
        return header;
    }

    public int GetIndex()
    {
        return index;
    }

    public int GetPadding()
    {
        return padding;
    }

    public BinaryReader2 GetStream()
    {
        return stream;
    }

    public static RecordHeader2 Unpack(DataSource source, bool decode)
    {
        BinaryReader2 reader = source.__nf763dc8f4f2d6ebe4c0b7b34();
        if (!source.__n70c2364fef924d0d669cdfe4().ulp() || !decode)
        {
            return new RecordHeader2(reader.wxl(), NameInfo.pbm(source), reader.wxq(), reader);
        }

        int first = reader.wxl();
        int length = reader.wxl() - 1;
        int kind = reader.wxq();
        if (first != 2 || kind != 2)
        {
            return new RecordHeader2(reader.wxl(), NameInfo.pbm(source), reader.wxq(), reader);
        }

        byte[] packed = new byte[ length ];
        reader.wwk(packed, 0, packed.Length);
        byte[] unpacked = ArrayCopier.qdi(packed);
        BinaryReader2 inner = BinaryReader2.wvz(unpacked.Length, reader.wvy);
        inner.wwl(unpacked, 0, unpacked.Length);
        inner.wwf();
        inner.wwm(reader.wwm());
        DataSource copy = source.__nf66ca4c72c1f9be361643308();
        copy.__n3cc1d7b7c6ff76f27ea4d747(inner);
        int index = inner.wxl();
        NameInfo header = NameInfo.pbm(copy);
        int value = inner.wxq();
        return new RecordHeader2(index, header, value, (long)first, kind, length, inner);
    }
}
