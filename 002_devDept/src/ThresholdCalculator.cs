/// <summary>
/// The threshold is 0.27 of hjb(). IsAboveThreshold tests strictly against 0.22 of hjb(), so with
/// 10 the value must exceed 2.2.
/// </summary>
internal static class ThresholdCalculator
{
    public static double GetThreshold(Annotation2 a)
    {
        return a.hjb() * 0.27;
    }
    public static bool IsAboveThreshold(double a, Annotation2 b)
    {
        return a > GetThreshold(b) - b.hjb() * 0.05;
    }
}
