/*
 * Holds four integers, of which only the first can be read back. ReadFrom builds one from four
 * consecutive aligned bytes of a parameter block's buffer, taken in order first to fourth. Clone
 * copies all four into a new instance.
 */
using devDept;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;

#nullable disable

internal sealed class QuadrupleInt
{
    private int first;
    private int second;
    private int third;
    private int fourth;

    public QuadrupleInt(int first, int second, int third, int fourth)
    {
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
    }

    public int GetFirstValue() => this.first;

    public QuadrupleInt Clone() => new QuadrupleInt(this.first, this.second, this.third, this.fourth);

    public static QuadrupleInt ReadFrom(ParameterBlock block)
    {
        ByteBuffer buffer = block.GetSource();
        return new QuadrupleInt((int)buffer.ReadAlignedByte(), (int)buffer.ReadAlignedByte(), (int)buffer.ReadAlignedByte(), (int)buffer.ReadAlignedByte());
    }
}
