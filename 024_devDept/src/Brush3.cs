/// <summary>
/// A function that maps m input values to n output values (sampled, exponential, stitching or
/// calculator function); shadings and separation color spaces evaluate colors through it.
/// </summary>
internal abstract class Brush3
{
    public abstract double[] multVectByMat(double[] input);

    /// <summary>
    /// Clips a value to [min, max]: below min gives min, above max gives max.
    /// </summary>
    public static double Clamp(double value, double min, double max)
    {
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }
}
