/// <summary>
/// Holds an index paired with low and high values, all public and assignable.
/// </summary>
internal sealed class MeasurementData
{
  public int Index;
  public double Low;
  public double High;

  public MeasurementData(int index, double low, double high)
  {
    this.Index = index;
    this.Low = low;
    this.High = high;
  }
}
