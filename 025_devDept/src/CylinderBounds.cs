/*
 * Describes a cylinder by diameter and height and tests mesh triangles against it. The constructor
 * derives Radius, RadiusSquared, Extent and MarginRadius from the diameter, and the other members
 * read those values. Each triangle test passes every vertex to TestPoint, then clips the triangle
 * by the plane at the item's Z and tests the two cut points as cylinder points. The ranged
 * variants filter only the vertices by Y or X.
 */
using System;
using devDept.Geometry;

internal sealed class CylinderBounds : IPoint
{
    /// <summary>
    /// Leaves every derived field at its default; only the two-argument constructor fills them.
    /// </summary>
    public CylinderBounds()
    {
    }

    /// <summary>
    /// With diameter 10: Radius 5, Extent 5, RadiusSquared 25 and MarginRadius 5.25, a 5% margin on
    /// the radius.
    /// </summary>
    public CylinderBounds(double diameter, double height)
    {
        Diameter = diameter;
        Radius = diameter / 2d;
        Height = height;
        Extent = Radius;
        OffsetX = 0d;
        OffsetY = 0d;
        RadiusSquared = Radius * Radius;
        MarginRadius = Radius + Radius / 20d;
    }

    public override IPoint Scale(double amount)
    {
        // Grows the diameter by 2·amount, which widens the radius by amount, and the height by
        // amount: diameter 10, height 20, amount 1 gives 12, 1 and 21.
        return new CylinderShape(Diameter + 2d * amount, amount, Height + amount);
    }

    public override string ToString()
    {
        return StringLookup.GetString(1159973313) + Diameter.ToString() + StringLookup.GetString(1159973164) + Height.ToString() + StringLookup.GetString(1159768733);
    }

    public override bool TouchesTriangle(Item2 item, ContactInfo contact, ShellTriangle triangle, Point3D[] vertices)
    {
        bool touches = false;
        // No early exit: every vertex is tested even after a hit, so TestPoint sees all three.
        for (int i = 0; i < 3; i++)
        {
            Point3D vertex = vertices[triangle[i]];
            Vector3D2 point = new Vector3D2(vertex.X, vertex.Y, vertex.Z);
            if (TestPoint(item, contact, point, PickKind.VERTEX))
            {
                touches = true;
            }
        }

        Vector3D2 first = new Vector3D2();
        Vector3D2 second = new Vector3D2();
        if (triangle.ClipByPlane(ref first, ref second, item.Location.Z, vertices))
        {
            // The cut points are forced onto the item's Z before testing.
            first.Z = item.Location.Z;
            second.Z = item.Location.Z;
            if (TestPoint(item, contact, first, PickKind.VERTEX_CYL))
            {
                touches = true;
            }
            if (TestPoint(item, contact, second, PickKind.VERTEX_CYL))
            {
                touches = true;
            }
        }
        return touches;
    }

    public override bool TouchesTriangleInRangeY(Item2 item, ContactInfo contact, ShellTriangle triangle, double min, double max, Point3D[] vertices)
    {
        bool touches = false;
        for (int i = 0; i < 3; i++)
        {
            Point3D vertex = vertices[triangle[i]];
            Vector3D2 point = new Vector3D2(vertex.X, vertex.Y, vertex.Z);
            // The Y range filters only the vertices; the cut points below are tested whatever
            // their Y.
            if (point.Y >= min && point.Y <= max && TestPoint(item, contact, point, PickKind.VERTEX))
            {
                touches = true;
            }
        }

        Vector3D2 first = new Vector3D2();
        Vector3D2 second = new Vector3D2();
        if (triangle.ClipByPlane(ref first, ref second, item.Location.Z, vertices))
        {
            first.Z = item.Location.Z;
            second.Z = item.Location.Z;
            if (TestPoint(item, contact, first, PickKind.VERTEX_CYL))
            {
                touches = true;
            }
            if (TestPoint(item, contact, second, PickKind.VERTEX_CYL))
            {
                touches = true;
            }
        }
        return touches;
    }

    public override bool TouchesTriangleInRangeX(Item2 item, ContactInfo contact, ShellTriangle triangle, double min, double max, Point3D[] vertices)
    {
        bool touches = false;
        for (int i = 0; i < 3; i++)
        {
            Point3D vertex = vertices[triangle[i]];
            Vector3D2 point = new Vector3D2(vertex.X, vertex.Y, vertex.Z);
            // The X range filters only the vertices; the cut points below are tested whatever
            // their X.
            if (point.X >= min && point.X <= max && TestPoint(item, contact, point, PickKind.VERTEX))
            {
                touches = true;
            }
        }

        Vector3D2 first = new Vector3D2();
        Vector3D2 second = new Vector3D2();
        if (triangle.ClipByPlane(ref first, ref second, item.Location.Z, vertices))
        {
            first.Z = item.Location.Z;
            second.Z = item.Location.Z;
            if (TestPoint(item, contact, first, PickKind.VERTEX_CYL))
            {
                touches = true;
            }
            if (TestPoint(item, contact, second, PickKind.VERTEX_CYL))
            {
                touches = true;
            }
        }
        return touches;
    }

    protected override Tuple<double, double> GetContactPoint(Vector3D2 start, Vector3D2 end)
    {
        // Half the chord of the circle at height start.Y: with Radius 5 and Y 3, halfWidth is 4; a
        // |Y| above Radius gives NaN.
        double halfWidth = Math.Sqrt(RadiusSquared - start.Y * start.Y);
        Vector3D2 right = new Vector3D2(halfWidth, start.Y, 0d);
        Vector3D2 left = new Vector3D2(-halfWidth, start.Y, 0d);
        Vector3D2 direction = end - start;
        right.TransformTo(start, direction);
        left.TransformTo(start, direction);

        double x, z;
        // Keeps the candidate with the larger Z after the transform; on a tie the left point wins.
        if (right.Z > left.Z)
        {
            x = right.X;
            z = right.Z;
        }
        else
        {
            x = left.X;
            z = left.Z;
        }
        return new Tuple<double, double>(x, z);
    }

    public override double GetSignedDistance(double distance)
    {
        // Radius 5: a distance of 5 gives 0 and 5.1 gives -1; NaN also gives -1 because the
        // comparison is false.
        if (!(distance <= Radius))
        {
            return -1d;
        }
        return 0d;
    }

    public override double GetRadius(double height)
    {
        // Constant along the height, so the argument is ignored.
        return Radius;
    }
}
