/// <summary>
/// Holds a double threshold and an int iteration count, each read and written through its own
/// getter and setter; both start at zero.
/// </summary>
internal sealed class Tuning
{
    private double threshold;
    private int iterations;

    public Tuning()
    {
    }

    public double GetThreshold()
    {
        return threshold;
    }

    public void SetThreshold(double threshold)
    {
        this.threshold = threshold;
    }

    public int GetIterations()
    {
        return iterations;
    }

    public void SetIterations(int iterations)
    {
        this.iterations = iterations;
    }
}
