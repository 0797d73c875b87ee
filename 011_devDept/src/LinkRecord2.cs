using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

/// <summary>
/// A triangulated piece of a JT part, read into the part's group: its vertices, the triangles on them,
/// the vertex normals (x, y, z of each vertex in turn; null when the file gives none) and its colour.
/// </summary>
internal sealed class LinkRecord2
{
	private readonly Point3D[] vertices;

	private readonly IndexTriangle[] triangles;

	private readonly double[] normals;

	private readonly Color color;

	public LinkRecord2(Point3D[] vertices, IndexTriangle[] triangles, double[] normals, Color color)
	{
		this.vertices = vertices;
		this.triangles = triangles;
		this.normals = normals;
		this.color = color;
	}

	public IList<Point3D> GetVertices()
	{
		return vertices;
	}

	public IList<IndexTriangle> GetTriangles()
	{
		return triangles;
	}

	public Color GetColor()
	{
		return color;
	}
}
