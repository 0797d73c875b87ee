/*
 * Holds a source point with an index, an optional cursor and an enabled flag; the index starts as
 * the point's tag, and a shared Empty instance marks no edge with index -1.
 */
using System;

internal sealed class HalfEdge
{
	public static readonly HalfEdge Empty;

	internal int Index;

	internal int Revision;

	internal Point2D2 Source;

	internal EdgeCursor Context;

	internal bool Enabled;

	static HalfEdge()
	{
		// The point is null, so the constructor leaves Index at zero until it is set to -1 here.
		HalfEdge.Empty = new HalfEdge((Point2D2)null);
		HalfEdge.Empty.Index = -1;
	}

	public HalfEdge(Point2D2 a) : this(a, (EdgeCursor)null)
	{
	}

	public HalfEdge(Point2D2 a, EdgeCursor b)
	{
		Source = a;
		Context = b;
		Enabled = true;
		// Without a point, Index keeps its default of zero.
		bool flag = a != null;
		if (flag)
		{
			Index = a.GetTag();
		}
	}

	public int GetIndex()
	{
		int result = Index;
		return result;
	}

	public void SetIndex(int a)
	{
		Index = a;
	}

	public EdgeCursor GetContext()
	{
		EdgeCursor result = Context;
		return result;
	}

	public void SetContext(EdgeCursor a)
	{
		Context = a;
	}

	public bool GetEnabled()
	{
		bool result = Enabled;
		return result;
	}

	public void SetEnabled(bool a)
	{
		Enabled = a;
	}

	public override string ToString()
	{
		// Index is formatted through a pattern fetched from StringTable.
		string result = string.Format(StringTable.plg(-908862225), Index);
		return result;
	}
}
