/*
 * Holds mesh data as a vertex array, polygon index groups and edge index lines, and merges one
 * buffer into another. Append concatenates another buffer's data and shifts its indices by this
 * buffer's earlier vertex count. It can then merge coincident vertices through Compact and discard
 * the edges.
 */
using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class MeshBuffer
{
	public Point3D[] Vertices;

	public IndexGroups[] Polygons;

	public IndexLine[] Edges;

	public MeshBuffer()
	{
		this.Vertices = new Point3D[0];
		this.Polygons = new IndexGroups[0];
		this.Edges = new IndexLine[0];
	}

	/// <summary>
	/// Vertices and Edges take the mesh's own arrays rather than copies, while each triangle is
	/// wrapped in a new IndexGroups.
	/// </summary>
	public MeshBuffer(Mesh mesh)
	{
		this.Vertices = mesh._vertices;
		IndexTriangle[] triangles = mesh.Triangles;
		this.Polygons = new IndexGroups[triangles.Length];
		for (int i = 0; i < triangles.Length; i++)
		{
			this.Polygons[i] = new IndexGroups(triangles[i]);
		}
		this.Edges = mesh.Edges;
	}

	/// <summary>
	/// Edges stays null in this constructor and the next one, so Append skips edge merging for such
	/// a buffer.
	/// </summary>
	public MeshBuffer(Point3D[] vertices, int[][] groups)
	{
		this.Vertices = vertices;
		this.Polygons = new IndexGroups[]
		{
			new IndexGroups(groups)
		};
	}

	public MeshBuffer(Point3D[] vertices, IndexGroups[] polygons)
	{
		this.Vertices = vertices;
		this.Polygons = polygons;
	}

	public void Append(MeshBuffer other, bool compact, bool dropEdges, Size3D size)
	{
		// vertexCount is the offset added to every index that comes from other; with 4 existing
		// vertices, other's triangle 0,1,2 becomes 4,5,6.
		int vertexCount = this.Vertices.Length;
		int otherVertexCount = other.Vertices.Length;
		System.Array.Resize<Point3D>(ref this.Vertices, vertexCount + otherVertexCount);
		for (int i = 0; i < otherVertexCount; i++)
		{
			this.Vertices[i + vertexCount] = (Point3D)other.Vertices[i].Clone();
		}
		int polygonCount = this.Polygons.Length;
		System.Array.Resize<IndexGroups>(ref this.Polygons, polygonCount + other.Polygons.Length);
		// When this buffer had no polygons, slot 0 is still null after the resize and first takes
		// other's polygon; the loop below then puts a clone in that slot.
		if (this.Polygons.Length > 0 && this.Polygons[0] == null)
		{
			this.Polygons[0] = other.Polygons[0];
		}
		if (this.Polygons.Length > 0)
		{
			for (int j = 0; j < other.Polygons.Length; j++)
			{
				IndexGroups polygon = (IndexGroups)other.Polygons[j].Clone();
				this.Polygons[j + polygonCount] = polygon;
				int[][] groups = polygon.Groups;
				for (int k = 0; k < groups.Length; k++)
				{
					int groupLength = groups[k].Length;
					for (int l = 0; l < groupLength; l++)
					{
						groups[k][l] += vertexCount;
					}
				}
			}
		}
		// Edges are merged only when both buffers have an edge array and edges are being kept.
		if (!dropEdges && this.Edges != null && other.Edges != null)
		{
			int edgeCount = this.Edges.Length;
			System.Array.Resize<IndexLine>(ref this.Edges, edgeCount + other.Edges.Length);
			for (int m = 0; m < other.Edges.Length; m++)
			{
				this.Edges[m + edgeCount] = (IndexLine)other.Edges[m].Clone();
				this.Edges[m + edgeCount].V1 += vertexCount;
				this.Edges[m + edgeCount].V2 += vertexCount;
			}
		}
		if (compact)
		{
			// The merge tolerance comes from the diagonal of size. Edges are passed as null, so
			// only vertices and polygons are rewritten.
			MeshBuffer.Compact(ref this.Vertices, ref this.Polygons, null, Utility.ComputeTolerance(size.Diagonal));
		}
		if (dropEdges)
		{
			this.Edges = null;
		}
	}

	/// <summary>
	/// Replaces both arrays with the compacted results returned by
	/// Utility.CompactCoincidentVertices.
	/// </summary>
	internal static void Compact(ref Point3D[] vertices, ref IndexGroups[] polygons, IndexLine[] edges, double tolerance)
	{
		IndexGroups[] compactedPolygons;
		Point3D[] compactedVertices;
		Utility.CompactCoincidentVertices(ref vertices, ref polygons, edges, tolerance, out compactedPolygons, out compactedVertices);
		polygons = compactedPolygons;
		vertices = compactedVertices;
	}
}
