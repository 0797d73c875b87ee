#pragma warning disable
using System;

internal sealed class LabeledPoint {
    public String Label;
    public devDept.Geometry.Point3D Position;

    public LabeledPoint (
        String label,
        devDept.Geometry.Point3D position) {
        Label = label;
        Position = position;
    }
}
