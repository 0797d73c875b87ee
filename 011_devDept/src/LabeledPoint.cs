/*
 * Holds a text label paired with a 3D point; both public fields are set by the constructor.
 */
#pragma warning disable
using System;

internal sealed class LabeledPosition {
    public String Label;
    public devDept.Geometry.Point3D Position;

    public LabeledPosition (
        String label,
        devDept.Geometry.Point3D position) {
        Label = label;
        Position = position;
    }
}
