/*
 * Holds a triangle mesh's vertices, index triangles, weights, closed and valid flags, and three
 * SurfaceMapper spatial trees.
 */
using devDept.Geometry;

internal sealed class TriangleMeshData : ContourBase
{
	public Point3D[] Vertices;

	public IndexTriangle[] Triangles;

	public double[] Weights;

	public bool IsClosed;

	public bool IsValid;

	public SpatialTree<SurfaceMapper> Primary;

	public SpatialTree<SurfaceMapper> Secondary;

	public SpatialTree<SurfaceMapper> Tertiary;
}
