/*
 * Element2 that builds a triangle mesh from its Text. One reference selects a PointListLoader in
 * the element dictionary, which supplies the vertices, and a group of index tuples supplies the
 * triangles. Reset parses only once, guarded by Visited, and stores both results through the
 * setters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using devDept.Geometry;

internal sealed class MeshEntity : Element2
{
	internal MeshEntity(int id, string name, string text, Dictionary<int, Element2> elements, ref int counter, bool flag) : base(id, name, text, elements, ref counter, flag)
	{
		this.Reset(elements, flag);
	}

	public Point3D[] GetVertices()
	{
		// The getters and setters pass the stored references themselves, not copies.
		return this.vertices;
	}

	public void SetVertices(Point3D[] vertices)
	{
		this.vertices = vertices;
	}

	public List<IndexTriangle> GetTriangles()
	{
		return this.triangles;
	}

	public void SetTriangles(List<IndexTriangle> triangles)
	{
		this.triangles = triangles;
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		if (this.Visited)
		{
			return;
		}
		ValueTuple<Point3D[], List<IndexTriangle>> valueTuple = this.ReadMesh(elements);
		this.SetVertices(valueTuple.Item1);
		this.SetTriangles(valueTuple.Item2);
		this.Visited = true;
		this.Kind = ParseState2.Resolved;
	}

	public ValueTuple<Point3D[], List<IndexTriangle>> ReadMesh(Dictionary<int, Element2> elements)
	{
		// The first token names the point-list element; '#' characters are trimmed from both of
		// its ends, and a token that is not numeric throws.
		int key = int.Parse(PointListLoader.ReadToken(ref this.Text).Trim(new char[]
		{
			'#'
		}), CultureInfo.InvariantCulture);
		// The explicit cast throws if the element found is of another type.
		PointListLoader loader = (PointListLoader)Element2.Find(key, elements);
		// Text is passed by reference to every reader call, so the pieces are read strictly in
		// this order, including the ones that are skipped.
		PointListLoader.ReadToken(ref this.Text);
		PointListLoader.ReadGroup(ref this.Text);
		PointListLoader.ReadToken(ref this.Text);
		string remapGroup = PointListLoader.ReadGroup(ref this.Text);
		int[] remap = null;
		if (remapGroup != string.Empty)
		{
			// A non-empty group becomes a remap table of 1-based entries; any entry that does not
			// parse throws.
			remap = Enumerable.ToArray<int>(Enumerable.Select<string, int>(remapGroup.Split(','), (string s) => int.Parse(s, CultureInfo.InvariantCulture)));
		}
		string tupleGroup = PointListLoader.ReadGroup(ref this.Text);
		List<IndexTriangle> triangleList = new List<IndexTriangle>();
		foreach (string tuple in PointListLoader.MatchTuples(tupleGroup))
		{
			string[] fields = PointListLoader.SplitFields(tuple);
			// Tuple indices are 1-based. With no remap, tuple (1,2,3) gives triangle (0,1,2). With
			// remap 5,7,9, the zero-based indices pick 5, 7 and 9, and each is lowered by one,
			// giving (4,6,8).
			int firstIndex = int.Parse(fields[0], CultureInfo.InvariantCulture) - 1;
			int secondIndex = int.Parse(fields[1], CultureInfo.InvariantCulture) - 1;
			int thirdIndex = int.Parse(fields[2], CultureInfo.InvariantCulture) - 1;
			if (remap == null || remap.Length == 0)
			{
				triangleList.Add(new IndexTriangle(firstIndex, secondIndex, thirdIndex));
			}
			else
			{
				triangleList.Add(new IndexTriangle(remap[firstIndex] - 1, remap[secondIndex] - 1, remap[thirdIndex] - 1));
			}
		}
		return new ValueTuple<Point3D[], List<IndexTriangle>>(loader.GetPoints(), triangleList);
	}

	private Point3D[] vertices;

	private List<IndexTriangle> triangles;
}
