/// <summary>
/// Adds doubles for minimum, maximum, average and weight, plus char codes and two strings, to
/// MarkerBase.
/// </summary>
internal sealed class MeasurementSet : MarkerBase
{
    public char Unit;

    public char Axis;

    public double Minimum;

    public double Maximum;

    public double Average;

    public char Symbol;

    public double Weight;

    public string Label;

    public string Formula;
}
