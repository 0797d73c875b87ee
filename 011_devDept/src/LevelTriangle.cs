/*
 * Represents a mesh triangle by vertex indices and caches a unit normal and a bounding box
 * computed from its corner positions at construction. ClipByLevel uses the cached box to reject
 * triangles that the horizontal plane z = level cannot cross. It then reads the corner positions
 * again from the array it is given and builds the crossing segment.
 */
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Geometry;

class LevelTriangle : IndexTriangle
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsClipped;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector32 Normal = new Vector32();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Bounds32 Bounds = new Bounds32();

    public LevelTriangle() : base()
    {
    }

    /// <summary>
    /// Unlike the index constructor, this one sets only Normal and Bounds; the base indices keep
    /// whatever the base parameterless constructor gives them.
    /// </summary>
    public LevelTriangle(Vector32 first, Vector32 second, Vector32 third)
    {
        ComputeNormal(first, second, third);
        UpdateBounds(first, second, third);
    }

    public LevelTriangle(int v1, int v2, int v3, IList<Point3D> vertices) : base(v1, v2, v3)
    {
        Point3D pt1 = vertices[v1];
        Point3D pt2 = vertices[v2];
        Point3D pt3 = vertices[v3];
        Vector32 vec1 = new Vector32(pt1.X, pt1.Y, pt1.Z);
        Vector32 vec2 = new Vector32(pt2.X, pt2.Y, pt2.Z);
        Vector32 vec3 = new Vector32(pt3.X, pt3.Y, pt3.Z);
        ComputeNormal(vec1, vec2, vec3);
        UpdateBounds(vec1, vec2, vec3);
    }

    public bool ClipByLevel(ref Vector32 start, ref Vector32 end, double level, Point3D[] vertices)
    {
        // A level equal to the lowest or highest Z is rejected, so a plane touching only a vertex
        // gives no segment, and a flat triangle never does.
        if (level <= Bounds.Min.Z || level >= Bounds.Max.Z)
        {
            return false;
        }

        List<Vector32> below = new List<Vector32>();
        List<Vector32> above = new List<Vector32>();
        for (int corner = 0; corner < 3; corner++)
        {
            int index = ToArray()[corner];
            Vector32 vertex = new Vector32(vertices[index].X, vertices[index].Y, vertices[index].Z);
            // A corner lying exactly on the level counts as below.
            if (vertex.Z <= level)
            {
                below.Add(vertex);
            }
            else
            {
                above.Add(vertex);
            }
        }

        // Each end is interpolated along an edge crossing the level: with the above corner at Z =
        // 10, the below corners at 0 and 4 and level 5, t1 = (5 - 10) / (0 - 10) = 0.5 and t2 = (5
        // - 10) / (4 - 10) ≈ 0.83.
        if (below.Count == 2)
        {
            double t1 = (level - above[0].Z) / (below[0].Z - above[0].Z);
            double t2 = (level - above[0].Z) / (below[1].Z - above[0].Z);
            start = above[0] + t1 * (below[0] - above[0]);
            end = above[0] + t2 * (below[1] - above[0]);
            return true;
        }

        // With a single corner below, the two edges run from each above corner down to that
        // corner.
        if (below.Count == 1)
        {
            double t1 = (level - above[0].Z) / (below[0].Z - above[0].Z);
            double t2 = (level - above[1].Z) / (below[0].Z - above[1].Z);
            start = above[0] + t1 * (below[0] - above[0]);
            end = above[1] + t2 * (below[0] - above[1]);
            return true;
        }

        // Reached when all corners fall on one side; the bounds test excludes that only when
        // Bounds matches the positions passed here.
        return false;
    }

    /// <summary>
    /// Flips the normal when its Z is negative, so the result points upward or lies horizontal.
    /// </summary>
    public Vector32 GetPositiveNormal()
    {
        return new Vector32(Normal.Z < 0.0 ? -1.0 * Normal : Normal);
    }

    protected void ComputeNormal(Vector32 first, Vector32 second, Vector32 third)
    {
        // The normal's sign follows corner order: swapping second and third reverses it.
        Vector32 edge1 = first - second;
        Vector32 edge2 = first - third;
        Vector32 cross = edge1.Cross(edge2);
        cross.Normalize();
        Normal = new Vector32(cross.X, cross.Y, cross.Z);
    }

    protected void UpdateBounds(Vector32 first, Vector32 second, Vector32 third)
    {
        Bounds.Reset();
        Bounds.Include(first, second, third);
    }

}
