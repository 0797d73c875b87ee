using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using devDept.Geometry;

/// <summary>
/// A triangle mesh read from its text: it refers to a point list and gives 1-based triangle
/// indices, optionally remapped.
/// </summary>
internal sealed class MeshEntity : Element2
{
	internal MeshEntity(int id, string name, string text, Dictionary<int, Element2> elements, ref int counter, bool flag) : base(id, name, text, elements, ref counter, flag)
	{
		this.Reset(elements, flag);
	}

	public Point3D[] GetVertices()
	{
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

	/// <summary>
	/// Runs only once; Visited guards against parsing Text a second time, since parsing uses it up.
	/// </summary>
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

	/// <summary>
	/// Consumes Text as it parses, so it cannot run twice on the same element.
	/// </summary>
	public ValueTuple<Point3D[], List<IndexTriangle>> ReadMesh(Dictionary<int, Element2> elements)
	{
		// The first token is a '#' reference to a PointListLoader; the cast throws if another
		// element type is found.
		int key = int.Parse(PointListLoader.ReadToken(ref this.Text).Trim(new char[]
		{
			'#'
		}), CultureInfo.InvariantCulture);
		PointListLoader loader = (PointListLoader)Element2.Find(key, elements);
		// The token and group skipped next are not used here.
		PointListLoader.ReadToken(ref this.Text);
		PointListLoader.ReadGroup(ref this.Text);
		PointListLoader.ReadToken(ref this.Text);
		string text = PointListLoader.ReadGroup(ref this.Text);
		int[] array = null;
		// An empty group means no remap, and triangle indices point straight at the points.
		if (text != string.Empty)
		{
			array = Enumerable.ToArray<int>(Enumerable.Select<string, int>(text.Split(','), (string s) => int.Parse(s, CultureInfo.InvariantCulture)));
		}
		string p = PointListLoader.ReadGroup(ref this.Text);
		List<IndexTriangle> list = new List<IndexTriangle>();
		foreach (string text2 in PointListLoader.MatchTuples(p))
		{
			string[] array2 = PointListLoader.SplitFields(text2);
			// Converts to 0-based: a field of 1 becomes 0.
			int num = int.Parse(array2[0], CultureInfo.InvariantCulture) - 1;
			int num2 = int.Parse(array2[1], CultureInfo.InvariantCulture) - 1;
			int num3 = int.Parse(array2[2], CultureInfo.InvariantCulture) - 1;
			if (array == null || array.Length == 0)
			{
				list.Add(new IndexTriangle(num, num2, num3));
			}
			else
			{
				// With a remap, the 0-based index selects an entry, which is itself 1-based; for
				// example, a field of 2 with remap [5,9,4] gives 9-1=8.
				list.Add(new IndexTriangle(array[num] - 1, array[num2] - 1, array[num3] - 1));
			}
		}
		return new ValueTuple<Point3D[], List<IndexTriangle>>(loader.GetPoints(), list);
	}

	private Point3D[] vertices;

	private List<IndexTriangle> triangles;
}
