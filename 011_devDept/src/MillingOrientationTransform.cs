/*
 * Builds a transformation that places a tool-aligned frame at a toolpath point. It combines a
 * translation to the point, a rotation about Z by the angle of the planar travel direction, and an
 * XZ mirror for conventional cuts. One constructor takes the direction from neighbouring toolpath
 * vertices; the other takes it from the first motion of a lead pass.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Milling;
using devDept.Geometry;
using static devDept.Eyeshot.Entities.Toolpath;

internal sealed class MillingOrientationTransform : Transformation
{
    public MillingOrientationTransform(ToolpathBase toolpath, int index, bool forward, cutDirectionType cutDirection)
    {
        Point3D vertex = toolpath.Vertices[index];
        double angle = this.GetDirection(toolpath.Vertices, index, forward).Angle;
        this.ApplyOrientation(angle, cutDirection, vertex);
    }

    public MillingOrientationTransform(LeadPass pass, cutDirectionType cutDirection)
    {
        Motion motion = pass.jar[0];
        double angle = motion.GetStartDirection().Angle;
        this.ApplyOrientation(angle, cutDirection, motion.StartPoint);
    }

    private void ApplyOrientation(double angle, cutDirectionType cutDirection, Point3D origin)
    {
        Transformation transformation = cutDirection == cutDirectionType.Conventional ? (Transformation) new Mirror(Plane.XZ) : (Transformation) new Identity();
        // The composed product is Translation·Rotation·(Mirror or Identity).
        Transformation obj = (Transformation) new Translation(origin.AsVector) * (Transformation) new Rotation(angle, Vector3D.AxisZ) * transformation;
        this.Matrix = obj.Matrix;
    }

    private Vector2D GetDirection(Point3D[] vertices, int index, bool forward)
    {
        // Forward uses index→index+1, so index must be before the last vertex. Backward uses
        // index−1→index, so index must be at least 1. The casts to Point2D drop Z from the
        // direction.
        return !forward ? new Vector2D((Point2D) vertices[index - 1], (Point2D) vertices[index]) : new Vector2D((Point2D) vertices[index], (Point2D) vertices[index + 1]);
    }
}
