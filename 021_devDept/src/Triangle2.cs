/*
 * Holds a triangle's three corners with a unit normal and a bounding box kept in step with them.
 * ComputeSlice uses that box to reject planes quickly and then interpolates along the edges that
 * cross the plane. SetCoordinates rotates the corners and then recomputes the normal and the box.
 */
using System.Collections.Generic;

internal class Triangle2
{
    public bool IsEnabled;
    public Coord3[] Vertices;
    public Coord3 Normal;
    public BoundingBox3 Owner;

    /// <summary>
    /// Copies the three corners, then computes the normal and the box around them.
    /// </summary>
    public Triangle2(Coord3 first, Coord3 second, Coord3 third)
    {
        Vertices = new Coord3[] { new Coord3(first), new Coord3(second), new Coord3(third) };
        Owner = new BoundingBox3();
        ComputeNormal();
        RegisterWithOwner();
    }

    // Intersects the triangle with the horizontal plane at the given height.
    public bool ComputeSlice(ref Coord3 start, ref Coord3 end, double z)
    {
        // Strict comparisons return false for planes at or beyond the box's Z limits; a vertex
        // exactly at z counts as below.
        if (z <= Owner.Min.Z || z >= Owner.Max.Z)
            return false;

        List<Coord3> below = new List<Coord3>();
        List<Coord3> above = new List<Coord3>();

        for (int i = 0; i < 3; i++)
        {
            if (Vertices[i].Z <= z)
                below.Add(Vertices[i]);
            else
                above.Add(Vertices[i]);
        }

        if (below.Count == 2)
        {
            // Each ratio places the cut point on an edge running from above to below: with above Z
            // 10, below Z 0 and z 4, the ratio is 0.6 and the point's Z is 10 - 6 = 4.
            double firstRatio = (z - above[0].Z) / (below[0].Z - above[0].Z);
            double secondRatio = (z - above[0].Z) / (below[1].Z - above[0].Z);
            start = above[0] + firstRatio * (below[0] - above[0]);
            end = above[0] + secondRatio * (below[1] - above[0]);
            return true;
        }

        if (below.Count == 1)
        {
            double firstRatio = (z - above[0].Z) / (below[0].Z - above[0].Z);
            double secondRatio = (z - above[1].Z) / (below[0].Z - above[1].Z);
            start = above[0] + firstRatio * (below[0] - above[0]);
            end = above[1] + secondRatio * (below[0] - above[1]);
            return true;
        }

        return false;
    }

    public void SetCoordinates(double x, double y, double z)
    {
        for (int i = 0; i < 3; i++)
        {
            // Each vertex is rotated about X, then Y, then Z; a different order would give a
            // different result.
            Vertices[i].RotateX(x);
            Vertices[i].RotateY(y);
            Vertices[i].RotateZ(z);
        }

        ComputeNormal();
        RegisterWithOwner();
    }

    public Coord3 GetAbsoluteNormal()
    {
        // Flips the normal so it points toward non-negative Z: (0, 0.6, -0.8) becomes (0, -0.6,
        // 0.8).
        return new Coord3(Normal.Z < 0d ? -1d * Normal : Normal);
    }

    protected void ComputeNormal()
    {
        // Both edges start at vertex 0, so the cross product equals (v1 - v0) x (v2 - v0), and the
        // normal follows the corner order by the right-hand rule.
        Coord3 firstEdge = Vertices[0] - Vertices[1];
        Coord3 secondEdge = Vertices[0] - Vertices[2];
        Coord3 normal = firstEdge.Cross(secondEdge);
        normal.Normalize();
        Normal = new Coord3(normal.X, normal.Y, normal.Z);
    }

    protected void RegisterWithOwner()
    {
        // The box is reset before it is extended, so after SetCoordinates it holds only the
        // rotated corners.
        Owner.Reset();
        Owner.ExtendByTriangle(this);
    }

    public override string ToString()
    {
        return StringResolver.Lookup(965905019) + Vertices[0].ToString() + StringResolver.Lookup(966152686) + Vertices[1].ToString() + StringResolver.Lookup(966152686) + Vertices[2].ToString() + StringResolver.Lookup(965905013) + Normal.ToString();
    }
}
