/*
 * Holds a triangle mesh of vertices and index triangles with a double array, visibility and
 * selection flags, and lists of material, texture and overlay records.
 */
using devDept.Geometry;

internal sealed class ValuedMeshData : bsb
{
	public Point3D[] Vertices;

	public IndexTriangle[] Triangles;

	public double[] Values;

	public bool IsVisible;

	public bool IsSelected;

	public ItemList<ItemRecord2> Materials;

	public ItemList<ItemRecord2> Textures;

	public ItemList<ItemRecord2> Overlays;
}
