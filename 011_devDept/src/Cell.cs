internal sealed class Cell
{
    public float Scale;
    public float Target;
    public float Current;

    public Cell()
    {
        Initialize(0f, 0f);
    }

    public Cell(float scale = 0f, float value = 0f)
    {
        Initialize(scale, value);
    }

    public void Initialize(float scale, float value)
    {
        Scale = scale;
        Target = Current = value;
    }

    public void Reset()
    {
        Initialize(0f, 0f);
    }

    public double GetTargetRatio(bool inverted)
    {
        return ComputeRatio(Target, inverted);
    }

    public double GetCurrentRatio(bool inverted)
    {
        return ComputeRatio(Current, inverted);
    }

    public void SyncCurrentToTarget()
    {
        Current = Target;
    }

    /// <summary>
    /// Inverted with a value above Scale gives Scale/value, otherwise value/Scale: Scale 4, value 8
    /// gives 0.5 inverted and 2 otherwise. A zero Scale gives infinity or NaN in the dividing
    /// branch.
    /// </summary>
    private double ComputeRatio(double value, bool inverted)
    {
        double scale = Scale;
        if (inverted && value > scale)
        {
            value = scale / value;
        }
        else
        {
            value /= scale;
        }

        return value;
    }
}
