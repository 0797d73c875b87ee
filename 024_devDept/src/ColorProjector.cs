/// <summary>
/// Chromatic adaptation of XYZ colours from a source white to a target white, done in the cone
/// space of the chosen mode (plain XYZ scaling or the Bradford cone responses).
/// </summary>
internal sealed class ColorProjector
{
    internal enum ProjectionMode
    {
        XyzScaling = 0,
        Bradford = 1
    }

    private static readonly Matrix3x32 BradfordMatrix = new Matrix3x32(0.8951, 0.2664, -0.1614, -0.7502, 1.7135, 0.0367, 0.0389, -0.0685, 1.0296);

    private readonly Matrix3x32 adaptation;

    public ColorProjector((double, double, double) sourceWhite, (double, double, double) targetWhite, ProjectionMode mode)
    {
        Matrix3x32 cone = mode == ProjectionMode.Bradford ? BradfordMatrix : Matrix3x32.Identity;
        (double, double, double) source = cone.Transform(sourceWhite);
        (double, double, double) target = cone.Transform(targetWhite);
        Matrix3x32 scale = new Matrix3x32(target.Item1 / source.Item1, 0, 0, 0, target.Item2 / source.Item2, 0, 0, 0, target.Item3 / source.Item3);
        // cone^-1 * scale * cone, applied to a column vector.
        adaptation = cone.Inverse().Multiply(scale.Multiply(cone));
    }

    /// <summary>The colour seen under the target white.</summary>
    public (double, double, double) Project((double, double, double) xyz)
    {
        return adaptation.Transform(xyz);
    }
}
