internal sealed class AnchoredTextRecord
{
    public Anchor Source;

    public string Text;

    public Point2D3 Style;

    public char Red;

    public char Green;

    public double Threshold;

    public char Shade;

    public char Blend;

    public ushort Rank;

    public char Tone;

    public ushort Order;

    public char Alt;

    public char Bias;

    public char Edge;

    public char Corner;

    public Vector33 Direction;

    public AnchoredTextRecord()
    {
    }
}
