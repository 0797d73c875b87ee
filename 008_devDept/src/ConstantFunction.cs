using System;

/// <summary>
/// Immutable DeviceGray colour: one gray level, 0 black and 1 white, given as equal red, green and
/// blue components.
/// </summary>
internal sealed class ConstantFunction : IColorSource
{
    private readonly double gray;

    public static readonly ConstantFunction Black = new ConstantFunction(0d);

    public static readonly ConstantFunction White = new ConstantFunction(1d);

    public ConstantFunction(double gray)
    {
        this.gray = gray;
    }

    public ColorSpaceKind CreateSource()
    {
        return ColorSpaceKind.DeviceGray;
    }

    public ValueTuple<double, double, double> GetColorTriple()
    {
        return new ValueTuple<double, double, double>(gray, gray, gray);
    }
}
