/// <summary>
/// A scalar value sampled from a field (a size, thickness or offset at a point). Methods that
/// produce a sample write into one passed in, so it is a reference type.
/// </summary>
internal sealed partial class Sample
{
    private double value;

    public Sample()
    {
    }

    public Sample(double value)
    {
        this.value = value;
    }

    public void Assign(double value)
    {
        this.value = value;
    }

    public void Assign(Sample other)
    {
        this.value = other.value;
    }

    public bool IsFinite()
    {
        return !double.IsNaN(value) && !double.IsInfinity(value);
    }

    public static explicit operator double(Sample sample)
    {
        return sample.value;
    }
}
