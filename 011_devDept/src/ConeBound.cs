/*
 * Bounding cone with an apex; ContainsPoint normalises the direction from apex to point and
 * returns true when its dot product with Axis is below sin(angle).
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

internal sealed class ConeBound : BoundingCone
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Point3D Apex;

    public ConeBound()
    {
    }

    public bool ContainsPoint(Point3D point, double angle)
    {
        Vector3D direction = Vector3D.Subtract(point, Apex);
        direction.Normalize();
        if (Axis * direction < Math.Sin(angle))
        {
            return true;
        }
        return false;
    }
}
