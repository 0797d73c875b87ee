/// <summary>
/// Holds an eleven-part identifier: one leading value, two 16-bit reads and eight single-byte
/// reads. Read takes them in that order from the ParameterBlock's ByteBuffer with aligned reads. C#
/// evaluates constructor arguments left to right, so the stream is read in field order. ToString
/// joins the eleven fields with '-', formatting each with the same format string from
/// StringResources. The eight byte fields are first masked with 0xFF, so only their low 8 bits
/// appear; a stored 419, for example, is formatted as 163.
/// </summary>
internal sealed class Identifier
{
    private long data1;
    private int data2;
    private int data3;
    private int byte0;
    private int byte1;
    private int byte2;
    private int byte3;
    private int byte4;
    private int byte5;
    private int byte6;
    private int byte7;

    public Identifier(long a, int b, int c, int d, int e, int f, int g, int h, int i,
        int j, int k)
    {
        this.data1 = a;
        this.data2 = b;
        this.data3 = c;
        this.byte0 = d;
        this.byte1 = e;
        this.byte2 = f;
        this.byte3 = g;
        this.byte4 = h;
        this.byte5 = i;
        this.byte6 = j;
        this.byte7 = k;
    }

    public override string ToString()
    {
        System.Text.StringBuilder a = new System.Text.StringBuilder();

        a.Append(data1.ToString(StringResources.GetString(923153331))).Append('-');

        a.Append(data2.ToString(StringResources.GetString(923153331))).Append('-');

        a.Append(data3.ToString(StringResources.GetString(923153331))).Append('-');

        a.Append(((byte0 & 0xFF)).ToString(StringResources.GetString(923153331))).Append(
            '-');

        a.Append(((byte1 & 0xFF)).ToString(StringResources.GetString(923153331))).Append(
            '-');

        a.Append(((byte2 & 0xFF)).ToString(StringResources.GetString(923153331))).Append(
            '-');

        a.Append(((byte3 & 0xFF)).ToString(StringResources.GetString(923153331))).Append(
            '-');

        a.Append(((byte4 & 0xFF)).ToString(StringResources.GetString(923153331))).Append(
            '-');

        a.Append(((byte5 & 0xFF)).ToString(StringResources.GetString(923153331))).Append(
            '-');

        a.Append(((byte6 & 0xFF)).ToString(StringResources.GetString(923153331))).Append(
            '-');

        a.Append(((byte7 & 0xFF)).ToString(StringResources.GetString(923153331)));

        return a.ToString();
    }

    public static Identifier Read(ParameterBlock a)
    {
        ByteBuffer b = a.GetSource();

        return new Identifier(b.ReadAlignedUInt(), b.ReadAlignedUShort(), b.ReadAlignedUShort(), b.ReadAlignedByte(), b.ReadAlignedByte(),
            b.ReadAlignedByte(), b.ReadAlignedByte(), b.ReadAlignedByte(), b.ReadAlignedByte(), b.ReadAlignedByte(), b.ReadAlignedByte());
    }
}
