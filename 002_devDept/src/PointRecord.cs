/// <summary>
/// Stores a float x, a float y and an int index, read from the binary source in that order.
/// </summary>
internal sealed class PointRecord
{
    private float x;
    private float y;
    private int index;

    public PointRecord(float x, float y, int index)
    {
        this.x = x;
        this.y = y;
        this.index = index;
    }

    public float GetX() => x;

    public float GetY() => y;

    public int GetIndex() => index;

    public static PointRecord Read(DataSource source)
    {
        BinaryReader2 reader = source.__nf763dc8f4f2d6ebe4c0b7b34();
        float x = reader.wxf();
        float y = reader.wxf();
        int index = reader.wxq();
        // An index outside 0 to 32 is reported through reader.wvy.ydk, yet the record is still
        // built with it.
        if (index < 0 || index > 32)
        {
            reader.wvy.ydk("Bit: 32", "Value:" + index.ToString());
        }

        return new PointRecord(x, y, index);
    }
}
