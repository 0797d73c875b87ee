internal sealed class RangeBounds3
{
    public double Minimum;

    public double Maximum;

    public RangeBounds3()
    {
    }

    public void SetRange(double minimum, double maximum)
    {
        this.Minimum = minimum;
        this.Maximum = maximum;
    }
}
