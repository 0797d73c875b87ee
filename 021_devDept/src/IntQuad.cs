/// <summary>
/// Holds four integers read by four consecutive ReadByteValue calls. C# evaluates arguments left to
/// right, so A, B, C and D take the bytes in stream order. Clone copies all four values.
/// </summary>
internal sealed class IntQuad
{
    private int valueA;
    private int valueB;
    private int valueC;
    private int valueD;
    #region Constructors
    public IntQuad(int a, int b, int c, int d)
    {
        valueA = a;
        valueB = b;
        valueC = c;
        valueD = d;
    }

    public int GetValueA()
    {
        return valueA;
    }

    public IntQuad Clone()
    {
        return new IntQuad(valueA, valueB, valueC, valueD);
    }

    public static IntQuad ReadFrom(EntitySnapshot snapshot)
    {
        ByteBuffer buffer = snapshot.GetSource();

        return new IntQuad(buffer.ReadByteValue(), buffer.ReadByteValue(), buffer.ReadByteValue(), buffer.ReadByteValue());
    }

    #endregion
}
