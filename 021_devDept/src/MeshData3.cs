/*
 * Bundles points, index triangles, weights and a color into one immutable-reference holder. The
 * arrays passed to the constructor are stored and returned as is, without copying. Changes made
 * through any reference to them are therefore visible to every holder.
 */
using System.IO.Compression;
using devDept.Geometry;
using System.Drawing;

internal sealed class MeshData3
{
    private readonly devDept.Geometry.Point3D[] points;
    private readonly devDept.Geometry.IndexTriangle[] triangles;
    private readonly System.Drawing.Color color;
    private readonly double[] weights;

    public MeshData3(devDept.Geometry.Point3D[] points, devDept.Geometry.IndexTriangle[] triangles, double[] weights, System.Drawing.Color color)
    {
        this.points = points;
        this.triangles = triangles;
        this.weights = weights;
        this.color = color;
    }

    public devDept.Geometry.Point3D[] Points()
    {
        return this.points;
    }

    public devDept.Geometry.IndexTriangle[] Triangles()
    {
        return this.triangles;
    }

    public System.Drawing.Color Color()
    {
        return this.color;
    }

    public double[] Weights()
    {
        return this.weights;
    }
}
