/// <summary>
/// Single-method contract that returns an array of double values.
/// </summary>
internal interface IDoubleArraySource
{
    double[] GetValues();
}
